/*
 * Runs a find-the-hidden-objects round. Start resets the sound manager, registers one clip per
 * voice, activates one randomly chosen level and hooks a click handler onto the current child of
 * each ObjectSequence in it. A click plays the clip indexed by that object's CurrentChildIndex,
 * then fades and shrinks the object; when the shrink finishes the found counter rises, and the
 * game ends with die(1) once it equals nrObjects. canClick stays false from a click until that
 * shrink ends, so objects are handled one at a time, while Update keeps lupa under the mouse.
 */
using EduUtils.Events;
using EduUtils.GameUtil;
using EduUtils.Interface;
using EduUtils.Sound;
using EduUtils.Visual;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// For this game you need to find objects (children) that are in the school and validate them with a sound 
/// </summary>
public class HidingSchool : MainGameScript
{
    // Elements of the game

    [ReadOnly]
    public int nrObjects = 6;
    [ReadOnly]
    public int objectFound = 0;

    public AudioClip[] schoolVoicesFx;
    public GameObject lupa;

    public GameObject[] levels;
    [ReadOnly]
    public int nrLevel = 0;

    //auxiliary variables
    bool canClick = true;
    //audio related
    SoundManager sManager;
    /// <summary>
    /// Indexed by the clicked object's CurrentChildIndex, so it needs an entry for every child
    /// index a level's sequences can show.
    /// </summary>
    SoundClip[] schoolFxClips;

    /// <summary>
    /// Carries the clicked renderer from ObjectClicked to the sound-complete callback; canClick
    /// keeps it from being overwritten in between.
    /// </summary>
    SpriteRenderer clickedSchool;

    void Start()
    {
        //inicialize Audio
        SoundManager.reset();
        sManager = SoundManager.getInstance();
        
        schoolFxClips = new SoundClip[schoolVoicesFx.Length];
        for (int i = 0; i < schoolVoicesFx.Length; i++)
        {
            schoolFxClips[i] = sManager.addSound(schoolVoicesFx[i]);
        }


        Randomizer levelRandomize = new Randomizer(levels, false);
        nrLevel = levelRandomize.getRandom();
        levels[nrLevel].SetActive(true);
      

        // Only sequences inside the chosen level get handlers, and only on the child current at
        // Start.
        ObjectSequence[] images = levels[nrLevel].GetComponentsInChildren<ObjectSequence>();
        
        
        //click events for each object
        for (int i=0; i < images.Length;i++)
        {
            images[i].CurrentChild.AddComponent<SpriteMouseEvent>().MouseEvent += ObjectClicked;
            
        }

       
    }

    
    private void ObjectClicked(SpriteRenderer target, MouseEventType type)
    { 
        
        if (type == MouseEventType.Clicked && canClick == true)
        {
            canClick = false;
            // Moves the clicked sprite to the named sorting layer for the length of its fade.
            target.sortingLayerName = "foreground5";
            Debug.Log("Make sound");
            clickedSchool = target;
             sManager.Play(schoolFxClips[target.GetComponentInParent<ObjectSequence>().CurrentChildIndex])
                .SoundComplete += DisappearSchoolEquipment;
           
        }
    }

    private void DisappearSchoolEquipment(AudibleSound sound)
    {
        clickedSchool.DOFade(0, 1.5f);
        // Both tweens run 1.5 seconds, and the scale tween's completion is what counts the object
        // and unlocks clicking.
        clickedSchool.gameObject.transform.DOScale(0, 1.5f).OnComplete(AfterDisappearSchool);
        
    }
    void AfterDisappearSchool()
    {
        canClick = true;

        objectFound++;
        if (objectFound == nrObjects)
        {
            Debug.Log("end good game");
            die(1);
        }     
        
    }
   
       private  void Update()
    {
        Vector3 mousePos =  Camera.main.ScreenToWorldPoint(Input.mousePosition);
        // Fixed world-space bounds; outside them lupa stays where it last was.
        if(mousePos.x > -9.1 && mousePos.x < 28.3 && mousePos.y > -4.9 && mousePos.y < 4.9)
        {
            // Resets the depth that ScreenToWorldPoint takes from the camera, so lupa sits on the
            // sprites' plane.
            mousePos.z = 0;
            lupa.transform.position = mousePos;
        }


    }
}
