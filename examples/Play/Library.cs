using EduUtils.Interface.VirtualRevista.Areas.Internal;
using UnityEngine;
using static Play.Kit;

namespace Play
{
    public static partial class Scenes
    {
        /// <summary>
        /// Does the book's part for one spread (left page 4): names its drawn areas with
        /// VirtualBookMetadataGenerator and makes a ClickablePageArea for each. The last one has
        /// CaptureEvents off.
        /// </summary>
        static void Book()
        {
            var generator = ScriptableObject.CreateInstance<VirtualBookMetadataGenerator>();
            var drawn = new[] { (Side.Left, new Rect(-7, -1, 2, 2)), (Side.Left, new Rect(-4, -1, 2, 2)), (Side.Right, new Rect(2, -1, 2, 2)), (Side.Right, new Rect(5, -1, 2, 2)) };
            int left = 0, right = 0;
            ClickablePageArea area = null;
            foreach (var (side, rect) in drawn)
            {
                string name = generator.Generate(new DrawnArea { Side = side }, 4, side == Side.Left ? left++ : right++);
                area = Obj(name, sprite: false).AddComponent<ClickablePageArea>();
                area.InitArea(rect, name);
                area.OnAreaClick += metadata => Debug.Log("click " + metadata);
                area.OnAreaOver += metadata => Debug.Log("over " + metadata);
                area.OnAreaExit += () => Debug.Log("exit");
            }
            area.CaptureEvents = false;
        }

        /// <summary>UGSInit with one listener that logs what it is told.</summary>
        static void UGSInit()
        {
            Obj("UGSInit", sprite: false).AddComponent<global::UGSInit>().UGSInitComplete += ok => Debug.Log("UGSInitComplete " + ok);
        }
    }
}
