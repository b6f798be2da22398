/*
 * Runs a feeding game. Each level fills the animal slots with distinct animals and gives each one
 * a required food type. It then fills the remaining food slots with decoys and shuffles them.
 * Selecting an animal plays the voice clip indexed by its required food. Clicking a food either
 * starts the eat animation, or costs a life and blocks that food until the selection changes. The
 * first level is a guided tutorial that walks through the animals in order, and Check rebuilds the
 * level after each full feeding until maxRounds ends the game.
 */
using System.Collections;
using System.Collections.Generic;
using EduUtils.Events;
using EduUtils.GameUtil;
using EduUtils.Interface;
using UnityEngine;
using EduUtils.Visual;
using DG.Tweening;
using EduUtils.Common;
using EduUtils.Sound;

/// <summary>
/// Este é o script principal do jogo, ele deve estar presente em uma cena
/// </summary>
public class AnimalDinerGame : MainGameScript
{
    public LifeHUD lifeHud;
    public AudioClip GoodFX;
    public AudioClip BadFX;
    public AudioClip ClickFX;
    public AudioClip[ ] VoicesFX;
    public GameObject soundButton;
    public ObjectSequence [ ] animals;

    /// <summary>
    /// Each food slot's current child index is its food type, drawn from the ranges below and
    /// compared against correctFoods; VoicesFX is indexed by the same type, so it needs an entry
    /// for every type used.
    /// </summary>
    public ObjectSequence [ ] allFood;
    // 0 - 4 carnivoros

    // 5 - 10 herbivoros

    // 11 - 13 guloseimas
    public ParticleSystemCleaner StarsFX;

    /// <summary>
    /// Pools of food types per category; generateLevel recreates all three, so each level starts
    /// from fresh pools.
    /// </summary>
    Randomizer carnivorFoodRandom = new Randomizer( 0, 4, false );
    Randomizer herbivorFoodRandom = new Randomizer( 5, 10, false );
    Randomizer sweetsFoodRandom = new Randomizer( 11, 13, false );

    /// <summary>
    /// Chooses which child of an animal sequence is shown; built in Start from the child count of
    /// the first animal slot, so all slots share that range.
    /// </summary>
    Randomizer animalRandom;

    /// <summary>
    /// Wrong foods already clicked for the current selection; clicking one again does nothing, so a
    /// single wrong food costs at most one life per selection. Cleared on a correct answer or when
    /// another animal is selected.
    /// </summary>
    List<ObjectSequence> BadClick = new List<ObjectSequence>( );
    /// <summary>
    /// False while the bad-click head pose or the eat animation runs; it gates both click handlers
    /// and the sound button.
    /// </summary>
    public bool canClick = true;
    private bool IsTutorial = true;

    /// <summary>
    /// Tutorial slot index; DoTutorialStage advances it before use, so starting at -1 lands on slot
    /// 0.
    /// </summary>
    int currentAnimal = -1;

    public SpriteRenderer blackImage;

    /// <summary>
    /// Animal child indices already placed this level, read back through the randomizer's last
    /// block, so no two slots show the same animal.
    /// </summary>
    List<int> UsedAnimals = new List<int>();

    /// <summary>
    /// Maps each animal slot to the food type that feeds it; the same value selects that animal's
    /// voice clip.
    /// </summary>
    Dictionary<ObjectSequence, int> correctFoods; // animal, food Type

    private ObjectSequence selectedAnimal;

    private Vector3 [ ] foodPositions;

    /// <summary>
    /// Number of chew cycles in EatAnimalAnim; each cycle waits eatFrameRate twice, e.g. 3 cycles
    /// at 0.1 s last 0.6 s.
    /// </summary>
    public float maxEatIterations;
    public float eatFrameRate;

    /// <summary>
    /// Animals fed in the current level; Check compares it with animals.Length.
    /// </summary>
    private int count;

