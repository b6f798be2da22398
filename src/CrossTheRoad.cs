/*
 * Runs a road-crossing round in which the characters walk up one at a time, on a click or the Up
 * arrow key, while vehicles cross two lanes. Lane index 0 runs left-to-right and lane 1 runs
 * right-to-left. Each lane keeps a moving vehicle and a queued one; when the queued vehicle fires
 * VehicleStarted it becomes current and a new one is queued. A vehicle touching the walking
 * character sends it back to its start and costs a life. When every character has crossed, floor
 * rises; floor 3 ends with die(1), and running out of lives ends with die(0).
 */
using DG.Tweening;
using EduUtils.Events;
using EduUtils.GameUtil;
using RandomizerRules = EduUtils.GameUtil.RandomizerRules;
using EduUtils.Interface;
using EduUtils.Sound;
using EduUtils.Visual;
using System;
using UnityEngine;
using Random = UnityEngine.Random;

public class CrossTheRoad : MainGameScript {
    
    public AudioClip goodFx;
    public AudioClip badFx;
    public AudioClip clickFx;
    public LifeHUD lifeHud;
    public ParticleSystemCleaner ToonPoofFX;

    //LEFT RIGHT
    public ObjectSequence vehicleLeftRightPrefab;
    public ObjectSequence vehicleRightLeftPrefab;
    public GameObject upButton;
    public int timeToStartGame = 10;
    /// <summary>
    /// Compared against Random.Range(0f, 1f) in createVehicle, so 0.1 makes roughly one vehicle in
    /// ten a monkey candidate before the lane and count limits apply.
    /// </summary>
    public float monkeyProcRate = 0.1f;
    Randomizer vehicleRandomizerLR;
    Randomizer vehicleRandomizerRL;
    bool isMonkeyInMove = false;
    public SpriteRenderer[] characters;
    private int currentCharInd = 0;
    private Vector3 oldPozChar;

    public bool canHaveMultipleMonkeys;

    private ObjectSequence[] curentVehicle = new ObjectSequence[2];
    private ObjectSequence[] nextVehicle = new ObjectSequence[2];
    private bool skipFirstUpdate = true;

    /// <summary>
    /// Starts at 1 and rises after every character has crossed. It selects sorting orders and the
    /// monkey lane, and reaching 3 ends the game.
    /// </summary>
    private int floor=1;
    Tween tweenChar;
    private bool canButtonClick = true;
    string[] walkingStateName={"walking_tarzan","walking_bondarel","walking_mititica"};
    string[] idleStateName = { "tarzan_idle", "idle_bondarel", "mititica_idle" };
    private Coroutine monkeyMoving;
    private SoundManager sManager;
    private SoundClip goodFxClip;
    private SoundClip badFxClip;
    private SoundClip clickFxClip;
    void Start(){
        SoundManager.reset();
        sManager = SoundManager.getInstance();
        goodFxClip = sManager.addSound(goodFx, SoundType.SFX);
        badFxClip = sManager.addSound(badFx, SoundType.SFX);
        clickFxClip = sManager.addSound (clickFx, SoundType.SFX);
        vehicleRandomizerLR = Randomizer.CreateRandomizer<RandomizerRules.SemiRandom>(0, vehicleLeftRightPrefab.children.Length - 2, false);
        vehicleRandomizerRL = Randomizer.CreateRandomizer<RandomizerRules.SemiRandom>(0, vehicleRightLeftPrefab.children.Length - 2, false);
        upButton.AddComponent<MouseEventSystem>().MouseEvent += UpButtonClicked;
        // Each lane's first vehicle is started here before anything subscribes, so only the queued
        // vehicles trigger CrossTheRoad_VehicleStarted.
        for (int i = 0; i < curentVehicle.Length; i++) {
            curentVehicle[i] = createVehicle(i==0);
            curentVehicle[i].GetCurrentSavedComponent<Vehicle>().DoMovingVehicle();
            nextVehicle[i] = createVehicle(i == 0);
            nextVehicle[i].GetCurrentSavedComponent<Vehicle>().VehicleStarted +=CrossTheRoad_VehicleStarted;
        }

        foreach (var item in characters) {
            item.gameObject.AddComponent<ColliderEventSystem>().TriggerEntered += CharacterWasHit;
        }
    }

    private void CrossTheRoad_VehicleStarted(Vehicle target) {
        int index = target.leftRight ? 0 : 1;
        // After floor 1 the left-to-right lane stops queuing replacements.
        if (target.leftRight && floor > 1) {
            return;
        }
        curentVehicle[index] = target.parentObjectSequence;
        nextVehicle[index] = createVehicle(target.leftRight);
        nextVehicle[index].GetCurrentSavedComponent<Vehicle>().VehicleStarted += CrossTheRoad_VehicleStarted;
    }

