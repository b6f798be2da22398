/*
 * Runs a listen, pick and rebuild puzzle. DisplayImages fills each slot with a random picture,
 * chooses one slot as the answer and plays its voice. Picking that slot keeps it and one random
 * neighbor, moves both to the center and, after an explosion effect, DoExplode clones the pieces
 * of both pictures into Pieces around the center. The player pairs a clone with a piece of the
 * answer picture; each selection calls CheckAnswer, which judges once both are set. When half the
 * pooled pieces are matched, ResetGame counts the set and either ends with die(1) or starts
 * another. Wrong picks cost lives, and die(0) ends at zero.
 */
using System.Collections.Generic;
using UnityEngine;
using EduUtils.Sound;
using DG.Tweening;
using EduUtils.Events;
using EduUtils.GameUtil;
using EduUtils.Interface;
using EduUtils.Visual;
using TMPro;
using UnityEngine.UI;

/// <summary>
/// For this game you need to guess images in order to solve a puzzle ;)
/// </summary>

public class PuzzleMatch : MainGameScript
{
    // Elements of the game
    public bool canClick = true;
    /// <summary>
    /// decreaseLifes is called on wrong image picks and wrong piece pairs; a return of zero or less
    /// ends the game.
    /// </summary>
    public LifeHUD lifeHud;

    public AudioClip GoodFX, BadFX, ClickFX;
    public AudioClip[] VoicesFX;
    public ObjectSequence[] Images;
    public GameObject soundButton;

    /// <summary>
    /// Parent of the clones; DoExplode finds clone i as child i, so it must be empty when a set
    /// starts, which ResetGame ensures.
    /// </summary>
    public GameObject Pieces;
    /// <summary>
    /// Pieces of both the answer and the neighbor picture, so clones include decoys that match no
    /// answer piece.
    /// </summary>
    List<Transform> AllPiece = new List<Transform>();
    public ParticleSystemCleaner ExplodeFX;

    //to be used on the Position generator method
    public float radius;  // Radius of the circle
    public int selectedImageIndex;
    [ReadOnly]
    public int asked = 0;
    /// <summary>
    /// Number of completed sets that wins the game; Start accepts only 0 to 2.
    /// </summary>
    public int toAsk;

    [ReadOnly]
    public Transform clonePieceTarget = null;
    [ReadOnly]
    public Transform imagePieceTarget = null;

    // Randomizer objects
    Randomizer ImageRnd;
    Randomizer NeighborRnd;
    Randomizer goodImageRandom;

    // Necessary in order to find the images easily afterwards
    int neighborIndex, foundPiecesIndex = 0;
    /// <summary>
    /// Start positions, restored each set because SelectNeighbor moves two slots to the center.
    /// </summary>
    Vector3[] ImagesInitPositions;

    string requiredImageName;

    // Used to player sounds 
    SoundManager sManager;
    SoundClip GoodFXClip, BadFXClip, ClickFXClip;
    SoundClip[] VoicesFXClips;

    void Start()
    {
        // An out-of-range toAsk logs and returns before any audio or click setup, leaving the
        // scene inert.
        if (toAsk > 2 || toAsk < 0)
        {
            Debug.LogError("toAsk must be >= 0 && <= 2 !!!");
            return;
        }

        SoundManager.reset();

        // Inicialize Audio
        sManager = SoundManager.getInstance();
        VoicesFXClips = new SoundClip[VoicesFX.Length];
        for (int i = 0; i < VoicesFX.Length; i++)
        {
            VoicesFXClips[i] = sManager.addSound(VoicesFX[i]);
        }
        
        GoodFXClip = sManager.addSound(GoodFX);
        BadFXClip = sManager.addSound(BadFX);
        ClickFXClip = sManager.addSound(ClickFX);
        soundButton.AddComponent<MouseEventSystem>().MouseEvent += MakeSound;

        // Initiate the randomizer object
        ImageRnd = new Randomizer(Images[0].children, false);
        // Chooses the neighbor slot; SelectNeighbor blocks the answer slot first so the two
        // differ.
        NeighborRnd = new Randomizer(Images, false);

        ImagesInitPositions = new Vector3[Images.Length];

        for (int i = 0; i < Images.Length; i++)
        {
            ImagesInitPositions[i] = Images[i].transform.position;
            Images[i].gameObject.AddComponent<SequenceMouseEvent>().MouseEvent += DoSelect;
        }

        // Shuffle images, choose a random one and start game
        DisplayImages();
    }
    private void MakeSound(GameObject target, MouseEventType type)
    {
        // The voice to play is the answer slot's current child index, re-read on each press; it is
        // skipped while already playing.
        if (type == MouseEventType.Clicked && canClick && !sManager.IsPlaying(VoicesFXClips[Images[goodImageRandom.randomRule.getLastBlock()].CurrentChildIndex]))
        {
            sManager.Play(VoicesFXClips[Images[goodImageRandom.randomRule.getLastBlock()].CurrentChildIndex]);
        }
    }
    
