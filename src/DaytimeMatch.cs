/*
 * Runs a matching game in which a spoken question names a time of day and a character, and the
 * player must select both the daytime object and the slot showing that character. The first four
 * rounds are guided (dummy): they walk through daytimes 0 to 3 in order, pulse the correct targets
 * and ignore other clicks. Later rounds are scored against lives. InitScene lays out a round, the
 * click handlers fill selectedDaytime and selectedCharacter, and CheckLevelOver judges the pair
 * once both are set. A correct match tweens the character into the daytime, and NewLevel follows.
 */
using System.Collections;
using System.Collections.Generic;
using EduUtils.GameUtil;
using RandomizerRules = EduUtils.GameUtil.RandomizerRules;
using EduUtils.Interface;
using EduUtils.Sound;
using EduUtils.Visual;
using UnityEngine;
using DG.Tweening;
using EduUtils.Events;

public class DaytimeMatch : MainGameScript
{
    public AudioClip goodFx;
    public AudioClip badFx;
    public AudioClip clickFx;
    public AudioClip[] daytimeVoicesFx;

    public AudioClip[] characterVoicesFx;

    /// <summary>
    /// Duration of both the move and the shrink tweens in CheckLevelOver; they share it, so they
    /// finish at nearly the same time.
    /// </summary>
    public float animationDuration = 1;
    /// <summary>
    /// Added to a selected daytime's x and y scale in DaytimeClicked and subtracted again by
    /// DoScaling. Each addition must meet exactly one DoScaling while that object is still
    /// selectedDaytime, or the daytime drifts in size.
    /// </summary>
    public float scaleSelection = 0.08f;
    /// <summary>
    /// Alpha used to dim characters that are not selected and, in guided rounds, the daytimes that
    /// are not the target.
    /// </summary>
    public float opacityChange = 0.7f;

    public int numberOfLevels = 8;
    public int currentLevel = 1;
    public LifeHUD lifeHud;

    public GameObject[] daytime;
    public ObjectSequence[] personaje;

    public GameObject buttonSound;
    public ParticleSystemCleaner star;

    public SpriteRenderer cover;

    // Generated at Runtime
    [ReadOnly]
    public int day;
    [ReadOnly]
    public int pos;

    private Randomizer daytimeRandomizer;
    private Randomizer characterRandomizer;
    private Randomizer dummyCharacterRandomizer;
    private Randomizer positionRandomizer;
    private Randomizer showCharacterRandomizer;

    private int character;
    private bool canClick = true;
    /// <summary>
    /// True during the guided rounds. NewLevel sets it false when the fourth guided round ends.
    /// </summary>
    private bool dummy = true;
    private ObjectSequence selectedCharacter;
    private GameObject selectedDaytime;
    /// <summary>
    /// The target character's transform before CheckLevelOver moves it into the daytime and shrinks
    /// it to zero. NewLevel writes these back.
    /// </summary>
    private Vector3 characterOldPosition;
    private Vector3 characterOldScale;

    /// <summary>
    /// Both flags are false while the correct-answer tweens run. GenerateScene waits until both are
    /// true.
    /// </summary>
    private bool moveFinished = true;
    private bool scaleFinished = true;

    SoundManager sManager;
    SoundClip goodFxClip;
    SoundClip badFxClip;
    SoundClip clickFxClip;

    SoundClip[] daytimeFxClips;
    SoundClip[] characterFxClips;


    /// <summary>
    /// Daytime index walked in order during guided rounds, from 0 up to 4, where guided mode ends.
    /// </summary>
    private int daytimeOrder = 0;

