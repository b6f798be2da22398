/*
 * Runs TrapTheMouse levels in order behind a fading black screen. addNextLevel fades blackScreen
 * in over 0.5 seconds. It then either calls die(1) past the last level or swaps in a fresh clone
 * of the current prefab, wires its events and fades back out over 0.6 seconds. levelDone advances
 * on result 1. On result 0 it takes a life and rebuilds the same level, or calls die(0) when lives
 * run out. DoSound sets levelDelay from the clip it plays, so the next load waits half that clip's
 * length.
 */
using UnityEngine;
using EduUtils.GameUtil;
using EduUtils.Sound;
using DG.Tweening;
using EduUtils.Interface;

public class TrapTheMouseLevelManager : MainGameScript
{
    public AudioClip clickFX;
    public AudioClip GorilaGoodFX;
    public AudioClip GorilaBadFX;

    /// <summary>
    /// Overwritten by DoSound with the length of the last good or bad clip, and levelDone waits
    /// half of it. A 2-second clip gives a 1-second wait.
    /// </summary>
    public float levelDelay = 1.0f;

    public LifeHUD lifeHud;
    public TrapTheMouse[] levels;

    public SpriteRenderer blackScreen;
    public int currentLevelIndex = 0;

    [ReadOnly()]
    public TrapTheMouse currentLevel;

    SoundManager sManager;
    SoundClip clickFXClip;
    SoundClip goodFXClip;
    SoundClip badFXClip;

    private void Start()
    {
        SoundManager.reset();
        sManager = SoundManager.getInstance();

        clickFXClip = sManager.addSound(clickFX,"SFX");
        goodFXClip = sManager.addSound(GorilaGoodFX,"SFX");
        badFXClip = sManager.addSound(GorilaBadFX, "SFX");

        addNextLevel();
        // The screen is activated right after the fade starts. The level swap happens later, in
        // the tween's callback.
        blackScreen.gameObject.SetActive(true);
    }

    private void addNextLevel()
    {
        //DO BLACK SCREEN
        blackScreen.DOFade(1.0f, 0.5f).OnComplete(() =>
        {
            // Returning before the fade-out leaves the screen black when the game ends.
            if (currentLevelIndex >= levels.Length)
            {
                Debug.Log("End game good!");
                die(1);
                return;
            }
            if (currentLevel != null)
            {
                Destroy(currentLevel.gameObject);
            }
            currentLevel = Instantiate(levels[currentLevelIndex]);
            currentLevel.gameObject.SetActive(true);

            currentLevel.TrapTheMouseLevelDone += levelDone;
            currentLevel.DoSound += DoSound;

            // This is the manager's own flag, separate from the level's canClick.
            canClick = true;

            blackScreen.DOFade(0.0f, 0.6f);

        });
    }

    [ReadOnly()]
    public bool canClick = true;

    private void levelDone(int index)
    {
        // Each result is handled once per level, because the screen then fades and a new instance
        // replaces this one.
        canClick = false;
        if (index == 1)
        {
            Debug.Log("LEVEL DONE");
            currentLevelIndex++;
            // Invoke looks the method up by name, so renaming addNextLevel breaks this without a
            // compile error.
            Invoke("addNextLevel", levelDelay / 2);
        }
        else
        {
            Debug.Log("MOUSE ESCAPED, RELOAD LEVEL");
            //decrease lifes
            if(lifeHud.decreaseLifes() > 0) {
                Invoke("addNextLevel", levelDelay / 2);
                return;
            }
            Debug.Log("end game bad");
            die(0);
        }
    }

    private void DoSound(int soundType)
    {
        switch(soundType)
        {
            case 1:
                sManager.Play(goodFXClip);
                // TrapTheMouse raises sound 1 before the trapped result and sound 0 at the start
                // of an escape, so levelDelay is set before levelDone reads it.
                levelDelay = goodFXClip.Length;
                break;
            case 0:
                sManager.Play(badFXClip);
                levelDelay = badFXClip.Length;
                break;
            // Covers the click sound 2 and any other value.
            default:
                sManager.Play(clickFXClip);
                break;
        }
    }
}