    /** INICIALIZAR NA TELA. **/
    [ReadOnly]
    public int completedRounds;
    /// <summary>
    /// Check ends the game with die(1) once completedRounds reaches this; the tutorial level counts
    /// as a round.
    /// </summary>
    public int maxRounds;
    /// <summary>
    /// Food slot holding the tutorial animal's food, pulsed by StartShowCorrectFoodAnim.
    /// </summary>
    private int currentFoodIndex;

    private SoundManager sManager;
    private SoundClip GoodFXClip;
    private SoundClip BadFXClip;
    private SoundClip ClickFXClip;
    private SoundClip [ ] VoicesFXClips;

    void Start( )
    {
        // Registers every clip with a reset SoundManager; VoicesFXClips keeps the order of
        // VoicesFX, so a food type indexes its voice.
        SoundManager.reset( );
        sManager = SoundManager.getInstance( );
        GoodFXClip = sManager.addSound( GoodFX, "SFX" );
        BadFXClip = sManager.addSound( BadFX, "SFX" );
        ClickFXClip = sManager.addSound( ClickFX, "SFX" );
        VoicesFXClips = new SoundClip [ this.VoicesFX.Length ];
        for ( int i = 0 ; i < this.VoicesFX.Length ; i++ )
        {
            VoicesFXClips [ i ] = sManager.addSound( VoicesFX [ i ], "SFX" );
        }
        animalRandom = new Randomizer( animals [ 0 ].children, true );

        // Food slots fly to the animal while it eats, so their scene positions are saved here and
        // restored by generateLevel.
        foodPositions = new Vector3 [ allFood.Length ];
        for ( int i = 0 ; i < allFood.Length ; i++ )
        {
            foodPositions [ i ] = allFood [ i ].transform.position;
        }
        // The black overlay starts visible and generateLevel fades it out.
        blackImage.gameObject.SetActive( true );
        soundButton.AddComponent<MouseEventSystem>( ).MouseEvent += makeSound;
        generateLevel( );

        foreach ( var item in animals )
        {
            // Animal clicks are subscribed once here; food handlers are rebound in generateLevel
            // because each slot's current child can change per level.
            item.gameObject.AddComponent<SequenceMouseEvent>( ).MouseEvent += AnimalDinerGame_MouseEvent;
        }
    }

    /// <summary>
    /// Replays the selected animal's voice when the sound button is pressed, skipping it while that
    /// clip is already playing so presses do not stack.
    /// </summary>
    private void makeSound( GameObject target, MouseEventType type )
    {
        if ( type == MouseEventType.MouseDown )
        {
            if ( canClick )
            {
                if ( selectedAnimal != null )
                {
                    if ( !sManager.IsPlaying( VoicesFXClips [ correctFoods [ selectedAnimal ] ] ) )
                    {
                        sManager.Play( VoicesFXClips [ correctFoods [ selectedAnimal ] ] );
                    }
                }
            }
        }
    }