    void Start()
    {

        SoundManager.reset();
        sManager = SoundManager.getInstance();

        goodFxClip = sManager.addSound(goodFx, "SFX");
        badFxClip = sManager.addSound(badFx, "SFX");
        clickFxClip = sManager.addSound(clickFx, "SFX");

        daytimeFxClips = new SoundClip[daytimeVoicesFx.Length];

        for (int i = 0; i < daytimeVoicesFx.Length; i++)
        {
            daytimeFxClips[i] = sManager.addSound(daytimeVoicesFx[i], "SFX");
        }

        characterFxClips = new SoundClip[characterVoicesFx.Length];

        for (int i = 0; i < characterVoicesFx.Length; i++)
        {
            characterFxClips[i] = sManager.addSound(characterVoicesFx[i], "SFX");
        }

        daytimeRandomizer = Randomizer.CreateRandomizer<RandomizerRules.SemiRandom>(daytime, ignore: false);
        characterRandomizer = new Randomizer(personaje[0].children, ignore: false);
        // A separate instance over the same children, so guided rounds draw characters from their
        // own randomizer and not from the scored one.
        dummyCharacterRandomizer = new Randomizer(personaje[0].children, ignore: false);
        positionRandomizer  = Randomizer.CreateRandomizer<RandomizerRules.SemiRandom>(personaje, ignore:false);

        foreach (var day in daytime)
        {
            day.AddComponent<MouseEventSystem>().MouseEvent += DaytimeClicked;
        }

        foreach (var pers in personaje)
        {
            pers.gameObject.AddComponent<MouseEventSystem>().MouseEvent += CharacterClicked;
        }

        buttonSound.AddComponent<MouseEventSystem>().MouseEvent += MakeSound;

        InitScene();
    }

    private void InitScene()
    {
        selectedDaytime = null;
        selectedCharacter = null;

        // In guided mode the daytime follows daytimeOrder, so the guided rounds present daytimes
        // 0, 1, 2 and 3 in sequence.
        day = dummy? daytimeOrder : daytimeRandomizer.getRandom(ignore: false);
        character = dummy ? dummyCharacterRandomizer.getRandom(ignore:false) : characterRandomizer.getRandom(ignore:false);

        // Created anew each round, and the target character is passed to addBlock before the other
        // slots are filled from it.
        showCharacterRandomizer = new Randomizer(personaje[0].children, ignore: false);
        showCharacterRandomizer.randomRule.addBlock(character);


        // pos selects which personaje slot shows the target character. CheckLevelOver compares the
        // clicked slot against it.
        pos = positionRandomizer.getRandom(ignore: false);

        personaje[pos].setCurrentChildIndex(character);
        // Saved before any tween touches the character, so NewLevel can put it back.
        characterOldPosition = personaje[pos].CurrentChild.transform.position;
        characterOldScale = personaje[pos].CurrentChild.transform.localScale;
        
        for (int i = 0; i < personaje.Length; i++)
        {
            if (i != pos)
                personaje[i].setCurrentChildIndex(showCharacterRandomizer.getRandom(ignore: false));
        }

        // Must follow the assignment of pos, because InitDummyCharacters pulses personaje[pos].
        if (dummy)
        {
            InitDummyDaytime();
            InitDummyCharacters(false);
        }
        
        PlayQuestion();
    }

    private void GenerateScene()
    {
        // Both tween callbacks in CheckLevelOver call this, and only the later one finds both
        // flags true, so NewLevel starts once per correct match.
        if (moveFinished && scaleFinished)
            StartCoroutine(NewLevel());
    }

