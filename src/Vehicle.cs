/*
 * Drives one vehicle across a lane. A queued vehicle waits until EntranceChecker sets isReady and
 * its hitCollider is clear of other vehicles going the same way. DoMovingVehicle then fires
 * VehicleStarted and slides the parent ObjectSequence by distance over moveDuration. VehicleDone
 * fires when that move ends, or earlier when a monkey vehicle is clicked, which hides the vehicle
 * and turns off canBeHit.
 */
using DG.Tweening;
using EduUtils.Events;
using EduUtils.GameUtil;
using EduUtils.Sound;
using EduUtils.Visual;
using UnityEngine;
using UnityEngine.Events;

public class Vehicle : MonoBehaviour {

    public AudioClip[] vehiclesFx;
    public ObjectSequence personaje;
    public float moveDuration = 20;
    public float distance = 35;
    public ObjectSequence parentObjectSequence;
    public bool leftRight;
    public bool autoInit;
    public Collider2D hitCollider;
    public Collider2D mouseCollider;
    public bool isReady;
    public event UnityAction<Vehicle> VehicleStarted;
    public event UnityAction<Vehicle> VehicleDone;
    public bool isMonkey {
        get { return _isMonkey; }
    }
    [ReadOnly]
    public bool canBeHit = true;
    /// <summary>
    /// Stays true until DoMovingVehicle runs, so Update stops polling once the vehicle moves.
    /// </summary>
    private bool shouldCheckIfCanGo = true;
    bool _isMonkey;
    Vehicle[] allVehicles;
    private SoundManager sManager;
    private SoundClip[] vehiclesFxClip;

    void Start() {
        sManager = SoundManager.getInstance();
        vehiclesFxClip = new SoundClip[vehiclesFx.Length];
        for (int i = 0; i < vehiclesFx.Length; i++) {
            vehiclesFxClip[i] = sManager.addSound(vehiclesFx[i], SoundType.SFX);
        }

        if (autoInit) {
            init(false,1);
            DoMovingVehicle();
        }
        // Filled once in Start, so Update only checks vehicles that existed at that moment.
        allVehicles = FindObjectsOfType<Vehicle>();
    }

    public void init(bool isMonkeyMoving, int floor) {
        // When the parent's child index is below 4, this object's own sequence is randomized as
        // well.
        if (parentObjectSequence.CurrentChildIndex < 4) {
            this.gameObject.GetComponent<ObjectSequence>().setRandomCurrentChildIndex();
        }
        if (isMonkeyMoving) {
            mouseCollider.gameObject.AddComponent<SequenceMouseEvent>().MouseEvent += MonkeyClicked;
            personaje.setCurrentChildIndex(0);
        } else {
            // Index 0, the rider that monkey vehicles use, is blocked in the randomizer before
            // drawing.
            Randomizer characterRandomizer = new Randomizer(personaje.children);
            characterRandomizer.randomRule.addBlock(0);
            characterRandomizer.getRandom();
            personaje.setCurrentChildIndex(characterRandomizer.randomRule.getLastBlock());
        }
        _isMonkey = isMonkeyMoving;
    }

    public void DoMovingVehicle() {
        if (VehicleStarted != null) {
            VehicleStarted(this);
        }
        shouldCheckIfCanGo = false;
        // Example: starting at x = 0 with distance 35, a left-to-right vehicle ends at 35 and a
        // right-to-left one at -35.
        float targetX = parentObjectSequence.transform.position.x + (leftRight ? distance : distance * -1);
        // The canBeHit check keeps a clicked monkey vehicle from reporting VehicleDone a second
        // time.
        parentObjectSequence.transform.DOMoveX(targetX, moveDuration).SetEase(Ease.Linear).OnComplete(() => { if (canBeHit) dispatchComplete(); });
        
    }

    void Update() {
        if (!shouldCheckIfCanGo ||!isReady) {
            return;
        }
        bool CanGo = true;
        foreach (var vehicle in allVehicles) {
            if (vehicle.leftRight == leftRight && vehicle != this) {
                if(hitCollider.IsTouching(vehicle.hitCollider)) {
                    CanGo = false;
                }
            }
        }
        if (CanGo) {
            DoMovingVehicle();
        }
    }

    private void MonkeyClicked(ObjectSequence target, MouseEventType type) {
        if (type == MouseEventType.CLICK && canBeHit) {
            // Finds the sound by matching the name of this object's current sequence child against
            // clip names; getClipByName returns null when none match.
            string name = GetComponent<ObjectSequence>().CurrentChild.name;
            sManager.Play(getClipByName(name));
            SpriteRenderer[] renders = gameObject.GetComponentsInChildren<SpriteRenderer>();
            foreach (var item in renders) {
                item.enabled = false;
                canBeHit = false;
            }
            dispatchComplete();
        }
    }
    void dispatchComplete() {
        if (VehicleDone != null) {
            VehicleDone(this);
        }
    }

    SoundClip getClipByName(string name) {
        foreach (SoundClip item in vehiclesFxClip) {
            if(name.CompareTo(item.Name) == 0) {
                return item;
            }
        }
        return null;
    }
}