    /// <summary>
    /// Example with 3 animal slots and 8 food slots: three required foods go into numbers, five
    /// decoys come from randomly chosen animals' pools, the eight are shuffled, and each food slot
    /// shows the type at its index.
    /// </summary>
    private void generateLevel( )
    {
        correctFoods = new Dictionary<ObjectSequence, int>( );

        carnivorFoodRandom = new Randomizer( 0, 4, false );
        herbivorFoodRandom = new Randomizer( 5, 10, false );
        sweetsFoodRandom = new Randomizer( 11, 13, false );
        count = 0;
        List<int> numbers = new List<int>( );
        UsedAnimals.Clear( );
        for ( int i = 0 ; i < animals.Length ; i++ )
        {
            // setup animals
            animals [ i ].gameObject.SetActive( true );
            // Outside the tutorial, undo the dimming DoTutorialStage applied to animal heads.
            if (!IsTutorial )
            {
                animals [ i ].CurrentChild.GetComponent<ObjectSequence>( ).CurrentChild.GetComponent<SpriteRenderer>( ).color = Color.white;
            }
             // EatAnimalAnim slides fed animals down to y -2, so each level puts them back at
             // their start height.
             animals [ i ].transform.position = new Vector3( animals [ i ].transform.position.x, 2.38f, 0 );
                // Redraw until the randomizer yields an animal not yet placed this level; this
                // requires at least as many distinct animals as slots.
                do
                {
                    animals [ i ].setCurrentChildIndex( animalRandom.getRandom( ) );
                } while ( UsedAnimals.Contains(animalRandom.randomRule.getLastBlock( )) );
                UsedAnimals.Add(animalRandom.randomRule.getLastBlock( ));

            // defin animal type and correspondent food
            numbers.Add( getRandomizer( animals [ i ].CurrentChildIndex ).getRandom( ) );
            correctFoods [ animals [ i ] ] = numbers [ numbers.Count - 1 ];
        }
        // Fill the remaining food slots with types from randomly picked animals' pools, so decoys
        // follow the same carnivore, herbivore and sweets mix.
        while ( numbers.Count < allFood.Length )
        {
            numbers.Add( getRandomizer( animalRandom.getRandom( true ) ).getRandom( ) );
        }
        // Shuffle so the required foods do not sit in the first slots.
        ArrayUtils.randomizeList(ref numbers );
        for ( int i = 0 ; i < allFood.Length ; i++ )
        {
            allFood [ i ].gameObject.SetActive( true );
            // Re-enable colliders the tutorial switched off; the color reset below undoes its
            // fading.
            allFood[i].CurrentChild.GetComponent<PolygonCollider2D>().enabled = true;
            // set food
            allFood [ i ].transform.position = foodPositions [ i ];
            allFood [ i ].setCurrentChildIndex( numbers [ i ] );

            allFood [ i ].CurrentChild.GetComponent<SpriteRenderer>( ).color = Color.white;
            // set onclick events
            allFood [ i ].CurrentChild.gameObject.GetOrAddComponent<MouseEventSystem>( ).MouseEvent -= FoodDinerGame_MouseEvent;
            allFood [ i ].CurrentChild.gameObject.GetOrAddComponent<MouseEventSystem>( ).MouseEvent += FoodDinerGame_MouseEvent;
        }   
        blackImage.DOFade( 0.0f, 0.3f );
        if ( IsTutorial )
        {
            DoTutorialStage( );
        }
    }

    /// <summary>
    /// Selects slot currentAnimal, sets its head to child 2 and plays its voice, then dims every
    /// other animal to alpha 0.6. Foods not of the required type are dimmed and have their
    /// colliders disabled. The slot holding the required type (the last one if several match) is
    /// then pulsed.
    /// </summary>
    void DoTutorialStage( )
    {

        currentAnimal++;
        selectedAnimal = animals [ currentAnimal ];
        selectedAnimal.CurrentChild.GetComponent<ObjectSequence>( ).setCurrentChildIndex( 2 );
        if ( !sManager.IsPlaying( VoicesFXClips [ correctFoods [ selectedAnimal ] ] ) )
        {
            PlaySound( );
        }
        for ( int i = 0 ; i < animals.Length ; i++ )
        {
            animals [ i ].CurrentChild.GetComponent<ObjectSequence>( ).CurrentChild.GetComponent<SpriteRenderer>( ).color = Color.white;

            if ( i != currentAnimal )
            {
                animals [ i ].CurrentChild.GetComponent<ObjectSequence>( ).CurrentChild.GetComponent<SpriteRenderer>( ).DOFade( 0.6f, 0.2f );
            }
        }
        for ( int i = 0 ; i < allFood.Length ; i++ )
        {
            allFood [ i ].CurrentChild.GetComponent<PolygonCollider2D>( ).enabled = true;
            if ( allFood [ i ].CurrentChildIndex == correctFoods [ selectedAnimal ] )
            {
                currentFoodIndex = i;
            }
            else
            {
                allFood [ i ].CurrentChild.GetComponent<SpriteRenderer>( ).DOFade( 0.6f, 0.2f );
                allFood [ i ].CurrentChild.GetComponent<PolygonCollider2D>( ).enabled = false;
            }
        }
        StartCoroutine( StartShowCorrectFoodAnim( ) );
    }

