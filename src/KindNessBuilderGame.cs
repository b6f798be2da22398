/*
 * Runs a pairing game. Each question draws a target fruit and a target kindness item and plays the
 * voice clip for that pair, and the player must pick one of each. Once both are picked,
 * CheckAnswer compares them: a match plays the reward and sends Hand to carry the item away before
 * the next question, while a mismatch costs a life. The first ToAsk questions are a tutorial that
 * disables every wrong target and pulses the right ones. After it, the randomizers are reset, the
 * kindness items are restored, and ToAsk scored questions follow before die(1).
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
using System;
using EduUtils.Sound;

/// <summary>
/// Este é o script principal do jogo, ele deve estar presente em uma cena
/// </summary>
public class KindNessBuilderGame : MainGameScript
{
    public LifeHUD lifeHud;

    /** INICIALIZAR NA TELA. **/
    public AudioClip ClickFX;
    public AudioClip GoodFX, BadFX;
    public AudioClip[ ] VoicesFX;

    private SoundManager sManager;
    private SoundClip ClickFXClip;
    private SoundClip GoodFXClip, BadFXClip;
    private SoundClip[ ] VoicesFXClips;

    /// def randomizers
    public GameObject[ ] KindnessSequence;
    /// <summary>
    /// Clickable targets; a fruit's array index is compared with fruitGoodTargetIndex and a
    /// kindness item's index with kindnessGoodTargetIndex.
    /// </summary>
    public GameObject[ ] FruitSequence;

    public GameObject RelistenButton;
    /// <summary>
    /// Draw the target fruit and kindness item for each question; both are reset when the tutorial
    /// ends.
    /// </summary>
    private Randomizer FruitQRnd;
    private Randomizer KindnessRnd;

    public ParticleSystemCleaner StarsFX;

    private int fruitGoodTargetIndex, kindnessGoodTargetIndex;
    public bool canClick = true;
    /// <summary>
    /// Current picks; CheckAnswer acts only once both are set, and DoReset clears them.
    /// </summary>
    public GameObject clickedFruit, clickedKindness;
    /// <summary>
    /// fruitIndex and targetIndex are the array positions of the last picks; soundIndex is the
    /// current question's voice clip, reused by DoRelisten.
    /// </summary>
    private int fruitIndex, targetIndex, soundIndex;

    /** INICIALIZAR NA TELA. **/
    [ReadOnly]
    public int Asked;
    /// <summary>
    /// Sets both the number of tutorial questions and the number of scored questions.
    /// </summary>
    public int ToAsk;

    private bool IsTutorial = true;
    private int tutorialIndex;
    private string soundName;

    /// <summary>
    /// Base voice clip per kindness item, indexed by kindnessGoodTargetIndex, so one entry is
    /// needed per kindness item; DoSound adds the fruit offset.
    /// </summary>
    private int[ ] currentSound = new int[ ]
    { 0, 5, 10, 15 };

    private void Start( )
    {

        SoundManager.reset( );
        sManager = SoundManager.getInstance( );
        ClickFXClip = sManager.addSound( ClickFX, "SFX" );
        GoodFXClip = sManager.addSound( GoodFX, "SFX" );
        BadFXClip = sManager.addSound( BadFX, "SFX" );
        VoicesFXClips = new SoundClip [ this.VoicesFX.Length ];
        for ( int i = 0 ; i < this.VoicesFX.Length ; i++ )
        {
            VoicesFXClips [ i ] = sManager.addSound( VoicesFX [ i ], "SFX" );
        }
        foreach ( var item in FruitSequence )
        {
            item.GetOrAddComponent<MouseEventSystem>( ).MouseEvent += FruitEventClick;
        }
        FruitQRnd = new Randomizer( this.FruitSequence, false );
        KindnessRnd = new Randomizer( this.KindnessSequence, false );
        foreach ( var item in KindnessSequence )
        {
            item.gameObject.AddComponent<MouseEventSystem>( ).MouseEvent += KindnessEventClick;
        }

        RelistenButton.GetOrAddComponent<MouseEventSystem>( ).MouseEvent += DoRelisten;
        // Saved because Take reparents each taken item and carries it away; ResetAfterTutorial
        // restores these positions.
        KindnessInitPositions = new Vector3 [ KindnessSequence.Length ];
        for ( int i = 0 ; i < KindnessSequence.Length ; i++ )
        {
            KindnessInitPositions [ i ] = KindnessSequence [ i ].transform.position;
        }
        PutQ( );

    }
    private Vector3 [ ] KindnessInitPositions;

    /// <summary>
    /// Replays the current question's clip unless it is already playing.
    /// </summary>
    private void DoRelisten( GameObject target, MouseEventType type )
    {
        if ( type == MouseEventType.MouseDown )
        {
            if ( canClick )
            {
                if ( !sManager.IsPlaying( VoicesFXClips [ soundIndex ] ) )
                {
                    sManager.Play( VoicesFXClips [ soundIndex ] );
                }
            }
        }
    }

    /// <summary>
    /// Example with ToAsk 3: tutorialIndex becomes 1, 2 and 3 for three tutorial questions. The
    /// fourth call makes it 4 and switches to scored mode. Asked then counts 1 to 3, and the next
    /// call finds Asked equal to ToAsk and ends the game.
    /// </summary>
    private void PutQ( )
    {
        if ( Asked >= ToAsk )
        {
            this.canClick = false;
            Debug.Log( "END GAME GOOD!" );
            die( 1 );
            return;

        }
        if ( IsTutorial )
            tutorialIndex++;
        else
            Asked++;

        if ( tutorialIndex > ToAsk && IsTutorial )
        {
            // Reset so scored questions draw from a fresh state; ResetAfterTutorial then calls
            // PutQ, which now counts Asked.
            this.FruitQRnd.randomRule.Reset( );
            this.KindnessRnd.randomRule.Reset( );
            IsTutorial = false;
            ResetAfterTutorial( );
            return;
        }

        fruitGoodTargetIndex = FruitQRnd.getRandom( false );
        kindnessGoodTargetIndex = KindnessRnd.getRandom( false );
        DoSound( );
        // Re-enable picks and every collider, since the tutorial may have disabled them.
        canClick = true;
        for ( int i = 0 ; i < FruitSequence.Length ; i++ )
        {
            FruitSequence [ i ].GetComponent<PolygonCollider2D>( ).enabled = true;
        }
        for ( int i = 0 ; i < KindnessSequence.Length ; i++ )
        {
            KindnessSequence [ i ].GetComponent<BoxCollider2D>( ).enabled = true;
        }
        if ( IsTutorial )
        {
            DoTutorialStage( );
        }
    }

    /// <summary>
    /// Only the correct fruit and kindness item keep their colliders, so every tutorial pick is
    /// right.
    /// </summary>
    void DoTutorialStage( )
    {
        for ( int i = 0 ; i < FruitSequence.Length ; i++ )
        {
            if ( i != fruitGoodTargetIndex )
                FruitSequence [ i ].GetComponent<PolygonCollider2D>( ).enabled = false;
        }
        for ( int i = 0 ; i < KindnessSequence.Length ; i++ )
        {
            if ( i != kindnessGoodTargetIndex )
                KindnessSequence [ i ].GetComponent<BoxCollider2D>( ).enabled = false;
        }

        StartCoroutine( PulseCorrectTargets( ) );
    }

    /// <summary>
    /// Loops until CheckAnswer stops coroutines on a correct pair; scales both targets to 1.06 and
    /// back every 0.6 s.
    /// </summary>
    IEnumerator PulseCorrectTargets( )
    {
        while ( true )
        {
            FruitSequence [ fruitGoodTargetIndex ].transform.DOScale( 1.06f, 0.2f );
            KindnessSequence [ kindnessGoodTargetIndex ].transform.DOScale( 1.06f, 0.2f );
            yield return new WaitForSeconds( 0.3f );
            FruitSequence [ fruitGoodTargetIndex ].transform.DOScale( 1.0f, 0.2f );
            KindnessSequence [ kindnessGoodTargetIndex ].transform.DOScale( 1.0f, 0.2f );
            yield return new WaitForSeconds( 0.3f );
        }
    }

    /// <summary>
    /// Items taken during the tutorial are still parented to Hand and hidden; this reactivates and
    /// unparents them and restores child 0, rotation and saved position.
    /// </summary>
    private void ResetAfterTutorial( )
    {
        for ( int k = 0 ; k < KindnessSequence.Length ; k++ )
        {
            KindnessSequence [ k ].gameObject.SetActive( true );
            KindnessSequence [ k ].transform.parent = null;
            KindnessSequence [ k ].GetComponent<ObjectSequence>( ).setCurrentChildIndex( 0 );
            KindnessSequence [ k ].transform.rotation = Quaternion.identity;
            KindnessSequence [ k ].transform.position = KindnessInitPositions [ k ];
        }
        PutQ( );
    }

    /// <summary>
    /// Example: kindness target 2 gives base 10; if its child at index 3 has a name containing the
    /// target fruit's name, soundIndex becomes 10 + 2 = 12. With no matching child the base is
    /// used.
    /// </summary>
    private void DoSound( )
    {
        soundIndex = currentSound [ kindnessGoodTargetIndex ];
        for ( int i = 0 ; i < KindnessSequence [ kindnessGoodTargetIndex ].transform.childCount ; i++ )
        {
            if ( KindnessSequence [ kindnessGoodTargetIndex ].transform.GetChild( i ).name.Contains( FruitSequence [ fruitGoodTargetIndex ].name ) )
            {
                soundIndex += ( i - 1 );
            }
        }
        sManager.Play( VoicesFXClips [ soundIndex ] );
    }

    private void FruitEventClick( GameObject target, MouseEventType type )
    {

        if ( type == MouseEventType.MouseDown )
        {
            if ( canClick )
            {
                // Stored before toggling so CheckAnswer compares the last clicked fruit.
                fruitIndex = Array.IndexOf( FruitSequence, target );
                sManager.Play( ClickFXClip );
                if ( !IsTutorial )
                {
                    // Outside the tutorial, clicking the picked fruit again deselects it; any
                    // other fruit becomes the pick and is enlarged to 1.1.
                    if ( target == clickedFruit )
                    {
                        doToggle( null, FruitSequence );
                        clickedFruit = null;
                        return;

                    }
                    else
                    {
                        doToggle( target, FruitSequence );
                        clickedFruit = target;
                        CheckAnswer( );
                    }
                }
                else
                {
                    // In the tutorial only the correct fruit is clickable, so it is picked
                    // directly without the highlight.
                    clickedFruit = target;
                    CheckAnswer( );
                }
            }
        }
    }

    /// <summary>
    /// Same pick logic as FruitEventClick, applied to kindness items.
    /// </summary>
    private void KindnessEventClick( GameObject target, MouseEventType type )
    {
        if ( type == MouseEventType.MouseDown )
        {
            if ( canClick )
            {
                targetIndex = Array.IndexOf( KindnessSequence, target );
                sManager.Play( ClickFXClip );
                if ( !IsTutorial )
                {
                    if ( target == clickedKindness )
                    {
                        doToggle( null, KindnessSequence );
                        clickedKindness = null;
                        return;

                    }
                    else
                    {
                        doToggle( target, KindnessSequence );
                        clickedKindness = target;
                        CheckAnswer( );
                    }
                }
                else
                {
                    clickedKindness = target;
                    CheckAnswer( );
                }
            }
        }
    }

    /// <summary>
    /// Returns every item to scale 1 over 0.3 s, then enlarges target to 1.1; passing null just
    /// clears the highlight.
    /// </summary>
    private void doToggle( GameObject target, GameObject [ ] allItems )
    {
        foreach ( var item in allItems )
        {
            item.transform.DOScale( 1, 0.3f );
        }
        if ( target != null )
        {
            target.transform.DOScale( 1.1f, 0.3f );
        }
    }

    /// <summary>
    /// Kills every running tween, including the tutorial pulse and pick highlights, then snaps both
    /// picks to scale 1 and clears them; CheckAnswer calls it only when both are set.
    /// </summary>
    private void DoReset( )
    {
        DOTween.KillAll( );
        clickedFruit.transform.localScale = Vector3.one;
        clickedKindness.transform.localScale = Vector3.one;
        clickedFruit = null;
        clickedKindness = null;
    }

    private void CheckAnswer( )
    {
        if ( clickedFruit != null && clickedKindness != null )
        {
            // Picks are cleared whether right or wrong, so after a mismatch the player chooses a
            // new pair.
            DoReset( );
            if ( fruitIndex == fruitGoodTargetIndex && targetIndex == kindnessGoodTargetIndex )
            {
                Debug.Log( "Good!" );
                StopAllCoroutines( );
                FruitSequence [ fruitGoodTargetIndex ].transform.localScale = Vector3.one;
                KindnessSequence [ kindnessGoodTargetIndex ].transform.localScale = Vector3.one;
                sManager.StopAll( );
                sManager.Play( GoodFXClip );
                // The kindness item shows child fruitGoodTargetIndex + 1, so its children after
                // the first follow FruitSequence order.
                KindnessSequence [ targetIndex ].GetComponent<ObjectSequence>( ).setCurrentChildIndex( fruitGoodTargetIndex + 1 );
                Instantiate<ParticleSystemCleaner>( StarsFX, KindnessSequence [ targetIndex ].transform.position, Quaternion.identity );
                HandTakeKindness( );
            }
            else
            {
                // A mismatch ends the game with die(0) when no lives remain; otherwise clicks stay
                // enabled.
                if ( lifeHud.decreaseLifes( ) <= 0 )
                {
                    this.canClick = false;
                    Debug.Log( "END GAME BAD!" );
                    die( 0 );
                    return;

                }
                else
                {
                    sManager.Play( BadFXClip );
                }
                Debug.Log( "Bad!" );
            }
        }
    }

    public Transform Hand;
    private Vector3 handStartPosition = Vector3.zero;
    /// <summary>
    /// Clicks stay off until the next PutQ. Items named Cake or Ice_cream are reached from above at
    /// y 9; others from below with Hand turned 180 degrees.
    /// </summary>
    void HandTakeKindness( )
    {
        canClick = false;
        switch ( KindnessSequence [ targetIndex ].name )
        {
            case "Cake":
            case "Ice_cream":
                Hand.transform.rotation = Quaternion.identity;
                Hand.transform.position = new Vector3( KindnessSequence [ targetIndex ].transform.position.x, 9, 0 );
                break;
            default:
                Hand.transform.rotation = Quaternion.Euler( 0, 0, 180 );
                Hand.transform.position = new Vector3( KindnessSequence [ targetIndex ].transform.position.x, -9, 0 );
                break;
        }
        handStartPosition = Hand.transform.position;
        // After 0.8 s the hand travels to the item in 0.6 s, then Take runs.
        Hand.transform.DOMove( KindnessSequence [ targetIndex ].transform.position, 0.6f ).SetDelay( 0.8f ).OnComplete( Take );
    }
    /// <summary>
    /// Parenting the item to Hand makes it travel back with the hand; when the return finishes, the
    /// item is hidden and the next question starts.
    /// </summary>
    void Take( )
    {
        KindnessSequence [ targetIndex ].transform.parent = Hand.transform;
        Hand.transform.DOMove( handStartPosition, 0.5f ).OnComplete( ( ) =>
        {
            KindnessSequence [ targetIndex ].gameObject.SetActive( false );
            PutQ( );
        } );
    }

}