    public IEnumerator NewLevel()
    {
        if (dummy)
        {
            Debug.Log("End of " + daytimeOrder);
            daytimeOrder++;
            // When the fourth guided round ends, daytimeOrder becomes 4. The highlights are
            // cleared and dummy turns false, so the !dummy block below runs in this same call and
            // starts the first scored round.
            if(daytimeOrder == 4)
            {
                dummy = false;
                RestoreDummyDayTime();
                InitDummyCharacters(true);
                
                selectedDaytime = null;
                selectedCharacter = null;

                Debug.Log("end dummy game");
            }
            else
            {
                canClick = true;
                // Restores the finished character before InitScene picks a new pos. Otherwise that
                // child would stay shrunk at the daytime's position the next time its slot shows
                // it.
                personaje[pos].CurrentChild.transform.position = characterOldPosition;
                Debug.Log("Before: " + personaje[pos].CurrentChild.transform.localScale.ToString());
                personaje[pos].CurrentChild.transform.localScale = characterOldScale;
                Debug.Log("After: " + personaje[pos].CurrentChild.transform.localScale.ToString());
                // These act on the previous round's selections, which a correct match leaves set.
                // DoScaling removes the daytime's size bump and DoOpacity dims the character, and
                // then InitScene clears both.
                DoScaling();
                DoOpacity();
                InitScene();
            }
        }

        if (!dummy)
        {
            // Worked example with numberOfLevels 8 and enough children: scored rounds start at
            // currentLevel 1 through 7. Finishing the seventh finds currentLevel at 8 and calls
            // die(1).
            if (currentLevel < numberOfLevels && currentLevel < personaje[0].children.Length)
            {
                // The cover fades in, waits one second and starts fading out, and the new round is
                // laid out at the moment it begins to clear.
                cover.gameObject.SetActive(true);
                cover.DOColor(new Color(cover.color.r, cover.color.g, cover.color.b, 1), 0.5f);
                yield return new WaitForSeconds(1);
                cover.DOColor(new Color(cover.color.r, cover.color.g, cover.color.b, 0), 0.5f);

                canClick = true;
                personaje[pos].CurrentChild.transform.position = characterOldPosition;
                personaje[pos].CurrentChild.transform.localScale = characterOldScale;
                DoScaling();
                DoOpacity();
                InitScene();
                currentLevel++;
            }
            else
            {
                Debug.Log("end good game");
                canClick = false;
                die(1);
            }
        }
    }



    private void MakeSound(GameObject target, MouseEventType type)
    {
        if (type == MouseEventType.CLICK && canClick)
        {
            PlayQuestion();
        }
    }

    private void PlayQuestion()
    {
        Debug.Log(day.ToString() + "_" + character.ToString());
        // Plays the daytime clip and, on its SoundComplete, the character clip. Nothing happens
        // while the daytime clip is still playing, so repeated clicks don't overlap the question.
        if(!sManager.IsPlaying(daytimeFxClips[day]))
            sManager.Play(daytimeFxClips[day]).SoundComplete += MakeCharSound;
    }

    private void MakeCharSound(AudibleSound sound)
    {
        sManager.Play(characterFxClips[character]);
    }

    private void CharacterClicked(GameObject target, MouseEventType type)
    {
        if (type == MouseEventType.CLICK && canClick)
        {
            if (dummy)
            {
                // Guided rounds accept only the correct slot, and only once per round.
                if (target.GetComponent<ObjectSequence>() == personaje[pos] && selectedCharacter == null)
                {
                    sManager.Play(clickFxClip);
                    selectedCharacter = target.GetComponent<ObjectSequence>();
                    if (selectedDaytime != null)
                        CheckLevelOver();
                }
            }
            else
            {
                sManager.Play(clickFxClip);

                // Clicking the already selected character again dims it and deselects it.
                if (selectedCharacter != null && target == selectedCharacter.gameObject)
                {
                    DoOpacity(); 
                    selectedCharacter = null;
                    
                }
                else
                {
                    DoOpacity();
                    DoOpacity();
                    selectedCharacter = target.GetComponent<ObjectSequence>();

                    // The newly selected character is shown at full white after any previous
                    // selection has been dimmed.
                    foreach (var child in selectedCharacter.GetComponentsInChildren<SpriteRenderer>()) // opaque this character
                        child.color = Color.white;

                    if (selectedDaytime != null)
                        CheckLevelOver();
                }
            }
        }
    }

    private void DaytimeClicked(GameObject target, MouseEventType type)
    {
        if (type == MouseEventType.CLICK && canClick)
        {
            if (dummy)
            {
                
                // Guided rounds accept only the target daytime, and only once per round.
                if (target == daytime[day] && selectedDaytime == null)
                {
                    sManager.Play(clickFxClip);
                    selectedDaytime = target;
                    if (selectedCharacter != null)
                        CheckLevelOver();
                }
            }
            else
            {
                sManager.Play(clickFxClip);
                // Clicking the selected daytime again deselects it. Picking another first shrinks
                // the old one back through DoScaling, keeping each scaleSelection bump paired.
                if (selectedDaytime != null && selectedDaytime == target)
                {
                    DoScaling();
                    selectedDaytime = null;
                    
                }
                else
                {
                    DoScaling();
                    selectedDaytime = target;
                    selectedDaytime.transform.localScale += new Vector3(scaleSelection, scaleSelection, 0);
                }
                if (selectedCharacter != null)
                    CheckLevelOver();
            }
        }
    }




