/*
 * Runs a round-based feeding game. Each round gives every animal slot a random variant and puts
 * one food that suits it into a random food slot, then fills the other slots with filler food.
 * Clicking an animal selects it and logs the food it wants. Clicking a food then checks it against
 * that animal's saved food. A right pick moves the food to the animal, plays an eating loop and
 * slides the animal away; a wrong pick shows a reaction frame and blocks that food for this
 * animal. Once every animal has eaten, a cover fades in and the next round is set up, until
 * maxRounds is reached. canClick shuts off input while any of these animations run.
 */
using DG.Tweening;
using EduUtils.Events;
using EduUtils.GameUtil;
using EduUtils.GameUtil.RandomizerRules;
using EduUtils.Sound;
using EduUtils.Visual;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AnimalsFoodSelector : MonoBehaviour {
    public AudioClip GoodFX;
    public AudioClip BadFX;
    public ParticleSystemCleaner StarsFX;
    /// <summary>
    /// Each animal slot's current child is the chosen variant, and that child has its own
    /// ObjectSequence of pose frames: 0 and 1 alternate while eating, 2 is shown when selected, 3
    /// after a wrong food, and 0 again when another animal is selected.
    /// </summary>
    public ObjectSequence[] Animals;
    public ObjectSequence[] Food;

    public SpriteRenderer alphaScreen;

    private Randomizer animalRandom;
    private Randomizer foodGoodPosRandom;
    private Randomizer herbivorFoodRandom;
    private Randomizer carnivorFoodRandom;
    private Randomizer sweetFoodRandom;
    private Randomizer otherFoodRandom;

    public bool canClick = true;

    private ObjectSequence LastTarget;
    private Vector3[] FoodInitPositions;
    private int targetIndex;
    /// <summary>
    /// Food children the selected animal has already refused; clicks on them are ignored until a
    /// different animal is chosen or this one is fed.
    /// </summary>
    private List<GameObject> BadClicks = new List<GameObject>();
    /// <summary>
    /// SavedGoodFoods[i] is the food slot index reserved for animal i, because slots are added in
    /// the same order as the Animals loop.
    /// </summary>
    private List<int> SavedGoodFoods = new List<int>();

    [ReadOnly]
    public int rounds = 0;
    public int maxRounds = 0;
    /// <summary>
    /// Counts the animals fed this round; it is reset by DoReset.
    /// </summary>
    private int asked = 0;

    private SoundManager sManager;
    private SoundClip GoodFXClip;
    private SoundClip BadFXClip;

    public float maxEatIterations;
    public float eatFrameRate;

    // Start is called before the first frame update
    void Start () {
        SoundManager.reset();
        sManager = SoundManager.getInstance();
        GoodFXClip = sManager.addSound(GoodFX, "SFX");
        BadFXClip = sManager.addSound(BadFX, "SFX");
        foreach (ObjectSequence animal in Animals)
            animal.gameObject.AddComponent<SequenceMouseEvent>().MouseEvent += AnimalEventClick;

        // Start positions are saved once, so DoReset can bring eaten food back to its slot.
        FoodInitPositions = new Vector3[Food.Length];

        for (int i = 0; i < Food.Length; i++) {
            FoodInitPositions[i] = Food[i].transform.position;
        }
        animalRandom = new Randomizer(0, 7, false);
        foodGoodPosRandom = new Randomizer(Food, true);
        carnivorFoodRandom = new Randomizer(0, 4, true);
        herbivorFoodRandom = new Randomizer(5, 10, true);

        sweetFoodRandom = new Randomizer(11, 13, false);
        otherFoodRandom = new Randomizer(0, 13, false);
        SetFoodsAndAnimals();
    }

    private void SetFoodsAndAnimals () {
        // With maxRounds 3, calls one to three each play a round and the fourth ends the game;
        // with maxRounds 0 the game ends on the call from Start.
        if (rounds >= maxRounds) {
            canClick = false;
            Debug.Log("END GAME GOOD!");
            return;
        }
        rounds++;
        DoReset();
        for (int i = 0; i < Animals.Length; i++) {
            Animals[i].setCurrentChildIndex(animalRandom.getRandom(false));
            // Variant indices 0 to 3 draw from carnivorFoodRandom, and higher ones draw from
            // herbivorFoodRandom.
            if (Animals[i].CurrentChildIndex <= 3) {
                SetGoodFoods(carnivorFoodRandom, sweetFoodRandom, foodGoodPosRandom);
            } else {
                SetGoodFoods(herbivorFoodRandom, sweetFoodRandom, foodGoodPosRandom);
            }
        }
        for (int i = 0; i < Food.Length; i++) {
            // Reserved slots keep their matching food, and every other slot gets a filler variant.
            if (!SavedGoodFoods.Contains(i))
                Food[i].setCurrentChildIndex(otherFoodRandom.getRandom(false));
            // Removing before adding leaves exactly one subscription, because GetOrAddComponent
            // returns the component added in an earlier round when the same child is shown again.
            Food[i].CurrentChild.gameObject.GetOrAddComponent<MouseEventSystem>().MouseEvent -= FoodEventClick;
            Food[i].CurrentChild.gameObject.GetOrAddComponent<MouseEventSystem>().MouseEvent += FoodEventClick;
        }
        // Uncovers the new round; HideCurrentAnimal faded the cover in before calling this method.
        alphaScreen.DOFade(0, 0.3f);
    }

    private void SetGoodFoods (Randomizer animalFoodRnd, Randomizer sweetRnd, Randomizer posRnd) {
        // A coin flip picks either the animal's own food kind or a sweet food.
        int foodIndex = UnityEngine.Random.Range (0, 2) == 0 ? animalFoodRnd.getRandom(false) : sweetRnd.getRandom(false);
        Food[posRnd.getRandom(false)].setCurrentChildIndex(foodIndex);
        SavedGoodFoods.Add(posRnd.randomRule.getLastBlock());
        // The chosen food index is passed to addBlock on otherFoodRandom's rule before the filler
        // loop draws from that randomizer.
        otherFoodRandom.randomRule.addBlock(foodIndex);
    }
    private void DoReset () {
        asked = 0;
        animalRandom.randomRule.Reset();
        otherFoodRandom.randomRule.Reset();
        sweetFoodRandom.randomRule.Reset();
        foodGoodPosRandom.randomRule.Reset();
        SavedGoodFoods.Clear();

        for (int i = 0; i < Food.Length; i++) {
            Food[i].gameObject.SetActive(true);
            Food[i].transform.position = FoodInitPositions[i];
            // Only animals whose index is below Food.Length are restored here; y 2.38 lifts an
            // animal back up after HideCurrentAnimal moved it to -2.
            if (i < Animals.Length) {
                Animals[i].gameObject.SetActive(true);
                Animals[i].transform.position = new Vector3(Animals[i].transform.position.x, 2.38f, 0);
            }
        }
    }

    private void PutQ (int index) {
        Debug.Log("I want " + Food[SavedGoodFoods[index]].CurrentChild.name);
    }
    private void AnimalEventClick (ObjectSequence target, MouseEventType type) {
        if (type != MouseEventType.MouseDown || !canClick)
            return;
        // targetIndex picks this animal's entry in SavedGoodFoods when a food is clicked later.
        targetIndex = Array.IndexOf(Animals, target);
        target.CurrentChild.GetComponent<ObjectSequence>().setCurrentChildIndex(2);
        // Choosing another animal puts the previous one back to frame 0 and forgets its wrong
        // picks.
        if (LastTarget != null && LastTarget != target) {
            LastTarget.CurrentChild.GetComponent<ObjectSequence>().setCurrentChildIndex(0);
            BadClicks.Clear();
        }
        LastTarget = target;
        PutQ(targetIndex);
    }

    private void FoodEventClick (GameObject target, MouseEventType type) {
        if (type != MouseEventType.MouseDown || !canClick)
            return;

        // The click arrives on the shown food child, and its parent holds the slot's
        // ObjectSequence.
        ObjectSequence foodTarget = target.transform.parent.GetComponent<ObjectSequence>();
        if (LastTarget != null && !BadClicks.Contains(target)) {
            canClick = false;
            // Variant indices are compared, not slots, so any slot showing the same food as the
            // reserved one counts as right.
            if (foodTarget.CurrentChildIndex == Food[SavedGoodFoods[targetIndex]].CurrentChildIndex) {
                Debug.Log("Good!");
                asked++;
                sManager.Play(GoodFXClip);
                // The 0.4 s move ends just as EatAnim's first 0.4 s wait ends.
                foodTarget.transform.DOMove(LastTarget.transform.position, 0.4f);
                StartCoroutine(EatAnim(target));
            } else {
                Debug.Log("Bad!");
                BadClicks.Add(target);
                sManager.Play(BadFXClip);
                LastTarget.CurrentChild.GetComponent<ObjectSequence>().setCurrentChildIndex(3);
                StartCoroutine(ReturnIdle());
            }
        }

    }
    /// <summary>
    /// After one second, the animal goes back to its selected frame 2 and clicks are allowed again.
    /// </summary>
    private IEnumerator ReturnIdle () {
        yield return new WaitForSeconds(1f);
        LastTarget.CurrentChild.GetComponent<ObjectSequence>().setCurrentChildIndex(2);
        canClick = true;
    }
    private IEnumerator EatAnim (GameObject target) {
        yield return new WaitForSeconds(0.4f);
        Instantiate<ParticleSystemCleaner>(StarsFX, target.transform.position, Quaternion.identity);
        target.transform.parent.gameObject.SetActive(false);
        ObjectSequence currentAnimal = LastTarget.CurrentChild.GetComponent<ObjectSequence>();
        // Each pass lasts twice eatFrameRate; for example, maxEatIterations 3 with eatFrameRate
        // 0.1 gives 0.6 s of chewing.
        for (int i = 0; i < maxEatIterations; i++) {
            yield return new WaitForSeconds(eatFrameRate);
            currentAnimal.setCurrentChildIndex(0);
            yield return new WaitForSeconds(eatFrameRate);
            currentAnimal.setCurrentChildIndex(1);
        }

        yield return new WaitForSeconds(0.5f);

        HideCurrentAnimal();
    }
    private void HideCurrentAnimal () {
        // After the slide, the selection is cleared and input is re-enabled; a new round starts
        // only once asked reaches Animals.Length, with the cover fading in first.
        LastTarget.transform.DOMoveY(-2f, 0.5f).OnComplete(() => {
            LastTarget.gameObject.SetActive(false);
            BadClicks.Clear();
            LastTarget = null;
            canClick = true;
            if (asked >= Animals.Length) {
                alphaScreen.DOFade(1, 0.3f).OnComplete(SetFoodsAndAnimals);
                return;
            }
        });
    }
}
