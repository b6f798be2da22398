/*
 * Runs a matching game where a spoken color and fruit name must be answered by picking the
 * matching color box and fruit. Start registers the voice and effect clips, shuffles which child
 * each fruit slot shows, hooks the click handlers and asks the first question. MakeQuestion picks
 * the target pair, and PlaySound speaks it as a color clip followed by a fruit clip. Clicks fill
 * clickedColor and clickedFruit, and CheckAnswer judges only once both are set, then either costs
 * a life or runs doGoodAnimation, which leads back into NextQuestion. The first round is guided
 * (dummyLevel), and EndOfDummy resets the board for the scored round.
 */
using System.Collections;
using DG.Tweening;
using EduUtils.Events;
using EduUtils.GameUtil;
using EduUtils.Interface;
using EduUtils.Sound;
using EduUtils.Visual;
using UnityEngine;

public class ColorFruitMatch : MainGameScript
{
    public float tweenTimeColor = .3f;
    public float tweenTimeFall = .6f;

    public AudioClip goodFx;
    public AudioClip badFx;
    public AudioClip clickFx;
    /// <summary>
    /// Indexed by color slot position: PlaySound picks the clip at correctColor.
    /// </summary>
    public AudioClip[] colorsVoicesFx;
    /// <summary>
    /// Indexed by the child index a fruit slot shows, not by slot position; see MakeCharSound.
    /// </summary>
    public AudioClip[] fruitsVoicesFx;

    public LifeHUD lifeHud;

    public ObjectSequence[] colors;
    public ObjectSequence[] fruits;
    public GameObject[] ropes;
    public GameObject soundButton;

    /// <summary>
    /// When set, each new question also runs PlayDummy, which briefly enlarges the target color
    /// box.
    /// </summary>
    public bool dummyOn;

    /// <summary>
    /// Tint given to the matched fruit, indexed like colors by correctColor.
    /// </summary>
    public Color[] colorValues;

    /// <summary>
    /// Gate for all three click handlers; cleared while the good animation runs and when the game
    /// ends.
    /// </summary>
    public bool canClick;
    public SpriteRenderer cover;

    /// <summary>
    /// True during the guided first round: wrong targets ignore clicks, nothing is scaled and no
    /// life is lost. EndOfDummy clears it.
    /// </summary>
    private bool dummyLevel = true;

    /// <summary>
    /// Used only in Start to give each fruit slot a random child.
    /// </summary>
    private Randomizer randomFruits;

    /// <summary>
    /// Question randomizers, drawn from in MakeQuestion and rebuilt in EndOfDummy so the scored
    /// round draws from all slots again.
    /// </summary>
    private Randomizer soundRandomFruit;

    private Randomizer soundRandomColor;

    private ObjectSequence clickedColor;
    private ObjectSequence clickedFruit;

    /// <summary>
    /// Slot indices of the current target in colors and fruits, set by MakeQuestion.
    /// </summary>
    private int correctColor;
    private int correctFruit;

    private Vector3 oldFruitScale;
    private Vector3 clickedFruitScale;
    private Vector3 oldColorScale;
    private Vector3 clickedColorScale;

    private SoundManager sManager;

    private SoundClip goodFxClip;
    private SoundClip badFxClip;
    private SoundClip clickFxClip;
    public SoundClip[] colorsFxClips;
    public SoundClip[] fruitsFxClips;

    /// <summary>
    /// Counts questions asked in the current round, not correct answers; NextQuestion ends the
    /// round once it reaches fruits.Length.
    /// </summary>
    private int nrCorrect;

    /// <summary>
    /// doGoodAnimation drops fruits, so EndOfDummy puts them back at these positions.
    /// </summary>
    private Vector3[] oldPositionsOfFruits;

    // Use this for initialization
    private void Start()
    {
        SoundManager.reset();
        sManager = SoundManager.getInstance();
        goodFxClip = sManager.addSound(goodFx, "SFX");
        badFxClip = sManager.addSound(badFx, "SFX");
        clickFxClip = sManager.addSound(clickFx, "SFX");
        colorsFxClips = new SoundClip[colorsVoicesFx.Length];
        for (int i = 0; i < colorsVoicesFx.Length; i++)
        {
            colorsFxClips[i] = sManager.addSound(colorsVoicesFx[i], "SFX");
        }

        fruitsFxClips = new SoundClip[fruitsVoicesFx.Length];
        for (int i = 0; i < fruitsVoicesFx.Length; i++)
        {
            fruitsFxClips[i] = sManager.addSound(fruitsVoicesFx[i], "SFX");
        }

        randomFruits = new Randomizer(fruits);
        oldPositionsOfFruits = new Vector3[fruits.Length];
        var index = 0;
        foreach (var fruit in fruits)
        {
            // The spoken fruit name follows this child, not the slot.
            fruit.setCurrentChildIndex(randomFruits.getRandom());
            fruit.gameObject.AddComponent<SequenceMouseEvent>().MouseEvent += FruitClicked;
            oldPositionsOfFruits[index] = fruit.transform.position;
            index++;
        }

        // Read from the first element only: restoring a selection sets every fruit, and likewise
        // every color box, back to the first one's scale.
        oldFruitScale = fruits[0].transform.localScale;

        foreach (var colorBox in colors)
        {
            colorBox.gameObject.AddComponent<SequenceMouseEvent>().MouseEvent += ColorClicked;
        }

        oldColorScale = colors[0].transform.localScale;

        // Selection adds 0.2 to x and y, so a base scale of (1,1,1) becomes (1.2,1.2,2).
        clickedColorScale = oldColorScale + new Vector3(0.2f, 0.2f, 1f);
        clickedFruitScale = oldFruitScale + new Vector3(0.2f, 0.2f, 1f);

        soundButton.AddComponent<MouseEventSystem>().MouseEvent += SoundButtonClicked;

        soundRandomColor = new Randomizer(colors);
        soundRandomFruit = new Randomizer(fruits);
        NextQuestion();
    }