    private void CheckLevelOver()
    {
        // Input closes at once. It reopens below after a wrong match, or in NewLevel after a
        // correct one.
        canClick = false;
        if (selectedCharacter == personaje[pos] && selectedDaytime == daytime[day])
        {
            Debug.Log("Correct!");
            sManager.Play(goodFxClip);
            Instantiate(star, Vector3.zero, Quaternion.identity).gameObject.SetActive(true);
            moveFinished = false;
            scaleFinished = false;
            // Both tweens end in GenerateScene, which only proceeds once both flags are set again.
            personaje[pos].CurrentChild.transform.DOMove(daytime[day].gameObject.transform.position, animationDuration).OnComplete( ()=>{ moveFinished = true ; GenerateScene(); });
            personaje[pos].CurrentChild.transform.DOScale(Vector3.zero, animationDuration).OnComplete( ()=>{ scaleFinished = true ; GenerateScene(); });
        }
        else if(!dummy)
        {
            // The returned value is treated as the lives left. At zero or below the round ends
            // with die(0) before any highlight is undone.
            if (lifeHud.decreaseLifes() <= 0)
            {
                Debug.Log("end game bad");
                canClick = false;
                die(0);
                return;
            }
            Debug.Log("Bad match! Take life");
            sManager.Play(badFxClip);
            // Undoes the daytime size bump and dims the character while the selections are still
            // set; after the reset below, DoScaling and DoOpacity would find null and do nothing.
            DoScaling();
            DoOpacity();
        }
        else
        {
            selectedCharacter = null;
            selectedDaytime = null;
            canClick = true;
            return;
        }
        // Only a wrong scored match reaches this reset. A correct one keeps both selections for
        // NewLevel to undo.
        if (selectedCharacter != personaje[pos] || selectedDaytime != daytime[day])
        {
            selectedCharacter = null;
            selectedDaytime = null;
            canClick = true;
        }
    }




    private void DoScaling()
    {

        if (selectedDaytime != null)
        {
            selectedDaytime.transform.localScale -= new Vector3(scaleSelection, scaleSelection, 0);
        }
    }

    public void DoOpacity()
    {
        if (selectedCharacter != null)
        {
            foreach (var child in selectedCharacter.GetComponentsInChildren<SpriteRenderer>())
                child.color = new Color(1, 1, 1, opacityChange);
        }
    }

    public void InitDummyDaytime()
    {
        // Stops the pulsing on every daytime and dims all but the current guided one, which is
        // then set opaque and pulsed.
        foreach( var day in daytime)
        {
            day.GetComponent<ScalePulser>().endPulsating();
            if (day != daytime[daytimeOrder])
                day.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, opacityChange);
        }

        daytime[daytimeOrder].GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 1);
        daytime[daytimeOrder].GetComponent<ScalePulser>().startPulsating();

    }

    /// <summary>
    /// Stops pulsing and dims every character. With doRestore false, the target slot personaje[pos]
    /// is then made opaque and pulsed. With true, as at the end of guided mode, all stay dimmed
    /// until a click selects one.
    /// </summary>
    public void InitDummyCharacters(bool doRestore)
    {
        foreach(var charact in personaje)
        {
            charact.GetComponent<ScalePulser>().endPulsating();
            foreach (var child in charact.GetComponentsInChildren<SpriteRenderer>())
                child.color = new Color(1, 1, 1, opacityChange);
        }

        if (!doRestore)
        {
            personaje[pos].GetComponent<ScalePulser>().startPulsating();
            foreach (var child in personaje[pos].GetComponentsInChildren<SpriteRenderer>())
                child.color = new Color(1, 1, 1, 1);
        }
        
    }

    public void RestoreDummyDayTime()
    {
        foreach (var day in daytime)
        {
            day.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 1);
            day.GetComponent<ScalePulser>().endPulsating();
            // Sets an absolute scale of one, which also drops any scaleSelection bump left from
            // guided clicks.
            day.transform.localScale = Vector3.one;
        }
    }

}