    private void DisplayImages()
    {
        // Randomize and display the images with random elements
        for (int i = 0; i < Images.Length; i++)
        {
            // Undoes what the previous set did to the slots: hiding, disabled colliders and moves
            // to the center.
            Images[i].gameObject.SetActive(true);
            Images[i].GetComponent<BoxCollider2D>().enabled = true;
            Images[i].transform.position = ImagesInitPositions[i];
            Images[i].setCurrentChildIndex(ImageRnd.getRandom());
        }

        // Start with the good image color
        soundButton.SetActive(true);
        // A new randomizer each set; getLastBlock on it later returns this answer slot for
        // MakeSound and DisplayImages.
        goodImageRandom = new Randomizer(Images, false);
        // Picks are judged by child name, not by slot, so any slot showing a same-named child
        // counts as correct.
        requiredImageName = Images[goodImageRandom.getRandom()].CurrentChild.name;

        // Reproduce sound
        sManager.Play(VoicesFXClips[Images[goodImageRandom.randomRule.getLastBlock()].CurrentChildIndex]);

        canClick = true;
        Debug.Log("Asking for " + requiredImageName);
    }

    private void DoSelect(ObjectSequence target, MouseEventType type)
    {
        if (type == MouseEventType.Clicked && canClick)
        {
            selectedImageIndex = System.Array.IndexOf(Images, target);
            sManager.Play(ClickFXClip);

            if (Images[selectedImageIndex].CurrentChild.name == requiredImageName)
            {
                soundButton.SetActive(false);
                Debug.Log("Good!");
                canClick = false;
                SelectNeighbor();
            }
            else
            {
                Debug.Log("Bad!");
                if (lifeHud.decreaseLifes() <= 0)
                {
                    canClick = false;
                    Debug.Log("END GAME BAD!");
                    die(0);
                    return;
                }
                else
                {
                    sManager.Play(BadFXClip);
                }
            }

            // Every picked slot, right or wrong, loses its collider so it cannot be picked twice
            // in a set.
            target.GetComponent<BoxCollider2D>().enabled = false;
        }

    }