    void SoundButtonClicked(GameObject target, MouseEventType type)
    {
        if (type == MouseEventType.CLICK)
        {
            if (canClick)
            {
                PlaySound();
            }
        }
    }

    void ColorClicked(ObjectSequence target, MouseEventType type)
    {
        if (type == MouseEventType.CLICK)
        {
            if (canClick)
            {
                if (dummyLevel)
                {
                    // In the guided round only the correct, not yet chosen box reacts; wrong
                    // clicks give no sound and no penalty.
                    if (target == colors[correctColor] && clickedColor == null)
                    {
                        sManager.Play(clickFxClip);
                        Debug.Log("Correct!");
                        clickedColor = target;
                        CheckAnswer();
                    }
                }
                else
                {
                    sManager.Play(clickFxClip);
                    // Only one color stays selected: picking another shrinks the previous one
                    // back.
                    if (clickedColor != null && clickedColor != target)
                    {
                        clickedColor.transform.localScale = oldColorScale;
                    }

                    // Clicking the selected box again deselects it without a check.
                    if (clickedColor == target)
                    {
                        clickedColor.transform.localScale = oldColorScale;
                        clickedColor = null;
                    }
                    else
                    {
                        clickedColor = target;
                        clickedColor.transform.localScale = clickedColorScale;
                        CheckAnswer();
                    }
                }
            }
        }
    }


    void FruitClicked(ObjectSequence target, MouseEventType type)
    {
        if (type == MouseEventType.CLICK)
        {
            if (canClick)
            {
                if (dummyLevel)
                {
                    if (target == fruits[correctFruit] && clickedFruit == null)
                    {
                        sManager.Play(clickFxClip);
                        Debug.Log("Correct!");
                        clickedFruit = target;
                        CheckAnswer();
                    }
                }
                else
                {
                    // Same selection rules as ColorClicked, using the fruit scales.
                    sManager.Play(clickFxClip);
                    if (clickedFruit != null && clickedFruit != target)
                    {
                        clickedFruit.transform.localScale = oldFruitScale;
                    }

                    if (clickedFruit == target)
                    {
                        clickedFruit.transform.localScale = oldFruitScale;
                        clickedFruit = null;
                    }
                    else
                    {
                        clickedFruit = target;
                        clickedFruit.transform.localScale = clickedFruitScale;
                        CheckAnswer();
                    }
                }
            }
        }
    }

    void CheckAnswer()
    {
        // Runs after every new selection but judges only when both a color and a fruit are chosen.
        if (clickedColor != null && clickedFruit != null)
        {
            // Compares slot objects, so the match is by position in colors and fruits.
            if (clickedFruit == fruits[correctFruit] && clickedColor == colors[correctColor])
            {
                Debug.Log("Correct match");
                sManager.Play(goodFxClip);
                RestoreVariables();
                // Stays false until NextQuestion or EndOfDummy sets it again.
                canClick = false;
                StartCoroutine(doGoodAnimation());
            }
            else if (!dummyLevel)
            {
                // On the last life the game ends at once, leaving the selections set and scaled.
                if (lifeHud.decreaseLifes() <= 0)
                {
                    Debug.Log("end game bad");
                    canClick = false;
                    die(0);
                    return;
                }

                Debug.Log("Incorrect match");
                sManager.Play(badFxClip);
                RestoreVariables();
            }
            else
            {
                // In the guided round only correct targets get selected, so this branch just
                // clears them.
                RestoreVariables();
            }
        }
    }

    IEnumerator doGoodAnimation()
    {
        // Tints the fruit, waits the tint time plus half a second, drops it to local y -8, then
        // shrinks its rope; with the defaults that is 0.8 + 0.6 + 0.2 = 1.6 seconds before the
        // next question.
        fruits[correctFruit].CurrentChild.GetComponent<SpriteRenderer>().DOColor(colorValues[correctColor], tweenTimeColor);
        yield return new WaitForSeconds(tweenTimeColor + 0.5f);
        fruits[correctFruit].transform.DOLocalMoveY(-8f, tweenTimeFall);
        yield return new WaitForSeconds(tweenTimeFall);
        ropes[correctFruit].transform.DOScale(Vector3.zero, 0.2f);
        yield return new WaitForSeconds(0.2f);
        NextQuestion();
    }

