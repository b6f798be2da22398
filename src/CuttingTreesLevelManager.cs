/*
 * Runs a sequence of CuttingTrees levels and plays their sound effects. Start resets the
 * SoundManager, registers three effect clips, wires the reload button and builds the level at
 * currentLevelIndex. Each level instance reports back through two events. LevelDone goes to
 * LevelComplete, which advances or rebuilds the level or ends the game. DoSound plays a clip and,
 * for sound 0, takes a life. canClick is the flag both end paths clear so that the reload button
 * stops working.
 */
using UnityEngine;
using EduUtils.Sound;
using EduUtils.Events;
using EduUtils.Interface;
using EduUtils.GameUtil;


public class CuttingTreesLevelManager : MainGameScript
{
    public AudioClip BadFx;
    public AudioClip GoodFX;
    public AudioClip clickFX;

    public LifeHUD lifeHUD;

    public GameObject reloadBtn;

    public CuttingTrees[] levels;
    /// <summary>
    /// Index into levels of the prefab to build. Only LevelComplete raises it, and reaching
    /// levels.Length ends the game.
    /// </summary>
    public int currentLevelIndex = 0;

    private CuttingTrees currentLevel;

    private SoundManager sManager;
    private SoundClip BadFXClip;
    private SoundClip GoodFXClip;
    private SoundClip clickFXClip;

    private void Start() {
        SoundManager.reset();
        // The handles returned by addSound are what DoSound later passes to Play.
        sManager = SoundManager.getInstance();
        BadFXClip = sManager.addSound(BadFx, "SFX");
        GoodFXClip = sManager.addSound(GoodFX, "SFX");
        clickFXClip = sManager.addSound(clickFX, "SFX");

        // GetOrAddComponent makes sure the button has a MouseEventSystem before subscribing.
        reloadBtn.GetOrAddComponent<MouseEventSystem>().MouseEvent+=ReloadBtnClicked;

        renderLevel();
        
    }

    public bool canClick = true;
    /// <summary>
    /// A reload only fires on MOUSE_UP. It rebuilds the same index, so progress in the current
    /// level is dropped without costing a life.
    /// </summary>
    private void ReloadBtnClicked(GameObject target, MouseEventType type) {
        if(type == MouseEventType.MOUSE_UP && canClick) {
            renderLevel();
        }
    }

    private void renderLevel() {

        // The old instance is destroyed before the clone is made, so only one level exists at a
        // time and its event subscriptions go with it.
        if(currentLevel != null) {
            Destroy(currentLevel.gameObject);
            currentLevel = null;
        }

        // Throws if currentLevelIndex is outside levels. LevelComplete only calls this while the
        // index is below levels.Length.
        currentLevel = Instantiate(levels[currentLevelIndex]);
        // Activates the clone in case the prefab asset is stored inactive.
        currentLevel.gameObject.SetActive(true);

        currentLevel.LevelDone += LevelComplete;
        currentLevel.DoSound += DoSound;
    }

    /// <summary>
    /// 0 is the bad sound, 1 the good one and 2 the click. Any other value plays nothing.
    /// </summary>
    private void DoSound(int soundIndex) {
        switch(soundIndex) {
            case 0:
                sManager.Play(BadFXClip);
                // Sound 0 also costs a life. At zero or below the game ends as lost and the reload button is blocked.
                if(lifeHUD.decreaseLifes() <= 0) {
                    Debug.Log("END GAME BAD!");
                    canClick = false;
                    die(0);
                }
            break;
            case 1: sManager.Play(GoodFXClip); break;
            case 2: sManager.Play(clickFXClip); break;
        }
    }

    private void LevelComplete(int index) {
        // Any result other than 1 keeps the same index, so the level is rebuilt from its prefab while the game goes on.
        if(index == 1) {
            currentLevelIndex++;
        }

        // Example: with 3 levels and index 2, a result of 1 raises the index to 3, which equals
        // levels.Length, so die(1) runs instead of a rebuild.
        if(currentLevelIndex >= levels.Length) {
            canClick = false;
            Debug.Log("end game good!");
            die(1);
        } else if(!gameIsDead) {
            renderLevel();
        }

    }

}