    private void SelectNeighbor()
    {
        NeighborRnd.randomRule.addBlock(selectedImageIndex);
        neighborIndex = NeighborRnd.getRandom();

        // Hide everything except correct answer and a random incorrect image (including selectedImg)
        for (int i = 0; i < Images.Length; i++)
        {
            if (i != neighborIndex && i != selectedImageIndex)
            {
                Images[i].gameObject.SetActive(false);
            }
            else
            {
                // Add current image and neighbor (pieces) to AllPiece array
                for (int j = 0; j < Images[i].CurrentChild.transform.childCount - 2; j++)
                {
                    AllPiece.Add(Images[i].CurrentChild.transform.GetChild(j));

                }

            }
        }


        SpriteRenderer[] selectedImageRenderers = Images[selectedImageIndex].CurrentChild.GetComponentsInChildren<SpriteRenderer>();

        // Get to top layer
        foreach (SpriteRenderer sr in selectedImageRenderers)
        {
            // Raises the answer picture one sorting order so it draws over the neighbor once both
            // sit at the center.
            sr.sortingOrder = sr.sortingOrder + 1;
        }

        // Move correct answer and neighbor to the center
        Images[selectedImageIndex].transform.DOMove(Vector3.zero, .3f).SetDelay(1);
        Images[neighborIndex].transform.DOMove(Vector3.zero, .3f).SetDelay(1)
                        .OnComplete(() =>
                        {
                            Images[neighborIndex].gameObject.SetActive(false);

                            // Dim the pieces before exploding
                            for (int k = 0; k < Images[selectedImageIndex].CurrentChild.transform.childCount - 2; k++)
                            {
                                Images[selectedImageIndex].CurrentChild.transform.GetChild(k).GetComponent<SpriteRenderer>().DOFade(.7f, .2f);
                                // Offer click event for pieces

                                Images[selectedImageIndex].CurrentChild.transform.GetChild(k).gameObject.AddComponent<MouseEventSystem>().MouseEvent += ImagePieceClickEvent;

                            }
                            sManager.Play(GoodFXClip);
                            // DoExplode runs when this effect reports completion.
                            Instantiate(ExplodeFX, Images[selectedImageIndex].transform.position, Quaternion.identity)
                                .ParticleSystemDone += DoExplode;
                        });

    }

    private void DoExplode(ParticleSystemEvent target)
    {

        for (int i = 0; i < AllPiece.Count; i++)
        {
            // Angle, in degrees, of this piece's radial position
            int angle = i * 80;
            // Instantiate names the copy with the original name plus "(Clone)", which CheckAnswer
            // strips to match pieces.
            Component clonePiece = Instantiate(AllPiece[i], AllPiece[i].transform.position, Quaternion.identity);

            // Clone piece
            clonePiece.transform.parent = Pieces.transform;
            clonePiece.transform.localScale = new Vector3(.7f, .7f, .7f);
            clonePiece.GetComponent<SpriteRenderer>().color = new Color(255, 255, 255, 255);


            // Generate different radial destinations for each piece and start animation
            Pieces.transform.GetChild(i).transform.DOMove(RandomPositionGenerator(new Vector3(0, 0, 0), radius, angle), .3f);

            clonePiece.gameObject.GetOrAddComponent<MouseEventSystem>().MouseEvent += ClonePieceClickEvent;
        }

        // Clicks return only after all clones exist, so no pair can be judged against a half-built
        // set.
        canClick = true;

    }

    // Returns a random position with set parameters
    private Vector3 RandomPositionGenerator(Vector3 center, float radius, int angle)
    {
        Vector3 pos;
        // The x distance gets a random extra 1.5 to 2.5 and the y distance is shortened by 0.5,
        // giving an ellipse; with radius 3 and angle 90 the clone lands at x 4.5 to 5.5, y 0.
        pos.x = center.x + (radius + Random.Range(1.5f, 2.5f)) * Mathf.Sin(angle * Mathf.Deg2Rad);
        pos.y = center.y + (radius - .5f) * Mathf.Cos(angle * Mathf.Deg2Rad);
        pos.z = center.z;

        return pos;
    }

    private void ImagePieceClickEvent(GameObject target, MouseEventType type)
    {
        if (type == MouseEventType.Clicked && canClick)
        {
            // Selecting another piece dims the previous one back to 0.7.
            if (imagePieceTarget != null && imagePieceTarget != target.transform)
            {
                imagePieceTarget.GetComponent<SpriteRenderer>().DOFade(.7f, .2f);
            }

            // Reset the animation if the same object is clicked again
            if (imagePieceTarget == target.transform)
            {
                imagePieceTarget.GetComponent<SpriteRenderer>().DOFade(.7f, .2f);
                imagePieceTarget = null;
                return;
            }

            imagePieceTarget = target.transform;
            // A zero-length fade runs CheckAnswer on completion, so a pair is judged when its
            // second half is chosen.
            imagePieceTarget.GetComponent<SpriteRenderer>().DOFade(1, 0).OnComplete(CheckAnswer);
        }

    }
    
