/*
 * Number quiz pop-up. It plays a spoken number and waits for a click on the button named with that
 * number. Awake chooses the five- or ten-button set, registers the sounds and hooks up clicks.
 * StartFrame, called each time the frame is shown, restores alpha, clears wrong marks, picks a
 * number and plays it. A right click raises NumberComplete and fades the frame out over 2 s before
 * deactivating it. A wrong click takes a life from lifeHud and disables that button, and losing
 * the last life raises BadGameOverDelegate.
 */
using System;
using DG.Tweening;
using EduUtils.Events;
using EduUtils.GameUtil;
using EduUtils.Sound;
using EduUtils.Visual;
using UnityEngine;

public class CocosNumberFrame : MonoBehaviour {
    public LifeHUD lifeHud;
    public AudioClip[] numbersVoicesFx;
    public AudioClip goodFx;
    public AudioClip badFx;
    public GameObject fiveButtons;
    public GameObject tenButtons;
    public GameObject soundButton;
    public bool fiveButton = true;
    private GameObject activeButtons;
   
    bool canClick = true;
    private Randomizer buttonNumberRandomizer;
    private int correctButton;
    /// <summary>
    /// Indexed by the number parsed from a button's child name; 1 marks a button that was already
    /// tried wrongly.
    /// </summary>
    private int[] wrongClicks;

    private SoundManager sManager;
    private SoundClip goodFxClip;
    private SoundClip badFxClip;
    public SoundClip[] numbersFxClips;

    public event UnityEngine.Events.UnityAction NumberComplete;
    public event UnityEngine.Events.UnityAction BadGameOverDelegate;

    public void Awake () {
        sManager = SoundManager.getInstance ();
        goodFxClip = sManager.addSound (goodFx, "SFX");
        badFxClip = sManager.addSound (badFx, "SFX");
        numbersFxClips = new SoundClip[numbersVoicesFx.Length];
        for (int i = 0; i < numbersVoicesFx.Length; i++) {
            numbersFxClips[i] = sManager.addSound (numbersVoicesFx[i], "SFX");
        }
        // fiveButton is read only here, so it must be set before this component wakes up.
        if (fiveButton) {
            activeButtons = fiveButtons;
        } else {
            activeButtons = tenButtons;
        }
        activeButtons.SetActive (true);
        buttonNumberRandomizer = new Randomizer(1, activeButtons.transform.childCount, false);
        soundButton.AddComponent<MouseEventSystem> ().MouseEvent += SoundButtonClicked;
        foreach (ObjectSequence button in activeButtons.GetComponentsInChildren<ObjectSequence> ()) {
            button.gameObject.AddComponent<SequenceMouseEvent> ().MouseEvent += NumberClicked;
        }
        // One extra slot lets button names 1 to childCount index the array directly.
        wrongClicks = new int[activeButtons.transform.childCount + 1];
    }
    public void StartFrame () {
        foreach (SpriteRenderer s in gameObject.GetComponentsInChildren<SpriteRenderer> ()) {
            // Brings alpha back up after the 2 s fade from an earlier round left it at 0.
            s.color += new Color (0, 0, 0, 1);
        }
        gameObject.GetComponent<SpriteRenderer> ().color += new Color (0, 0, 0, 1);
        canClick = true;
        Array.Clear (wrongClicks, 0, wrongClicks.Length);
        correctButton = buttonNumberRandomizer.getRandom(false);
        MakeSound ();
    }
    private void NumberClicked (ObjectSequence target, MouseEventType type) {
        // Button child names must parse as integers, or int.Parse throws.
        if (type != MouseEventType.MouseDown || !canClick || wrongClicks[int.Parse(target.CurrentChild.name)] == 1)
            return;
        
        if (target.CurrentChild.name == correctButton.ToString()) {
            Debug.Log ("Correct button was clicked.");
            sManager.Play (goodFxClip);
            if (NumberComplete != null) {
                NumberComplete ();
            }
            canClick = false;
            foreach (SpriteRenderer s in gameObject.GetComponentsInChildren<SpriteRenderer> ()) {
                s.DOFade (0, 2f);
            }
            GetComponent<SpriteRenderer> ().DOFade (0, 2f).OnComplete (EndFrame);
        } else {
            // Once the last life is gone, the method returns before the wrong sound plays or the
            // button is marked.
            if (lifeHud.decreaseLifes () <= 0) {
                Debug.Log ("end game bad");
                canClick = false;
                if(BadGameOverDelegate != null) {
                    BadGameOverDelegate();
                }
                return;
            }
            sManager.Play (badFxClip);
            wrongClicks[int.Parse(target.CurrentChild.name)] = 1;
            Debug.Log ("Incorrect button was clicked.");
        }
    }
    private void EndFrame () {
        gameObject.SetActive (false);
    }
    private void SoundButtonClicked (GameObject target, MouseEventType type) {
        if (type == MouseEventType.MouseDown) {
            MakeSound ();
        }
    }
    private void MakeSound () {
        Debug.Log (correctButton.ToString() + ".mp3");
        // Number n uses clip n-1; for example, 3 plays numbersVoicesFx[2]. The clip is not
        // restarted while it is still playing, so repeated sound button clicks don't overlap.
        if(!sManager.IsPlaying(numbersFxClips[correctButton-1])) {
            sManager.Play (numbersFxClips[correctButton - 1]);
        }
    }
}
