/*
 * Runs an animal-sorting round. Each ObjectSequence in animalsShown shows a random animal kind, a
 * sound asks for one of them, and the player clicks that animal and then a free grid cell in the
 * allowed rows. The first pass is practice (dummyLevel): the asked animal pulses and mistakes cost
 * nothing. Once all animals are placed, EndDummyLevel puts them back and starts the real pass, in
 * which wrong cells cost lives. The real pass ends with die(1) when every animal is placed, or
 * with die(0) when lives run out.
 */
using DG.Tweening;
using EduUtils.Events;
using EduUtils.GameUtil;
using EduUtils.Interface;
using EduUtils.Sound;
using EduUtils.Visual;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GridAnimalPick : MainGameScript
{
    private bool canClick=true;
    public ParticleSystemCleaner stars;

    public AudioClip[] animalsFx;

    public LifeHUD lifeHud;

    public GridRep grid;
    public ObjectSequence[] animalsShown;
    private Randomizer animalRandom;
    private Randomizer questionRandom;
    private ObjectSequence selectedAnimal;
    /// <summary>
    /// Holds the cells and animals already punished for the current question and is reset in
    /// GenNextAnimal, so each wrong target costs once per question. In practice nothing is added,
    /// so every wrong click plays the sound.
    /// </summary>
    private List<GameObject> badClicks;
    private int nrCorrect = 0;
    /// <summary>
    /// Index into animalsShown of the animal being asked for.
    /// </summary>
    private int correctIndex;

    public GameObject soundButton;
    private SoundManager sManager;
    private SoundClip goodFxClip;
    private SoundClip badFxClip;
    private SoundClip[] animalsFxClip;

    /// <summary>
    /// True for the practice pass; EndDummyLevel clears it to start the pass with lives.
    /// </summary>
    private bool dummyLevel = true;
    public Transform[] targetScales;

    public AudioClip goodFx;
    public AudioClip badFx;

    public SpriteRenderer cover;
    Vector3[] animalsOldPositions;
    Vector3[] animalsOldScales;
    void Start ()
    {
        SoundManager.reset();
        sManager = SoundManager.getInstance();
        goodFxClip = sManager.addSound(goodFx, SoundType.SFX);
        badFxClip = sManager.addSound(badFx, SoundType.SFX);
        
        animalsFxClip =new SoundClip[animalsFx.Length];
        for (int i = 0; i < animalsFx.Length; i++) {
            animalsFxClip[i]=sManager.addSound(animalsFx[i], SoundType.SFX);
        }
        animalRandom = new Randomizer(animalsShown[0].children);
        questionRandom = new Randomizer(animalsShown);
        foreach (ObjectSequence item in animalsShown) {
            int r = animalRandom.getRandom();
            item.setCurrentChildIndex(r);
            // Kinds below 5 are themselves ObjectSequences whose variant is also randomized.
            if(r < 5) {
                item.CurrentChild.GetComponent<ObjectSequence>().setRandomCurrentChildIndex();
            }
            
        }

        soundButton.AddComponent<MouseEventSystem>().MouseEvent += SoundButtonClicked;


        animalsOldScales=new Vector3[animalsShown.Length];
        animalsOldPositions = new Vector3[animalsShown.Length];
        int ind=0;
        foreach (ObjectSequence item in animalsShown) {
            item.gameObject.AddComponent<SequenceMouseEvent>().MouseEvent += AnimalClicked;
            animalsOldPositions[ind]=item.transform.position;
            Debug.Log(animalsOldPositions[ind]);
            ind++;
        }

        foreach (var item in grid) {
            ((GameObject)item).AddComponent<MouseEventSystem>().MouseEvent += CellClicked;
        }
        NextAnimal();
    }
    void CellClicked(GameObject target, MouseEventType type) {
        if (type == MouseEventType.CLICK && canClick && selectedAnimal!=null) {
            GridPoint position = grid.getPositionOfDirectChild(target);
            
            // Kind indexes 0 to 5 belong in rows below 5 and higher kinds in rows above 5; row 5
            // accepts none. Example: kind 3 on row 2 passes, but kind 3 on row 7 is a wrong click.
            if((position.y < 5 && selectedAnimal.CurrentChildIndex < 6) || (position.y>5 && selectedAnimal.CurrentChildIndex > 5)){
                // A cell that already holds a placed animal has an ObjectSequence child and is
                // refused without penalty.
                if (target.GetComponentInChildren<ObjectSequence>() == null) {
                    sManager.Play(goodFxClip);
                    Instantiate<ParticleSystemCleaner>(stars, Vector3.zero, Quaternion.identity).gameObject.SetActive(true);
                    Debug.Log("good click");
                    nrCorrect++;
                    if (dummyLevel) {
                        selectedAnimal.GetComponent<ScalePulser>().endPulsating();
                    }
                    selectedAnimal.CurrentChild.transform.localPosition = Vector3.zero;
                    selectedAnimal.transform.DOMove(target.transform.position, 0.5f).SetEase(Ease.Linear);
                    selectedAnimal.transform.parent = target.transform;
                    // Stored under correctIndex, which is this animal's own index because only
                    // animalsShown[correctIndex] can be selected; EndDummyLevel restores by the
                    // same index.
                    animalsOldScales[correctIndex] = selectedAnimal.CurrentChild.transform.localScale;
                    Tween tweenT= selectedAnimal.CurrentChild.transform.DOScale(targetScales[selectedAnimal.CurrentChildIndex].localScale, 0.5f).SetEase(Ease.Linear);
                    selectedAnimal = null;
                    // For the last animal, the next step waits for the scale tween to finish, so
                    // the ending starts after the animal has settled.
                    if (nrCorrect < animalsShown.Length) {
                        NextAnimal();
                    } else {
                        tweenT.OnComplete(NextAnimal);
                    }
                }
                else {
                    Debug.Log("Find another cell");
                }
            } else {
                if (!badClicks.Contains(target)) {
                    sManager.Play(badFxClip);
                    if (!dummyLevel) {
                        if (lifeHud.decreaseLifes() <= 0) {
                            Debug.Log("end game bad");
                            canClick = false;
                            die (0);
                            return;
                        }
                        badClicks.Add(target);
                    }
                    Debug.Log("bad click!");
                }
            }
        }
    }

    void AnimalClicked(ObjectSequence target, MouseEventType type) {
        if (type == MouseEventType.CLICK && canClick && selectedAnimal==null) {
            // The correct animal is selected and enlarged to 1.1; until then CellClicked ignores
            // clicks.
            if (target == animalsShown[correctIndex]) {
                Debug.Log("Correct clicked");
                target.transform.localScale=new Vector3(1.1f,1.1f,1.1f);
                selectedAnimal = target;
            } else {
                if (!badClicks.Contains(target.gameObject)) {
                    sManager.Play(badFxClip);
                    if (!dummyLevel) {
                        badClicks.Add(target.gameObject);
                        Debug.Log("Incorrect clicked");
                    }
                }
            }
        }
    }
    void SoundButtonClicked(GameObject target, MouseEventType type) {
        if (type==MouseEventType.CLICK && canClick) {
            MakeSound();
        }
    }
    public void NextAnimal() {
        if (nrCorrect < animalsShown.Length) {
            GenNextAnimal();
        } else {
            Debug.Log("end game good");
            if (dummyLevel) {
                StartCoroutine(EndDummyLevel());
            } else {
                die(1);
            }
        }
    }

    IEnumerator EndDummyLevel() {
            cover.gameObject.SetActive(true);
            cover.DOColor(new Color(cover.color.r, cover.color.g, cover.color.b, 1), 0.5f);
            yield return new WaitForSeconds(1);
            // The fade-out starts, and the animals are reset in the same frame while the cover is
            // still opaque.
            cover.DOColor(new Color(cover.color.r, cover.color.g, cover.color.b, 0), 0.5f);
            for (int i = 0; i < animalsShown.Length; i++) {
                Debug.Log(animalsOldPositions[i]);
            }
            dummyLevel = false;
            for (int i = 0; i < animalsShown.Length; i++) {
                // Detaches the animal from its grid cell before restoring the saved world position
                // and scale.
                animalsShown[i].transform.parent = null;
                animalsShown[i].transform.position=animalsOldPositions[i];
                animalsShown[i].CurrentChild.transform.localScale=animalsOldScales[i];
            }
            questionRandom=new Randomizer(animalsShown);
            nrCorrect = 0;
            GenNextAnimal();
    }

    public void GenNextAnimal() {
        badClicks = new List<GameObject>();
        correctIndex = questionRandom.getRandom();
        if (dummyLevel) {
            animalsShown[correctIndex].GetComponent<ScalePulser>().startPulsating();
        }
        selectedAnimal=null;

        MakeSound();
    }

    public void MakeSound() {
         // The clip is chosen by the asked animal's CurrentChildIndex, so animalsFx must follow
         // the order of the animal kinds. A clip that is already playing is not restarted.
         if(!sManager.IsPlaying(animalsFxClip[animalsShown[correctIndex].CurrentChildIndex])) {
            sManager.Play(animalsFxClip[animalsShown[correctIndex].CurrentChildIndex]);
        }
    }
}
