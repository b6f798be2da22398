/*
 * Names a drawn area by its page and one-based position. A right-side area at index 0 with left
 * page 4 gives "5_1".
 */
using EduUtils.Interface.VirtualRevista.Areas.Internal;
using UnityEngine;

[CreateAssetMenu(fileName = "VirutalBookMetadadaGenerator", menuName = "ScriptableObjects/VirtualBookMetadataGenerator", order = 1)]
public class VirtualBookMetadataGenerator : AbstractMetadataGenerator
{
    public override string Generate(DrawnArea area, int leftPageNumber, int indexOnPage)
    {
        int pagenumber = area.Side == Side.Left ? leftPageNumber : leftPageNumber + 1;
        return string.Format("{0}_{1}", pagenumber, indexOnPage + 1);
    }
    /// <summary>
    /// No state is kept, so there is nothing to reset.
    /// </summary>
    public override void Reset()
    {

    }
}
