/*
 * Holds the chapter page index for a content button object.
 */
using UnityEngine;

public class ContentButton : MonoBehaviour
{
    public int chapterPageIndex;
}