    private void ClonePieceClickEvent(GameObject target, MouseEventType type)
    {
        if (type == MouseEventType.Clicked && canClick)
        {
            // Same toggle as for answer pieces, shown by scale: 1 selected, 0.7 not.
            if (clonePieceTarget != null && clonePieceTarget != target.transform)
            {
                clonePieceTarget.transform.DOScale(.7f, .2f);
            }

            if (clonePieceTarget == target.transform)
            {
                clonePieceTarget.transform.DOScale(.7f, .2f);
                clonePieceTarget = null;
                return;
            }

            clonePieceTarget = target.transform;
            clonePieceTarget.transform.DOScale(1, .2f).OnComplete(CheckAnswer);
        }
    }


    private void CheckAnswer()
    {
        // The click sound plays on every selection, paired or not.
        sManager.Play(ClickFXClip);

        // Checks if 2 pieces are selected and if the given answer is correct
        if (imagePieceTarget != null && clonePieceTarget != null)
        {
            canClick = false;
            // Splitting on "(" turns a clone name like "leaf(Clone)" back into "leaf" for
            // comparison with the answer piece's name.
            string[] splitName = clonePieceTarget.name.Split('(');
            // Dimmed at once in both outcomes; a match fades it back in after 0.5 s.
            imagePieceTarget.GetComponent<SpriteRenderer>().DOFade(.7f, 0);

            if (splitName[0] == imagePieceTarget.name)
            {
                Debug.Log("Good!");
                sManager.Play(GoodFXClip);
                foundPiecesIndex += 1;
                imagePieceTarget.GetComponent<SpriteRenderer>().DOFade(1, .3f).SetDelay(.5f);

                clonePieceTarget.transform.DOMove(imagePieceTarget.position, .5f).OnComplete(() =>
                {
                    // Call explosion animation + destroy unneeded pieces + clear gameobject array
                    Instantiate(ExplodeFX, clonePieceTarget.transform.position, Quaternion.identity);
                    // Removing the click component keeps a matched piece from being selected
                    // again.
                    Destroy(imagePieceTarget.GetComponent<MouseEventSystem>());
                    Destroy(clonePieceTarget.gameObject);

                    clonePieceTarget = null;
                    imagePieceTarget = null;

                    // Check if all pieces were found
                    if (foundPiecesIndex >= AllPiece.Count / 2)
                    {
                        Debug.Log("END SET!...load new puzzle...");
                        // Delayed by name so the last match's effect can show before the next set.
                        Invoke("ResetGame", 1);
                        return;
                    }

                    canClick = true;
                });

            }
            else
            {
                if (lifeHud.decreaseLifes() <= 0)
                {
                    canClick = false;
                    Debug.Log("END GAME BAD!");
                    die(0);
                }
                else
                {
                    sManager.Play(BadFXClip);

                    // A wrong pair restores both sides to their unselected look and clears the
                    // selection, keeping the pieces available.
                    clonePieceTarget.transform.localScale = new Vector3(.7f, .7f, .7f);
                    imagePieceTarget.GetComponent<SpriteRenderer>().DOFade(.7f, 0);
                    clonePieceTarget = null;
                    imagePieceTarget = null;
                    canClick = true;
                    Debug.Log("Bad!");

                } 
            }
        }
    }

    private void ResetGame()
    {

        asked += 1;
        // With toAsk 2 the second finished set wins; with toAsk 0 the first does.
        if (asked >= toAsk)
        {
            Debug.Log("END GAME GOOD!");
            die(1);
            return;
        }

        // Reset randomizers + images + pieces from last set
        NeighborRnd.randomRule.Reset();
        ImageRnd.randomRule.Reset();
        // Blocks the answer picture's child index, after the reset, so it is not drawn again in
        // the next set.
        ImageRnd.randomRule.addBlock(Images[selectedImageIndex].CurrentChildIndex);
        AllPiece.Clear();

        for (int i = 0; i < Pieces.transform.childCount; i++)
        {
            // Destroy takes effect at the end of the frame, so childCount stays fixed while this
            // loop runs.
            Destroy(Pieces.transform.GetChild(i).gameObject);
            
        }

        foundPiecesIndex = 0;
        DisplayImages();
    }
}