    /// <summary>
    /// Loops until stopped; the correct-food click stops it with StopAllCoroutines. Each cycle
    /// fades to 0.6 and back over 0.6 s.
    /// </summary>
    IEnumerator StartShowCorrectFoodAnim( )
    {
        while ( true )
        {
            allFood [ currentFoodIndex ].CurrentChild.GetComponent<SpriteRenderer>( ).DOFade( 0.6f, 0.2f );
            yield return new WaitForSeconds( 0.3f );
            allFood [ currentFoodIndex ].CurrentChild.GetComponent<SpriteRenderer>( ).DOFade( 1f, 0.2f );
            yield return new WaitForSeconds( 0.3f );
        }
    }

    private void FoodDinerGame_MouseEvent( GameObject target, MouseEventType type )
    {
        if ( type == MouseEventType.MouseDown )
        {
            if ( canClick )
            {
                sManager.Play( ClickFXClip );
                // The clicked collider sits on a food child, so the ObjectSequence is read from
                // its parent.
                ObjectSequence foodItem = target.transform.parent.GetComponent<ObjectSequence>( );
                if ( !BadClick.Contains( foodItem ) )
                {
                    if ( foodItem != null && selectedAnimal != null )
                    {
                        // Clicks stay off until ResetHead or EatAnimalAnim turns them back on.
                        canClick = false;
                        if (foodItem.CurrentChildIndex == correctFoods [ selectedAnimal ])
                        {
                            Debug.Log("Good!");
                            if ( IsTutorial )
                            {
                                // Undo the tutorial dimming on this head sprite and stop the pulse
                                // coroutine.
                                animals [ currentAnimal ].CurrentChild.transform.GetChild( 0 ).GetComponent<SpriteRenderer>( ).color = Color.white;
                                StopAllCoroutines( );
                            }
                            sManager.StopAll( );
                            BadClick.Clear( );
                            // count is raised before the animation; Check reads it once the animal
                            // has left.
                            count++;
                            StartCoroutine( EatAnimalAnim( foodItem ) );
                        }
                        else
                        {
                            // Bad Click
                            if ( lifeHud.decreaseLifes( ) <= 0 )
                            {
                                // Reaching zero lives ends the game here, before any head change.
                                Debug.Log( "END GAME BAD!" );
                                die( 0 );
                                return;
                            }
                            sManager.Play( BadFXClip );

                            // Child 3 is shown for 1 s, then ResetHead restores child 2 and
                            // re-enables clicks.
                            selectedAnimal.CurrentChild.GetComponent<ObjectSequence>( ).setCurrentChildIndex( 3 );
                            StartCoroutine( ResetHead( ) );
                            BadClick.Add( foodItem );
                            Debug.Log("Bad!");
                        }
                    }
                }
            }
        }
    }

    IEnumerator ResetHead( )
    {
        yield return new WaitForSeconds( 1.0f );
        canClick = true;
        selectedAnimal.CurrentChild.GetComponent<ObjectSequence>( ).setCurrentChildIndex( 2 );
    }

