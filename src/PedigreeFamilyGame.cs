/*
 * Runs a family-tree quiz over several rounds. FamilyGenerator picks a family, hooks clicks on its
 * members, hides the tree slots and stamps intruders from other families, then PutQ plays a
 * randomly chosen member's voice. A correct click flies that member to its tree slot, reveals the
 * slot and spawns a poof whose completion calls PutNewQ. PutNewQ asks again, or once every tree
 * slot is filled, advances step and either builds a new family or ends with die(1). Wrong members
 * and intruders go through TakeLife, which charges each distinct target once per question and ends
 * with die(0) at zero lives.
 */
using EduUtils.Visual;
using System.Collections.Generic;
using UnityEngine;
using EduUtils.Sound;
using DG.Tweening;
using EduUtils.Events;
using EduUtils.GameUtil;
using EduUtils.Interface;
using TMPro;
using UnityEngine.UI;

/// <summary>
/// A game where a voice names a family member and you need to click on that member of the family
/// to place it on the family tree, without clicking on the intruders ;)
/// </summary>
public class PedigreeFamilyGame : MainGameScript
{
    // Elements of the game
    public LifeHUD lifeHud;

    /// <summary>
    /// False from a correct click until PutQ sets it again, and permanently after losing, so
    /// relisten and all clicks are ignored meanwhile.
    /// </summary>
    public  bool canClick = true;

    public AudioClip[] VoicesFX;
    public AudioClip GoodFX;
    public AudioClip BadFX;

    public ObjectSequence FamiliesSequence;
    public ObjectSequence HeadsSequence;

    public ObjectSequence[] IntrusSequence;
    public ObjectSequence[] TreeHeadSequence;
    public  ParticleSystemCleaner ToonPoofFX;

    [ReadOnly]
    public int _currentQuestionIndex;
    [ReadOnly]
    public int asked;
    [ReadOnly]
    public int step;
    public int maxSteps;
    public GameObject RelistenBtn;

    // Randomizer objects
    Randomizer FamilyRnd;
    Randomizer IntrusChildRnd;
    Randomizer IntrusRnd;
    Randomizer QuestionRnd;

    // Audio related
    SoundManager sManager;
    SoundClip[] voicesFXClips;
    SoundClip goodFXClip, badFXClip;

    // Object lists
    GameObject[] Characters;
    GameObject[] IntrusCharacters;
    /// <summary>
    /// Targets that already cost a life for the current question; cleared in PutQ.
    /// </summary>
    List<GameObject> BadTargets = new List<GameObject>();

    string soundName = "";

    void Start()
    {
        SoundManager.reset();
        sManager = SoundManager.getInstance();

        voicesFXClips = new SoundClip[VoicesFX.Length];
        for (int i = 0; i < voicesFXClips.Length; i++)
        {
            voicesFXClips[i] = sManager.addSound(VoicesFX[i]);
        }

        goodFXClip = sManager.addSound(GoodFX);
        badFXClip = sManager.addSound(BadFX);

        // Initiate the randomizer object
        FamilyRnd = new Randomizer(FamiliesSequence.children, true);
        QuestionRnd = new Randomizer(0, 3, true);

        RelistenBtn.GetOrAddComponent<MouseEventSystem>().MouseEvent += DoRelisten;

        FamilyGenerator();
    }

    private void DoRelisten(GameObject target, MouseEventType type)
    {
        // Replays the current question's voice only if it is not already playing, so replays never
        // overlap.
        if (type == MouseEventType.Clicked && canClick && !sManager.IsPlaying(voicesFXClips[_currentQuestionIndex]))
        {
            sManager.Play(voicesFXClips[_currentQuestionIndex]);
        }
    }

    private void FamilyGenerator()
    {
        asked = 0;
        // The heads are set from FamilyRnd's last block, read straight after this draw, so they
        // follow the family just picked.
        FamiliesSequence.setCurrentChildIndex(FamilyRnd.getRandom());
        HeadsSequence.setCurrentChildIndex(FamilyRnd.randomRule.getLastBlock());

        HeadsSequence.transform.DOScale(1, 1).SetEase(Ease.OutBounce);

        // Get characters (onclick events for family members)
        Characters = FamiliesSequence.CurrentChild.transform.GetChildrenAsGameObjects();
        // TreeHeadSequence is indexed by member position, so it needs at least as many entries as
        // the family has members; slot i shows sub-child i, tying member i to slot i.
        for (int i = 0; i < Characters.Length; i++)
        {
            Characters[i].GetOrAddComponent<MouseEventSystem>().MouseEvent += CharacterClicked;

            // Slots start at zero scale and are scaled up only when answered.
            TreeHeadSequence[i].transform.localScale = Vector3.zero;
            TreeHeadSequence[i].setCurrentChildIndex(FamilyRnd.randomRule.getLastBlock());
            TreeHeadSequence[i].GetCurrentSavedComponent<ObjectSequence>().setCurrentChildIndex(i);
        }

        // Init arrays and list to get intruder characters
        IntrusCharacters = new GameObject[IntrusSequence.Length];
        // A fresh randomizer with the current family blocked, so intruders are drawn from other
        // families.
        IntrusRnd = new Randomizer(FamiliesSequence.children, true);
        IntrusRnd.randomRule.addBlock(FamilyRnd.randomRule.getLastBlock());

        // Generate and stamp intruders
        for (int i = 0; i < IntrusSequence.Length; i++)
        {
            IntrusSequence[i].setCurrentChildIndex(IntrusRnd.getRandom());

            ObjectSequence childs = IntrusSequence[i].CurrentChild.GetComponent<ObjectSequence>();

            // The first intruder draws its child index from a different range than the others.
            IntrusChildRnd = (i == 0) ? new Randomizer(0, 3, true) : new Randomizer(2, 3, true);
            childs.setCurrentChildIndex(IntrusChildRnd.getRandom());

            IntrusCharacters[i] = childs.CurrentChild.gameObject;

            IntrusCharacters[i].GetOrAddComponent<MouseEventSystem>().MouseEvent += IntrusCharacterClicked;
        }

        PutQ();
    }

