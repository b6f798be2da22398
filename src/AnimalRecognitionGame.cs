/*
 * Runs a listening game in which an animal voice plays and the player must click the animal that
 * made it. Start registers the sounds and builds the randomizers, then calls AnimalsDisplay.
 * AnimalsDisplay picks the child each ObjectSequence shows, hooks the click handlers and asks the
 * first question through PutQ. A right click blocks input, plays a puff effect and destroys that
 * animal. When the puff finishes, DoCheck either ends the game or asks the next question. A wrong
 * click costs a life and briefly swaps the animal's look.
 */
using UnityEngine;
using EduUtils.Events;
using EduSoft.GameEngine.Core;
using EduUtils.Interface;
using System.Collections;
using System.Collections.Generic;
using EduUtils.GameUtil;
using EduUtils.Sound;
using EduUtils.Visual;


public class AnimalRecognitionGame : MainGameScript
{
    /// <summary>
    /// Shared gate for both click handlers. It is false from a correct answer until DoCheck runs,
    /// and after the game ends.
    /// </summary>
    public bool canClick = true;
    public LifeHUD lifeHUD;

    public AudioClip[] AnimalVoices;
    public AudioClip GoodFX;
    public AudioClip BadFX;
    public ParticleSystemCleaner ToonPuffFX;
    public ObjectSequence[] AnimalsSequence;

    public GameObject RelistenBtn;
    /// <summary>
    /// Slot i holds the child shown by AnimalsSequence[i], so Array.IndexOf on a clicked object
    /// gives the slot to compare with currentIndex.
    /// </summary>
    GameObject[] ChildsArray;

    /// <summary>
    /// Wrong picks for the current question, ignored on later clicks until PutQ clears the list.
    /// </summary>
    List<GameObject> BadAnimals = new List<GameObject>();
    
    /// <summary>
    /// AnimalRnd picks which child each sequence shows, and IndexRnd picks which slot is asked.
    /// Both are built over the same range taken from the sequence count.
    /// </summary>
    Randomizer AnimalRnd;
    Randomizer IndexRnd;

    [ReadOnly]
    public int currentIndex;
    int animalIndex;

    [ReadOnly]
    public int wasAsked;

    public int ToAsk;


    #region sounds

    SoundManager sManager;
    SoundClip[] AnimalsVoicesFX;
    SoundClip GoodFXClip;
    SoundClip BadFXClip;
    #endregion

    void Start()
    {
        #region sound handler
        SoundManager.reset();
        sManager = SoundManager.getInstance();

        
        // Voices are indexed by child index, so AnimalVoices must be ordered to match the children
        // of each sequence.
        AnimalsVoicesFX = new SoundClip[AnimalVoices.Length];
        for(int i = 0; i < AnimalVoices.Length; i++)
        {
            AnimalsVoicesFX[i]  = sManager.addSound(AnimalVoices[i], "SFX");
        }

        GoodFXClip = sManager.addSound(GoodFX, "SFX");
        BadFXClip = sManager.addSound(BadFX, "SFX");

        #endregion
        IndexRnd = new Randomizer(0, AnimalsSequence.Length - 1, true);
        AnimalRnd = new Randomizer(0, AnimalsSequence.Length -1, true);
        RelistenBtn.AddComponent<MouseEventSystem>().MouseEvent += DoRelisten;
        
        AnimalsDisplay();
        
    }

    void DoRelisten(GameObject target, MouseEventType type)
    {
        if(type == MouseEventType.CLICK_RELEASED && canClick)
        {
            // Skips replay while the same voice is still playing, so clicks do not stack sounds.
            if (!sManager.IsPlaying(AnimalsVoicesFX[AnimalsSequence[currentIndex].CurrentChildIndex]))
            {
                sManager.Play(AnimalsVoicesFX[AnimalsSequence[currentIndex].CurrentChildIndex]);
            }
            
        }
    }