    void UpButtonClicked(GameObject target, MouseEventType type) {
        if (type == MouseEventType.CLICK && canButtonClick) {
            sManager.Play(clickFxClip);
            canButtonClick = false;
            oldPozChar= characters[currentCharInd].gameObject.transform.position;
             // The walk covers 4.5 units upward in 2 seconds; canButtonClick stays false until the
             // character arrives or is hit.
             tweenChar=characters[currentCharInd].gameObject.transform.DOMoveY(characters[currentCharInd].gameObject.transform.position.y + 4.5f, 2).OnComplete(CharacterArrived).OnUpdate(CheckCharacterVisibility);
            characters[currentCharInd].gameObject.GetComponent<Animator>().Play(walkingStateName[currentCharInd]);
        }
    }

    void CheckCharacterVisibility() {
        // Past 75% of the walk the sorting order drops (-1 on floor 1, -4 on floor 2), so the
        // character is drawn behind sprites with a higher order.
        if(tweenChar.ElapsedDirectionalPercentage()> 0.75f) {
            if(floor==1)
                characters[currentCharInd].sortingOrder = -1;
            else if(floor==2)
                characters[currentCharInd].sortingOrder = -4;
        }
    }

    private void CharacterArrived() {
        characters[currentCharInd].gameObject.GetComponent<Animator>().Play(idleStateName[currentCharInd]);
        sManager.Play(goodFxClip);
        canButtonClick = true;
        currentCharInd++;
        // Example with three characters: after the third arrives the index wraps to 0 and floor
        // goes from 1 to 2; the next full round makes it 3.
        if (currentCharInd == characters.Length) {
            currentCharInd = 0;
            floor++;
            if (floor == 3) {
                upButton.SetActive(false);
                canButtonClick = false;
                Debug.Log("end game good");
                die (1);
            }
        }
        oldPozChar = characters[currentCharInd].gameObject.transform.position;
    }

    private void CharacterWasHit(ColliderEventSystem eventTarget, Collider2D other) {
        // A vehicle whose monkey was clicked has canBeHit false and passes through without effect.
        if(!other.transform.parent.GetComponent<Vehicle>().canBeHit) {
            return;
        }

        sManager.Play(badFxClip);
        // Acts on characters[currentCharInd], the character now walking, not on eventTarget.
        Instantiate(ToonPoofFX, characters[currentCharInd].transform.position, Quaternion.identity);
        characters[currentCharInd].gameObject.GetComponent<Animator>().Play(idleStateName[currentCharInd]);
        // Killing the tween stops CharacterArrived for this walk, and the character returns to the
        // position saved when the walk began.
        characters[currentCharInd].gameObject.transform.DOKill();
        characters[currentCharInd].gameObject.transform.position = oldPozChar;
        
        if(floor==1)
            characters[currentCharInd].sortingOrder = 2;
        else if(floor==2)
            characters[currentCharInd].sortingOrder = -1;
        canButtonClick = true;

        if (lifeHud.decreaseLifes() <= 0) {
            Debug.Log("end game bad");
            canButtonClick = false;
            die (0);
            return;
        }
    }
    void Update() {
        if (skipFirstUpdate) {
            skipFirstUpdate = false;
            return;
        }

        if (Input.GetKeyDown(KeyCode.UpArrow)) {
            UpButtonClicked(null,MouseEventType.CLICK);
        }
    }

    private ObjectSequence createVehicle(bool isLR) {
        Randomizer vehicleRandomizer = isLR ? vehicleRandomizerLR : vehicleRandomizerRL;
        bool isMonkeyMoving = UnityEngine.Random.Range(0f, 1f) <= monkeyProcRate;
        ObjectSequence vehicle = isLR ? Instantiate<ObjectSequence>(vehicleLeftRightPrefab) : Instantiate<ObjectSequence>(vehicleRightLeftPrefab);
        vehicle.setCurrentChildIndex(vehicleRandomizer.getRandom());
        vehicle.name = "vehicle" + UnityEngine.Random.Range(1, 10000);
        Vehicle cVehicle = vehicle.GetCurrentSavedComponent<Vehicle>();
        cVehicle.leftRight = isLR;
        
        // Monkeys are allowed only on the left-to-right lane on floor 1 and the right-to-left lane
        // on floor 2, and only one at a time unless canHaveMultipleMonkeys is set.
        if ((isMonkeyInMove && !canHaveMultipleMonkeys) || ((floor==1 && !isLR) || (floor==2 && isLR))) {
            isMonkeyMoving = false;
        }
        cVehicle.init(isMonkeyMoving, floor);

        if (isMonkeyMoving) {
            isMonkeyInMove = true;
        }
        cVehicle.VehicleDone += VehicleDone;
        return vehicle;
    }

    private void VehicleDone(Vehicle target) {
        // Clearing the flag lets createVehicle produce the next monkey.
        if (target.isMonkey) {
            isMonkeyInMove = false;
        }
    }
}