    private void PutQ()
    {
        // Reset list of wrong answer characters
        BadTargets.Clear();

        // Set the question index (which child is correct answer)
        _currentQuestionIndex = QuestionRnd.getRandom();
        sManager.Play(voicesFXClips[_currentQuestionIndex]);
        canClick = true;

        // Reset characters opacity
        List<SpriteRenderer> AllCharacters = new List<SpriteRenderer>();
        AllCharacters.AddRange(FamiliesSequence.gameObject.GetComponentsInChildren<SpriteRenderer>());
        // PutQ reads intruder slots 0 and 1 directly, so IntrusSequence needs at least two
        // entries.
        AllCharacters.AddRange(IntrusSequence[0].gameObject.GetComponentsInChildren<SpriteRenderer>());
        AllCharacters.AddRange(IntrusSequence[1].gameObject.GetComponentsInChildren<SpriteRenderer>());

        foreach (SpriteRenderer character in AllCharacters)
        {
            // White restores full alpha on sprites that TakeLife faded to 0.8.
            character.color = Color.white;
        }

        // Grab correct answer name for debbuging (and checkers)
        soundName = TreeHeadSequence[_currentQuestionIndex].CurrentChild.transform.GetComponent<ObjectSequence>().CurrentChild.name;

        Debug.Log("Asking for " + soundName);
    }

    private void IntrusCharacterClicked(GameObject target, MouseEventType type)
    {
        if (type == MouseEventType.Clicked && canClick)
        {
            TakeLife(target);
        }
    }

    private void CharacterClicked(GameObject target, MouseEventType type)
    {
        if (type == MouseEventType.Clicked && canClick)
        {
            // A character's position in Characters is its answer index, compared directly with the
            // question index.
            int targetIndex = System.Array.IndexOf(Characters, target);

            if (targetIndex == _currentQuestionIndex)
            {
                canClick = false;
                // Cuts the question voice before the success feedback plays.
                sManager.StopAll();

                Debug.Log("Good!");
                asked += 1;

                // Sprites named this way have a child sprite that must fade along with the parent.
                if (target.name.Contains("zebra_father"))
                {
                    target.transform.GetChild(0).GetComponent<SpriteRenderer>().DOFade(0f, .3f);
                }

                target.GetComponent<SpriteRenderer>().DOFade(0, .3f);
                // Flies the member to its slot in 0.4 s; on arrival the good sound plays, the
                // member hides, the slot scales in and the poof's end triggers the next question.
                target.transform.DOMove(TreeHeadSequence[targetIndex].transform.position, .4f)
                    .OnComplete(() =>
                    {
                        sManager.Play(goodFXClip);

                        target.SetActive(false);
                        // Here _currentQuestionIndex equals targetIndex, since this branch only
                        // runs on a match.
                        TreeHeadSequence[_currentQuestionIndex].transform.DOScale(1, .3f);
                        Instantiate(ToonPoofFX, TreeHeadSequence[targetIndex].transform.position, Quaternion.identity)
                            .ParticleSystemDone += PutNewQ;
            });
            }else
            {
                TakeLife(target);
            }
        }
    }

    private void PutNewQ(ParticleSystemEvent target)
    {
        // Check if all characters were found
        if (asked >= TreeHeadSequence.Length)
        {
            step += 1;
            if (step >= maxSteps)
            {
                Debug.Log("END GAME GOOD!");
                die(1);
            }
            else {
                FamilyGenerator();
            }            
            // Skips PutQ because FamilyGenerator already asks the first question of the new
            // family.
            return;
        }

        PutQ();
    }

    private void TakeLife(GameObject target)
    {
        // A target already in BadTargets is ignored, so repeated clicks on one wrong member cost
        // one life per question.
        if (BadTargets.Contains(target))
        {
            return;
        }

        // decreaseLifes returns the lives left; at zero the game ends without the bad sound or the
        // dimming.
        if (lifeHud.decreaseLifes() <= 0)
        {
            canClick = false;
            Debug.Log("END GAME BAD!");
            die(0);
        }
        else
        {
            sManager.Play(badFXClip);
            BadTargets.Add(target);

            if (target.name.Contains("zebra_father"))
            {
                // Fading to 0.8 marks the target as already tried; PutQ restores it.
                target.transform.GetChild(0).GetComponent<SpriteRenderer>().DOFade(.8f, .3f);
            }
            target.GetComponent<SpriteRenderer>().DOFade(.8f, .2f);
            Debug.Log("Bad!");
        }
    }
}
