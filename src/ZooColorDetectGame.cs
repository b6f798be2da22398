/*
 * Runs a color game where a character slides in, a voice clip names it with a color, and the
 * player clicks the matching swatch in RightColors. PutQ picks the character and its shown
 * variant, derives the voice clip and slides the character in, and clicks count only after the
 * slide ends. A correct click spawns stars whose completion calls GiveNewQuestion, which slides
 * the character out and either calls PutQ again or ends the game; wrong clicks go through
 * TakeLife. The first toAsk questions are a tutorial in which only the correct swatch is clickable
 * and blinks, after which Asked and the draw rule reset for the scored run.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using EduUtils.Events;
using EduUtils.GameUtil;
using EduUtils.Interface;
using EduUtils.Sound;
using EduUtils.Visual;
using UnityEngine;

public class ZooColorDetectGame : MainGameScript
{
    public LifeHUD lifeHud;
    public AudioClip[] VoicesFX;
    public AudioClip GoodFX;
    public AudioClip BadFX;
    
    

    public ObjectSequence CharactersSequence;
    public GameObject[] RightColors;

    public ParticleSystemCleaner StarsFX;
    private Randomizer CharacterRandom;
    private Vector3 initPosition;
    
    private ObjectSequence SelectedCharacterSequence;

    public bool canClick;
    private string currentSoundName;
    /// <summary>
    /// Questions asked in the scored run; PutQ increments it and GiveNewQuestion compares it with
    /// toAsk.
    /// </summary>
    [ReadOnly] public int Asked;
    public int toAsk;

    private int soundIndex;
    /// <summary>
    /// Clip of the current question, replayed by DoRelisten and waited on before clicks count.
    /// </summary>
    private int currentSoundIndex;

    /// <summary>
    /// First clip index for each character position: each character has two clips, at 2k and 2k+1,
    /// one per variant. With six entries, only character indices 0 to 5 are covered.
    /// </summary>
    private int[] currentSound = new[] {0, 2, 4, 6, 8, 10};

    private SoundManager sManager;
    
    private SoundClip[] VoicesFXClips;
    private SoundClip GoodFXClip;
    private SoundClip BadFXClip;

    /// <summary>
    /// Swatches answered wrongly in this question; they cost no further lives and get no hover
    /// highlight.
    /// </summary>
    private List<GameObject> BadTargets = new List<GameObject>();

    private bool isTutorial = true; 
    
    public GameObject RelistenBtn;
    void Start()
    {
        SoundManager.reset();
        sManager = SoundManager.getInstance();
        VoicesFXClips = new SoundClip[VoicesFX.Length];
        for (int x = 0; x < VoicesFX.Length; x++)
            VoicesFXClips[x] = sManager.addSound(VoicesFX[x], "SFX");
        GoodFXClip = sManager.addSound(GoodFX, "SFX");
        BadFXClip = sManager.addSound(BadFX, "SFX");
        initPosition = CharactersSequence.transform.position;

        CharacterRandom = new Randomizer(CharactersSequence.children, false);
        
        foreach (var t in RightColors)
            t.GetOrAddComponent<MouseEventSystem>().MouseEvent+= RightColorClicked;

        // Turns on move capture in the shared mouse processor; RightColorClicked reacts to the
        // ENTER and EXIT events.
        MouseEventProccessor.Instance.captureMouseMouveEvents = true;
        
        RelistenBtn.GetOrAddComponent<MouseEventSystem>().MouseEvent+= DoRelisten;
        
        
        PutQ();

    }

    void DoRelisten(GameObject target, MouseEventType type)
    {
        if (type== MouseEventType.CLICK)
            if (canClick)
                if (!sManager.IsPlaying(VoicesFXClips[currentSoundIndex]))
                    sManager.Play(VoicesFXClips[currentSoundIndex]);
    }
    
    void PutQ()
    {
        BadTargets.Clear();

        CharactersSequence.transform.position = initPosition;
        // The drawn index also picks the answer: the RightColors entry at CharacterRandom's last
        // block.
        CharactersSequence.setCurrentChildIndex(CharacterRandom.getRandom());
        
        SelectedCharacterSequence = CharactersSequence.CurrentChild.GetComponent<ObjectSequence>();
        SelectedCharacterSequence.setRandomCurrentChildIndex();
        // Outside the tutorial the nested variant starts at index 0; a correct click sets it to 1.
        if (!isTutorial) SelectedCharacterSequence.CurrentChild.GetComponent<ObjectSequence>().setCurrentChildIndex(0);

        // With last block 2, soundIndex is 4; the clip is 4 if the shown child is index 0,
        // otherwise 5.
        soundIndex = currentSound[CharacterRandom.randomRule.getLastBlock()];
        
        if (SelectedCharacterSequence.CurrentChildIndex == 0)
            currentSoundIndex = soundIndex;
        else currentSoundIndex = soundIndex + 1;
        
        sManager.Play(VoicesFXClips[currentSoundIndex]);
        
        currentSoundName = RightColors[CharacterRandom.randomRule.getLastBlock()].name + " " +
                                      SelectedCharacterSequence.CurrentChild.name;
        Debug.Log("Asking for " + currentSoundName);

        // Re-enables and shows every swatch, undoing the previous tutorial question's changes
        // before StartTutorialStage dims the wrong ones again.
        if (isTutorial)
        {
            for (int i = 0; i < RightColors.Length; i++)
            {
                RightColors[i].GetComponent<PolygonCollider2D>().enabled = true;
                RightColors[i].GetComponent<SpriteRenderer>().DOFade(1, 0.2f);
                
            }
        }
        // Clicks open only once the 1 second slide to x -1.17 completes.
        CharactersSequence.transform.DOMoveX(-1.17f, 1f).SetEase(Ease.Linear).OnComplete(() =>
        {
            if (isTutorial)
            {
                // Counts tutorial questions; GiveNewQuestion leaves the tutorial once it reaches
                // toAsk.
                tutorFinalIndex++;
                StartTutorialStage();
                StartCoroutine(CorectColorAnim());
            }
            else
            {
                for (int i = 0; i < RightColors.Length; i++)
                {
                    RightColors[i].GetComponent<SpriteRenderer>().color = Color.white;
                }
            }
            canClick = true;
        });
        
        Asked++;
    }

    IEnumerator CorectColorAnim()
    {
        // Blinks the correct swatch's first child every 0.3 seconds until a correct tutorial click
        // stops all coroutines.
        while (true)
        {
            RightColors[CharacterRandom.randomRule.getLastBlock()].transform.GetChild(0).gameObject.SetActive(true);
            yield return new WaitForSeconds(0.3f);
            RightColors[CharacterRandom.randomRule.getLastBlock()].transform.GetChild(0).gameObject.SetActive(false);
            yield return new WaitForSeconds(0.3f);
        }
    }

    private void StartTutorialStage()
    {
        for (int i = 0; i < RightColors.Length; i++)
        {
            // Other swatches are dimmed to 0.6 and lose their collider, so only the correct one
            // can be clicked.
            if (i != CharacterRandom.randomRule.getLastBlock())
            {
                RightColors[i].GetComponent<SpriteRenderer>().DOFade(0.6f, 0.2f);
                RightColors[i].GetComponent<PolygonCollider2D>().enabled = false;
            }
        }
    }

    void RightColorClicked(GameObject target, MouseEventType type)
    {
        if (!isTutorial)
        {
            // Hover highlights work only outside the tutorial and never on a swatch already marked
            // wrong.
            if (type == MouseEventType.ENTER)
            if (!BadTargets.Contains(target))
            target.transform.GetChild(0).gameObject.SetActive(true);
            if (type == MouseEventType.EXIT)
            if (!BadTargets.Contains(target))
            target.transform.GetChild(0).gameObject.SetActive(false);
        }
        

        if (type == MouseEventType.CLICK)
            if (canClick)
                if (!sManager.IsPlaying(VoicesFXClips[currentSoundIndex]))
            {
                // A swatch is correct when its index in RightColors equals the character's drawn
                // index.
                if (System.Array.IndexOf(RightColors, target) ==
                    CharacterRandom.randomRule.getLastBlock())
                {
                    canClick = false;
                    if (isTutorial)
                    {
                        // Stops CorectColorAnim; the colliders stay off until the next tutorial
                        // question or the end of the tutorial turns them on.
                        StopAllCoroutines();
                        for (int i = 0; i < RightColors.Length; i++)
                        {
                            RightColors[i].GetComponent<PolygonCollider2D>().enabled = false;
                            RightColors[i].transform.GetChild(0).gameObject.SetActive(false);    
                        }
                    }

                    sManager.StopAll();
                    Debug.Log("Good!");
                    sManager.Play(GoodFXClip);
                    SelectedCharacterSequence.CurrentChild.GetComponent<ObjectSequence>().setCurrentChildIndex(1);
                    
                    // The next question starts only when the stars effect reports it is done.
                    Instantiate(StarsFX, CharactersSequence.transform.position, transform.rotation)
                        .ParticleSystemDone += GiveNewQuestion;
                }
                else TakeLife(target);

            }
    }

    private int tutorFinalIndex;

    void GiveNewQuestion(ParticleSystemEvent target)
    {
        
        // Slides the character off to x 12 in 0.5 seconds before deciding what comes next.
        CharactersSequence.transform.DOMoveX(12f, 0.5f).SetEase(Ease.Linear)
            .OnComplete(() =>
            {
                if (isTutorial)
                {
                    // Leaving the tutorial re-enables all swatches and resets the draw rule; PutQ
                    // then asks the first scored question.
                    if (tutorFinalIndex >= toAsk)
                    {
                        isTutorial = false;
                        for (int i = 0; i < RightColors.Length; i++)
                        {
                            RightColors[i].GetComponent<PolygonCollider2D>().enabled = true;
                        }

                        Asked = 0;
                        CharacterRandom.randomRule.Reset();
                    }
                }
                else 
                if (Asked >= toAsk)
                {
                    Debug.Log("END GAME GOOD!");
                    die(1);
                    return;
                }
                PutQ();
            });
    }

    void TakeLife(GameObject target)
    {
        // Repeated clicks on a swatch already marked wrong cost nothing.
        if (BadTargets.Contains(target))
            return;
        
        // The last life ends the game without marking the swatch.
        if (lifeHud.decreaseLifes() <= 0)
        {
            canClick = false;
            Debug.Log("END GAME BAD!");
            die(0);
        }
        else
        {
            sManager.Play(BadFXClip);
            target.transform.GetChild(0).gameObject.SetActive(false);
            target.GetComponent<SpriteRenderer>().DOFade(0.7f, 0.2f);
            BadTargets.Add(target);
            Debug.Log("Bad!!!");
        }
    }
}