    int PutQ()
    {
        // currentIndex is a slot in AnimalsSequence and ChildsArray, not a voice index.
        currentIndex = IndexRnd.getRandom(false); //Just random from 0 to length ig
        print(currentIndex);
        print("Asking for : " + ChildsArray[currentIndex].name);
        //Clean the hat and sound
        BadAnimals.Clear();
        // The voice comes from whichever child the asked sequence currently shows.
        sManager.Play(AnimalsVoicesFX[AnimalsSequence[currentIndex].CurrentChildIndex]);
        
        return currentIndex;
    }


    void AnimalsDisplay()
    {
        ChildsArray = new GameObject[AnimalsSequence.Length];
        for(int i = 0; i < AnimalsSequence.Length; i++)
        {
            
            // Slots 1 and 3 keep the child they already show. Every other slot blocks values 2 and
            // 3 before drawing its child.
            switch (i)
            {
                case 1:
                    //sequência com 3
                    break;
                case 3:
                    //Lhama
                    break;
                default:
                    AnimalRnd.randomRule.addBlock(2);
                    AnimalRnd.randomRule.addBlock(3); //Not using Lhama
                    animalIndex = AnimalRnd.getRandom(false);
                    AnimalsSequence[i].setCurrentChildIndex(animalIndex);
                    break;
            }
            
            ChildsArray[i] = AnimalsSequence[i].CurrentChild;
            // GetOrAddComponent reuses an existing MouseEventSystem instead of adding a second
            // one.
            ChildsArray[i].GetOrAddComponent<MouseEventSystem>().MouseEvent += ClickOnAnimalEvent;
        }

        // Asked only after the loop, once every slot of ChildsArray is filled.
        PutQ();
    }


    void ClickOnAnimalEvent(GameObject target, MouseEventType type)
    {
        if(type == MouseEventType.CLICK_RELEASED && canClick)
        {
            int clickIndex = System.Array.IndexOf(ChildsArray, target);
            if(BadAnimals.Contains(target))
            {
                return;
            }
            if (clickIndex == currentIndex)
            {
                canClick = false; //Not to spam children to cry
                sManager.StopAll(); //Stop all sounds
                print("Good!");
                sManager.Play(GoodFXClip);
                wasAsked++;
                // DoCheck is subscribed to the puff's completion event, so the next question waits
                // for the effect to finish.
                Instantiate(ToonPuffFX, target.transform.position, Quaternion.identity).ParticleSystemDone += DoCheck;
                // Removes the whole sequence object, not just the clicked child, after 0.3
                // seconds.
                Destroy(target.transform.parent.gameObject, 0.3f);

                if(wasAsked >= ToAsk)
                {
                    canClick = false;
                    
                }
            }
            else
            {
                // When lives reach zero the game ends at once, and BadFX is not played.
                if((lifeHUD.decreaseLifes() <= 0))
                {
                    canClick = false;
                    print("END GAME BAD!");
                    this.die((int)EndGameTypes.BAD_END); //End game
                }
                else
                {
                    sManager.Play(BadFXClip);
                    print("Bad!");
                    BadAnimals.Add(target);
                    ObjectSequence currentAnimal = target.GetComponent<ObjectSequence>();
                    // Child 1 is the reaction look. ResetHead brings back child 0 after half a
                    // second.
                    currentAnimal.setCurrentChildIndex(1);
                    StartCoroutine(ResetHead(0.5f, currentAnimal));
                }
               
            }
            
        }
    }
    
    /// <summary>
    /// Does the check after the Toon Puff to see if the game should end
    /// </summary>
    /// <param name="target"></param>
    void DoCheck(ParticleSystemEvent target)
    {
        if(wasAsked >= ToAsk) //Win condition
        {
            print("END GAME GOOD!");
            this.die((int)EndGameTypes.GOOD_END); //End game
        }
        else
        {
            // Clicking is allowed again before the new question plays.
            canClick = true;
            this.PutQ();
        }
    }

    IEnumerator ResetHead(float delay, ObjectSequence target)
    {
        yield return new WaitForSeconds(delay);
        target.setCurrentChildIndex(0);
    }
}