    IEnumerator EatAnimalAnim( ObjectSequence target )
    {
        // Raises the food's sorting order by one during the flight so it draws over the animal,
        // shrinks it to 0.6 and flies it to the animal in 0.5 s, then restores order and scale
        // before hiding it.
        target.CurrentChild.GetComponent<SpriteRenderer>( ).sortingOrder = target.CurrentChild.GetComponent<SpriteRenderer>( ).sortingOrder + 1;
        target.transform.DOScale( 0.6f, 0.3f );
        target.transform.DOMove( selectedAnimal.transform.position, 0.5f );
        yield return new WaitForSeconds( 0.5f );
        target.CurrentChild.GetComponent<SpriteRenderer>( ).sortingOrder = target.CurrentChild.GetComponent<SpriteRenderer>( ).sortingOrder - 1;
        target.transform.DOScale( 1f, 0 );
        Instantiate<ParticleSystemCleaner>( StarsFX, target.transform.position, Quaternion.identity );
        sManager.Play( GoodFXClip );
        target.gameObject.SetActive( false );
        // Chew loop alternating the head between children 0 and 1.
        for ( int i = 0 ; i < maxEatIterations ; i++ )
        {
            yield return new WaitForSeconds( eatFrameRate );
            selectedAnimal.CurrentChild.GetComponent<ObjectSequence>( ).setCurrentChildIndex( 0 );
            yield return new WaitForSeconds( eatFrameRate );
            selectedAnimal.CurrentChild.GetComponent<ObjectSequence>( ).setCurrentChildIndex( 1 );
        }
        yield return new WaitForSeconds( 0.3f );
        // Slide the animal down, wait slightly longer than the tween, then hide it and clear the
        // selection before Check so the next stage starts clean.
        selectedAnimal.transform.DOMoveY( -2, 0.5f );
        yield return new WaitForSeconds( 0.65f );

        selectedAnimal.gameObject.SetActive( false );
        selectedAnimal = null;
        canClick = true;
        Check( );
    }

    /// <summary>
    /// Example with 3 animals and maxRounds 2: the third feeding ends the tutorial level,
    /// completedRounds becomes 1 and the next level is built after 1 s; three more feedings make it
    /// 2 and die(1) is called.
    /// </summary>
    private void Check( )
    {
        if ( count >= animals.Length )
        {
            IsTutorial = false;
            count = 0;
            completedRounds++;
            if ( completedRounds >= maxRounds )
            {
                this.canClick = false;
                Debug.Log( "END GAME GOOD!" );
                die( 1 );
                return;

            }
            blackImage.DOFade( 1.0f, 0.3f );
            // Invoking by name after 1 s lets the 0.3 s fade to black finish before the rebuild.
            Invoke( "generateLevel", 1f );
        }
        // Still in the tutorial with animals left, guide the next one.
        if ( IsTutorial )
        {
            DoTutorialStage( );
        }
    }

    /// <summary>
    /// Animal child indices below 4 use carnivore foods and others herbivore foods; either way a
    /// roll under 0.4 picks sweets while that pool still has numbers, e.g. a roll of 0.25 for child
    /// 6 gives a sweet.
    /// </summary>
    Randomizer getRandomizer( int animalIndex )
    {
        if ( animalIndex < 4 )
        {
            if ( Random.Range( 0f, 1f ) < 0.4f && sweetsFoodRandom.randomRule.hasNumbersLeft() )
                return sweetsFoodRandom;
            else
                return carnivorFoodRandom;
        }
        else
        {
            if ( Random.Range( 0f, 1f ) < 0.4f && sweetsFoodRandom.randomRule.hasNumbersLeft() )
                return sweetsFoodRandom;
            else
                return herbivorFoodRandom;
        }
    }

    private void AnimalDinerGame_MouseEvent( ObjectSequence target, MouseEventType type )
    {
        if ( type == MouseEventType.MouseDown )
        {
            // Ignored during the tutorial, where DoTutorialStage makes the selection. Choosing a
            // different animal resets the old head to child 0, stops sounds and forgets its bad
            // clicks.
            if ( canClick && !IsTutorial )
            {
                if ( selectedAnimal != null && selectedAnimal != target )
                {
                    selectedAnimal.CurrentChild.GetComponent<ObjectSequence>( ).setCurrentChildIndex( 0 );
                    selectedAnimal = null;
                    sManager.StopAll( );
                    BadClick.Clear( );
                }
                selectedAnimal = target;
                selectedAnimal.CurrentChild.GetComponent<ObjectSequence>( ).setCurrentChildIndex( 2 );
                if ( !sManager.IsPlaying(VoicesFXClips [ correctFoods [ selectedAnimal ] ] ))
                {
                    PlaySound( );
                }
            }
        }
    }

    private void PlaySound( )
    {
        sManager.Play( VoicesFXClips [ correctFoods [ selectedAnimal ] ] );
    }
}
