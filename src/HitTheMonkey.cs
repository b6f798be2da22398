/*
 * Main whack-a-mole loop. After a 2 s delay, the ShowMonkey coroutine checks every frame whether
 * all monkeys are hidden, and only then starts one random monkey's show coroutine. Hitting a
 * showing monkey starts its hit animation and advances the progress bar. At each quarter of
 * monkeysToClick, the show loop stops and the number frame opens. Continue resumes the loop or
 * ends the game with die(1) after the last quarter, and the frame's game-over event ends it with
 * die(0).
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using EduUtils.Events;
using EduUtils.GameUtil;
using EduUtils.GameUtil.RandomizerRules;
using EduUtils.Interface;
using EduUtils.Sound;
using EduUtils.Visual;
using UnityEngine;

public class HitTheMonkey : MainGameScript {
    public float showDuration = 1.5f;
    public int monkeysToClick = 20;
    public ParticleSystemCleaner puff;
    public AudioClip clickFx;
    public GameObject cocosFrame;
    public ScalingBar progressBar;
    public WhackAMoleMonkey[] monkeys;
    /// <summary>
    /// One click is allowed per shown monkey, hit or miss; it is set back to true when the next
    /// monkey is shown.
    /// </summary>
    bool canClick = true;
    Randomizer showMonkeyRandomizer;
    [ReadOnly]
    public int clickedMonkeys = 0;

    Coroutine currentMonkeyShower;
    
    CocosNumberFrame manageFrame;

    private float quarter;
    SoundManager sManager;
    SoundClip clickFxClip;
    public void Start () {
        SoundManager.reset();
        sManager = SoundManager.getInstance();
        clickFxClip = sManager.addSound(clickFx, "SFX");
        showMonkeyRandomizer = Randomizer.CreateRandomizer<SemiRandom> (monkeys, false);
        foreach (WhackAMoleMonkey monkey in monkeys) {
            monkey.gameObject.AddComponent<MouseEventSystem> ().MouseEvent += MonkeyClicked;
        }
        currentMonkeyShower = StartCoroutine (ShowMonkey ());
        manageFrame = cocosFrame.GetComponent<CocosNumberFrame> ();
        manageFrame.NumberComplete += Continue;
        manageFrame.BadGameOverDelegate += EndGameBad;
        // quarter is monkeysToClick divided by four; 20 gives 5, so the frame opens at 5, 10, 15
        // and 20 hits, while 10 gives 2.5, so it opens at 2, 5, 7 and 10.
        quarter = monkeysToClick * 25f / 100f;
    }

    private void EndGameBad()
    {
        die(0);// end game bad
    }

    private void MonkeyClicked (GameObject target, MouseEventType type) {
        if (type != MouseEventType.MouseDown || !canClick)
            return;
        canClick = false;
        Instantiate<ParticleSystemCleaner> (puff, target.transform.position, Quaternion.identity).gameObject.SetActive(true);
        sManager.Play(clickFxClip);
        WhackAMoleMonkey monkey = target.GetComponent<WhackAMoleMonkey> ();
        // Only a monkey in SHOWING counts; clicks during its rise, fall or hidden time still spend
        // canClick.
        if(monkey.currentState == WhackAMoleMonkey.MonkeyState.SHOWING) {
            monkey.currentState = WhackAMoleMonkey.MonkeyState.CLICKED;
            StartCoroutine(monkey.DoAnimation());
            clickedMonkeys++;
            progressBar.precentage = ScalingBar.calculatePrecentage (clickedMonkeys, monkeysToClick);
            if (Math.Floor (quarter) == clickedMonkeys ||
                Math.Floor (quarter * 2) == clickedMonkeys ||
                Math.Floor (quarter * 3) == clickedMonkeys ||
                Math.Floor (quarter * 4) == clickedMonkeys) {
                StopCoroutine (currentMonkeyShower);
                cocosFrame.SetActive (true);
                manageFrame.StartFrame ();
            }
        }
    }
    private IEnumerator ShowMonkey () {
        yield return new WaitForSeconds(2);
        while (!gameIsDead) {
            bool canShowMonkey = true;
            foreach (WhackAMoleMonkey monkey in monkeys) {
                if (monkey.currentState != WhackAMoleMonkey.MonkeyState.HIDING)
                    canShowMonkey = false;
            }
            if (canShowMonkey) {
                int index;
                // Every monkey is HIDING when this loop is reached, so the first draw is accepted.
                do {
                    index = showMonkeyRandomizer.getRandom (false);
                } while (monkeys[index].currentState != WhackAMoleMonkey.MonkeyState.HIDING);
                canClick = true;
                StartCoroutine (monkeys[index].ShowMonkey (showDuration));
            }

            yield return new WaitForEndOfFrame ();
        }
    }

    private void Continue () {
        // Any checkpoint before the fourth resumes showing monkeys; the fourth ends the game as a
        // win.
        if (Math.Floor (quarter * 4) != clickedMonkeys) {
            currentMonkeyShower = StartCoroutine (ShowMonkey ());
        } else {
            Debug.Log ("end game");
            die (1);
        }
    }
}
