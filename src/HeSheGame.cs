/*
 * Runs a sorting game in which each round shows one child of Personaje, plays its voice, and the
 * player clicks ButtonFemale or ButtonMale. Children at index below 6 belong to ButtonFemale and
 * the rest to ButtonMale. A right answer slides the character off to one side while fading it, and
 * the tween's completion calls NextCharacter for the next round. A wrong answer costs a life.
 * canClick and clickedBad are reset by NextCharacter each round and gate input in between.
 */
using EduUtils.GameUtil;
using EduUtils.Interface;
using EduUtils.Sound;
using EduUtils.Visual;
using UnityEngine;
using DG.Tweening;
using EduUtils.Events;

public class HeSheGame : MainGameScript
{
    public LifeHUD lifeHud;
    public float speedDisappear = 1f;

    public GameObject soundButton;

    public AudioClip goodFx;
    public AudioClip badFx;
    public AudioClip[] voicesFx;
    public ObjectSequence Personaje;

    public GameObject ButtonMale;
    public GameObject ButtonFemale;
    public int maxNumberOfGuesses = 8;

    [ReadOnly]
    public int countNumberOfGuesses;
    Randomizer randomIndex;

    /// <summary>
    /// Horizontal exit target: x = -7 after a ButtonFemale answer and +7 after a ButtonMale answer.
    /// </summary>
    int moveToX = 7;

    /// <summary>
    /// Limits each round to one lost life. After a first wrong click, further wrong clicks are
    /// ignored until NextCharacter clears this flag.
    /// </summary>
    bool clickedBad;
    bool canClick = true;

    SoundManager sManager;
    SoundClip goodFxClip;
    SoundClip badFxClip;

    SoundClip[] voicesFxClips;

    public void Start()
    {
        SoundManager.reset();
        sManager = SoundManager.getInstance();

        goodFxClip = sManager.addSound(goodFx, "SFX");
        badFxClip = sManager.addSound(badFx, "SFX");

        voicesFxClips = new SoundClip[voicesFx.Length];

        for (int i = 0; i < voicesFx.Length; i++)
        {
            voicesFxClips[i] = sManager.addSound(voicesFx[i], "SFX");
        }

        soundButton.AddComponent<MouseEventSystem>().MouseEvent += MakeSound;

        randomIndex = new Randomizer(Personaje.children, ignore:false);

        ButtonMale.AddComponent<MouseEventSystem>().MouseEvent += ClickedDirection;

        ButtonFemale.AddComponent<MouseEventSystem>().MouseEvent += ClickedDirection;

        NextCharacter();
    }

    
    private void MakeSound(GameObject target, MouseEventType type)
    {
        // Replays the voice at the index returned by getLastBlock, the same index NextCharacter
        // uses to play the round's voice. It is skipped while that clip is already playing.
        if (type == MouseEventType.CLICK && canClick && !sManager.IsPlaying(voicesFxClips[randomIndex.randomRule.getLastBlock()]))
        {
            sManager.Play(voicesFxClips[randomIndex.randomRule.getLastBlock()]);
        }

    }

    private void ClickedDirection(GameObject target, MouseEventType type)
    {
        if (type == MouseEventType.CLICK && canClick)
        {
            // Example: child index 3 makes ButtonFemale correct, and index 6 makes ButtonMale
            // correct.
            if ((Personaje.CurrentChildIndex < 6 && target == ButtonFemale) 
            || (Personaje.CurrentChildIndex >= 6 && target == ButtonMale))
            {
                DoMoving(target == ButtonFemale);
                sManager.Play(goodFxClip);
                // Input stays closed until the exit slide completes and NextCharacter reopens it.
                canClick = false;
            }
            else if(!clickedBad)
            {
                if (lifeHud.decreaseLifes() <= 0)
                {
                    Debug.Log("end game bad");
                    canClick = false;
                    die(0);
                }
                else
                {
                    sManager.Play(badFxClip);
                    clickedBad = true;
                    Debug.Log("bad click take life!");
                    // Dims the wrong button to half alpha. NextCharacter tweens both buttons back
                    // to white.
                    fadeObject(target);
                }
            }
        }
    }
    
    private void NextCharacter()
    {
        clickedBad = false;
        canClick = true;
        
        // countNumberOfGuesses counts rounds started. With maxNumberOfGuesses 8 and, say, ten
        // children, rounds 1 to 8 each pick a child, and the call after the eighth correct answer
        // finds the count at 8 and ends the game with die(1).
        if (countNumberOfGuesses < Personaje.children.Length)
        {
            if (countNumberOfGuesses < maxNumberOfGuesses)
            {
                Personaje.setCurrentChildIndex(randomIndex.getRandom(false));
                countNumberOfGuesses++;

                ButtonMale.GetComponent<SpriteRenderer>().DOColor(Color.white, 0.5f);
                ButtonFemale.GetComponent<SpriteRenderer>().DOColor(Color.white, 0.5f);

                sManager.Play(voicesFxClips[randomIndex.randomRule.getLastBlock()]);

            }
            else
            {
                fadeObject(ButtonMale);
                fadeObject(ButtonFemale);
                canClick = false;
                Debug.Log("end game good");
                die(1);
            }
        }
    }

    private void DoMoving(bool left)
    {
        // A left move means the answer was ButtonFemale, so the character exits toward negative x.
        var movement = left ? -1 : 1;

        foreach (var child in Personaje.CurrentChild.GetComponentsInChildren<SpriteRenderer>())
        {
            // The sprites fade over speedDisappear, the same time as the slide, so the character
            // is invisible when NextCharacter shows the next one.
            child.DOColor(new Color(child.color.r, child.color.g, child.color.b, 0), speedDisappear);
        }

        Personaje.CurrentChild.transform
            .DOMoveX(moveToX * movement, speedDisappear)
            .OnComplete(() =>
            {
                NextCharacter();
            });
    
    }

    private void fadeObject(GameObject target)
    {
        target.GetComponent<SpriteRenderer>().DOColor(new Color(1, 1, 1, 0.5f), 0.5f);
    }

}