    void NextQuestion()
    {
        // Each round asks fruits.Length questions: with 4 fruits nrCorrect goes 1 to 4, and the
        // fifth call ends the round.
        if (nrCorrect < fruits.Length)
        {
            nrCorrect++;
            // Must run before MakeQuestion, since EndPulsating uses the old correctColor and
            // correctFruit; on the first question nothing pulses yet.
            if (dummyLevel && nrCorrect > 1)
            {
                EndPulsating();
            }

            MakeQuestion();
            if (dummyOn)
            {
                StartCoroutine(PlayDummy());
            }

            if (dummyLevel)
            {
                PlayPulsating();
            }

            canClick = true;
        }
        else
        {
            // The guided round leads into the scored round instead of ending the game.
            if (dummyLevel)
            {
                StartCoroutine(EndOfDummy());
            }
            else
            {
                Debug.Log("end game good");
                canClick = false;
                die(1);
            }
        }
    }

    void PlayPulsating()
    {
        colors[correctColor].GetComponent<ScalePulser>().startPulsating();
        fruits[correctFruit].GetComponent<ScalePulser>().startPulsating();
    }

    void EndPulsating()
    {
        colors[correctColor].GetComponent<ScalePulser>().endPulsating();
        fruits[correctFruit].GetComponent<ScalePulser>().endPulsating();
    }

    IEnumerator EndOfDummy()
    {
        EndPulsating();
        // The cover fades in over 0.5 seconds, and after one second fades out while the board is
        // reset below.
        cover.gameObject.SetActive(true);
        cover.DOColor(new Color(cover.color.r, cover.color.g, cover.color.b, 1f), 0.5f);
        yield return new WaitForSeconds(1f);
        cover.DOColor(new Color(cover.color.r, cover.color.g, cover.color.b, 0f), 0.5f);
        dummyLevel = false;
        for (int i = 0; i < fruits.Length; i++)
        {
            ropes[i].transform.localScale = Vector3.one;
            fruits[i].transform.position = oldPositionsOfFruits[i];
            fruits[i].CurrentChild.GetComponent<SpriteRenderer>().color = Color.white;
        }

        canClick = true;
        // Set to 1 because the MakeQuestion call here asks the first scored question directly, so
        // later NextQuestion calls count 2 up to fruits.Length.
        nrCorrect = 1;
        soundRandomColor = new Randomizer(colors);
        soundRandomFruit = new Randomizer(fruits);
        MakeQuestion();
    }

    void MakeQuestion()
    {
        correctColor = soundRandomColor.getRandom();
        correctFruit = soundRandomFruit.getRandom();
        // When the color child named "orange" meets the fruit child named "portocala", one more
        // color is drawn; that new draw is not checked again.
        if (colors[correctColor].CurrentChild.name == "orange" && fruits[correctFruit].CurrentChild.name == "portocala")
        {
            correctColor = soundRandomColor.getRandom();
        }

        PlaySound();
    }
    
    private IEnumerator PlayDummy()
    {
        // Enlarges the target color box for two seconds, then sets it back to the shared base
        // scale.
        colors[correctColor].transform.localScale += new Vector3(0.2f, 0.2f, 1f);
        fruits[correctFruit].CurrentChild.transform.localScale = oldFruitScale;

        yield return new WaitForSeconds(2f);

        colors[correctColor].transform.localScale = oldColorScale;
        fruits[correctFruit].CurrentChild.transform.localScale = oldFruitScale;
    }

    private void RestoreVariables()
    {
        // Only the scored round scales selections, so only it needs them shrunk back.
        if (!dummyLevel)
        {
            clickedColor.transform.localScale = oldColorScale;
            clickedFruit.transform.localScale = oldFruitScale;
        }

        clickedColor = null;
        clickedFruit = null;
    }

    private void PlaySound()
    {
        Debug.Log(colors[correctColor].CurrentChild.name + "_" + fruits[correctFruit].CurrentChild.name + ".mp3");
        // Does nothing while the color clip still plays; otherwise the color name plays and, once
        // it completes, MakeCharSound adds the fruit name.
        if (!sManager.IsPlaying(colorsFxClips[correctColor]))
        {
            sManager.Play(colorsFxClips[correctColor])
                .SoundComplete += MakeCharSound;
        }
    }

    private void MakeCharSound(AudibleSound sound)
    {
        // Uses the child index the target slot shows, because slots show shuffled fruits and the
        // voices follow the fruit shown.
        sManager.Play(fruitsFxClips[fruits[correctFruit].CurrentChildIndex]);
    }
}
