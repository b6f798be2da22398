/*
 * Runs a listening quiz in which a voice clip is played and the player must click the button whose
 * index matches it. Each button is tied to an animation of one of two characters. Start registers
 * the sounds, hooks every button and the relisten button to mouse events, and asks the first
 * question through PutQ. A click goes from Event_Button_Click into Check_Answer. A right answer
 * plays the matching character animation and spawns a star effect whose completion calls
 * AskNewQuestion; a wrong one goes to TakeLife. The canClick flag and the BadTargets list are the
 * shared state that gates input between these steps.
 */
using System;
using System.Collections.Generic;
using EduUtils.GameUtil;
using EduUtils.Interface;
using EduUtils.Sound;
using EduUtils.Visual;
using UnityEngine;
using DG.Tweening;
using EduUtils.Events;

public class ArrowDetectGame : MainGameScript
{

    public LifeHUD lifeHud;
    /// <summary>
    /// Indices 0 to 2 are Bondarel's and 3 to 5 are Mititica's. _goodButtonIndex selects both the
    /// entry to play and the voice clip, so this order, VoicesFX and Buttons must line up index for
    /// index.
    /// </summary>
    private string[] AnimStrings = new string[]  // All the animations in the animator
    {
        "up_bondarel", "turn_around_bondarel", "fall_down_bondarel",
        "up_mititica", "turn_around_mititica", "fall_down_mititica"
    };


    public AudioClip[] VoicesFX;

    public AudioClip GoodFX;
    public AudioClip BadFX;

    public GameObject Mititca;
    public GameObject Bondarel;
    public GameObject[] Buttons;
    public GameObject RelistenButton;

    public bool canClick = true;
    /// <summary>
    /// Holds the buttons already answered wrongly in the current question. Check_Answer ignores
    /// clicks on them, so each wrong button costs at most one life per question, and PutQ empties
    /// the list.
    /// </summary>
    private List<GameObject> BadTargets = new List<GameObject>();

    public ParticleSystemCleaner StarsFX;
    public int needToAsk;

    [ReadOnly]
    public int _Asked;
    [ReadOnly]
    public int _goodButtonIndex;
    private Randomizer QuestionRandom;

    private Animator MititcaAnim;
    private Animator BondarelAnim;

    [ReadOnly]
    public bool askedForMititica;
    private SoundManager sManager;
    private SoundClip[] VoicesFXClips;
    private SoundClip GoodFXClip;
    private SoundClip BadFXClip;

    void Start()
    {

        SoundManager.reset();
        sManager = SoundManager.getInstance();

        VoicesFXClips = new SoundClip[VoicesFX.Length];
        for (int i = 0; i < VoicesFX.Length; i++)
            VoicesFXClips[i] = sManager.addSound(VoicesFX[i], "SFX");
        GoodFXClip = sManager.addSound(GoodFX, "SFX");
        BadFXClip = sManager.addSound(BadFX, "SFX");

        foreach (var button in Buttons)
        {
            button.GetOrAddComponent<MouseEventSystem>().MouseEvent += Event_Button_Click;
        }

        RelistenButton.GetOrAddComponent<MouseEventSystem>().MouseEvent += DoRelisten;


        QuestionRandom = new Randomizer(0, 5, true);
        MititcaAnim = Mititca.GetComponent<Animator>();
        BondarelAnim = Bondarel.GetComponent<Animator>();
        PutQ();
    }



    private void DoRelisten(GameObject target, MouseEventType type)
    {
        // Replays the current question's voice only while input is open and that clip is not
        // already playing, so repeated clicks don't stack copies.
        if (type == MouseEventType.CLICK && canClick && !sManager.IsPlaying(VoicesFXClips[_goodButtonIndex]))
        {
            sManager.Play(VoicesFXClips[_goodButtonIndex]);
        }
    }

    private void PutQ()
    {
        BadTargets.Clear();
        canClick = true;
        _goodButtonIndex = QuestionRandom.getRandom(false);  // generate random QuestionRandom
        // Example: index 4 gives true, so Mititica plays AnimStrings[4] on a correct answer or her
        // sad animation on a wrong one.
        askedForMititica = _goodButtonIndex >= 3;  // decide which one Mititca or Bondarel 
        for (int i = 0; i < Buttons.Length; i++)
        {
            // Brings every button back to full opacity, undoing the 0.6 fade that TakeLife puts on
            // wrong buttons.
            Buttons[i].GetComponent<SpriteRenderer>().DOFade(1f, 0.1f);
        }
        sManager.Play(VoicesFXClips[_goodButtonIndex]);
        Debug.Log("Asking for " + AnimStrings[_goodButtonIndex]);
    }

    private void Event_Button_Click(GameObject target, MouseEventType type)
    {
        if (type == MouseEventType.CLICK && canClick)
        {
            var targetIndex = Array.IndexOf(Buttons, target);
            Check_Answer(targetIndex, target);
        }
    }
    private void Check_Answer(int targetIndex, GameObject target)
    {
        if (BadTargets.Contains(target)) return;

        // Press feedback: shrinks the button to 0.85, then scales it back to 1 when that tween
        // completes.
        target.transform.DOScale(0.85f, 0.2f).OnComplete(() =>
        {
            target.transform.DOScale(1f, 0.2f);
        });

        if (targetIndex == _goodButtonIndex)
        {
            // Stops the question voice so the success sound plays alone.
            sManager.StopAll();
            sManager.Play(GoodFXClip);
            // Input stays closed until the star effect reports done. AskNewQuestion then either
            // ends the game or calls PutQ, which reopens input.
            canClick = false;
            Debug.Log("Good!");
            _Asked++;
            if (askedForMititica) MititcaAnim.Play(AnimStrings[_goodButtonIndex]);
            else BondarelAnim.Play(AnimStrings[_goodButtonIndex]);  // play good animation on correct object
            // generate new question when stars finish
            Instantiate(StarsFX, Vector3.zero, Quaternion.identity).ParticleSystemDone += AskNewQuestion;

        }
        else TakeLife(target);  // lose life

    }

    private void TakeLife(GameObject target)
    {
        Debug.Log("Bad!");
        BadTargets.Add(target);
        if (askedForMititica) MititcaAnim.Play("sad_mititica");
        else BondarelAnim.Play("sad_bondarel");
        
        // The value returned by decreaseLifes is treated as the lives left. At zero or below,
        // input closes and die(0) is called. Otherwise the button fades to 0.6 alpha and stays
        // blocked through BadTargets.
        if (lifeHud.decreaseLifes() <= 0) { canClick = false; Debug.Log("END GAME BAD!"); die(0); } // end if no lifes
        else
        {
            sManager.Play(BadFXClip);
            target.GetComponent<SpriteRenderer>().DOFade(0.6f, 0.2f);
        }

    }


    private void AskNewQuestion(ParticleSystemEvent target)
    {
        // _Asked counts only correct answers, so die(1) is called once needToAsk of them have been
        // given.
        if (_Asked >= needToAsk)
        {
            Debug.Log("END GAME GOOD!"); die(1);
        }           // check if end game
        else PutQ();
    }
}
