using System.Linq;
using UnityEngine;
using static Play.Kit;

namespace Play
{
    /// <summary>The games of finding the named one.</summary>
    public static partial class Scenes
    {
        static readonly string[] families = { "lion", "zebra", "bear" };
        static readonly string[] members = { "father", "mother", "son", "daughter" };

        /// <summary>
        /// Three families of four members, their heads, four tree places (each over the families,
        /// each family over its four heads) and two intruder places (over the families, each family
        /// over its members); every zebra father has a child renderer. Two families to find.
        /// </summary>
        static void PedigreeFamilyGame()
        {
            static void Stripes(GameObject member)
            {
                if (member.name == "zebra_father") Obj("zebra_father_stripes", member.transform.position.x, member.transform.position.y, member.transform);
            }
            var game = Obj("PedigreeFamilyGame", sprite: false).AddComponent<global::PedigreeFamilyGame>();
            game.FamiliesSequence = Seq("families", 0, -3, null, false, families, family =>
            {
                for (int m = 0; m < 4; m++)
                {
                    Stripes(Obj(family.name + "_" + members[m], -4 + 2 * m, -3, family.transform, collider: true));
                }
            });
            game.HeadsSequence = Seq("heads", 0, 4.2f, null, false, families.Select(f => f + "_heads").ToArray());
            game.TreeHeadSequence = Enumerable.Range(0, 4).Select(i => Seq("tree_" + i, -4.5f + 3 * i, 2, null, false, families.Select(f => f + "_tree_" + i).ToArray(),
                family => Frames(family, members.Select(m => family.name.Split('_')[0] + "_" + m + "_head").ToArray()))).ToArray();
            game.IntrusSequence = Enumerable.Range(0, 2).Select(i => Seq("intruder_" + i, 5.5f + 2 * i, -3, null, false, families.Select(f => f + "_intruders_" + i).ToArray(),
                family => Frames(family, members.Select(m => family.name.Split('_')[0] + "_" + m).ToArray(), member => { member.AddComponent<BoxCollider2D>(); Stripes(member); }))).ToArray();
            game.VoicesFX = Clips(members.Select(m => "voice_" + m).ToArray());
            game.GoodFX = Clip("good");
            game.BadFX = Clip("bad");
            game.RelistenBtn = Obj("RelistenBtn", 7.5f, 4, collider: true);
            game.ToonPoofFX = Effect("ToonPoofFX");
            game.maxSteps = 2;
            game.lifeHud = Lives(3);
        }

        static readonly string[] pictures = { "cat", "dog", "house", "car" };

        /// <summary>
        /// Three image places over four pictures; each picture has four pieces (PICTURE_piece_N)
        /// and then a frame and a shadow that are not pieces. Two sets to solve.
        /// </summary>
        static void PuzzleMatch()
        {
            var game = Obj("PuzzleMatch", sprite: false).AddComponent<global::PuzzleMatch>();
            game.Images = Enumerable.Range(0, 3).Select(i =>
            {
                var place = Seq("image_" + i, -5 + 5 * i, 0, null, true, pictures, picture =>
                {
                    var at = picture.transform.position;
                    for (int p = 0; p < 4; p++)
                    {
                        var piece = Obj(picture.name + "_piece_" + (p + 1), at.x - 0.5f + p % 2, at.y + 0.5f - p / 2, picture.transform, collider: true);
                        piece.GetComponent<BoxCollider2D>().size = new Vector2(0.9f, 0.9f);
                    }
                    Obj(picture.name + "_frame", at.x, at.y, picture.transform);
                    Obj(picture.name + "_shadow", at.x, at.y, picture.transform);
                });
                place.GetComponent<BoxCollider2D>().size = new Vector2(2, 2);
                return place;
            }).ToArray();
            game.VoicesFX = Clips(pictures.Select(p => "voice_" + p).ToArray());
            game.GoodFX = Clip("good");
            game.BadFX = Clip("bad");
            game.ClickFX = Clip("click");
            game.soundButton = Obj("soundButton", 7.5f, 4, collider: true);
            game.Pieces = Obj("Pieces", sprite: false);
            game.ExplodeFX = Effect("ExplodeFX");
            game.radius = 3;
            game.toAsk = 2;
            game.lifeHud = Lives(3);
        }

        static readonly string[] schoolThings = { "book", "pencil", "ruler", "bag", "globe", "clock" };

        /// <summary>Two inactive levels, each with six hidden things (sequence i shows thing i), and the magnifier.</summary>
        static void HidingSchool()
        {
            var game = Obj("HidingSchool", sprite: false).AddComponent<global::HidingSchool>();
            game.levels = Enumerable.Range(1, 2).Select(level =>
            {
                var holder = Obj("school_" + level, sprite: false);
                for (int i = 0; i < 6; i++)
                    Seq("hiding_place_" + i, -7.5f + 3 * i, level == 1 ? -2 : 2, holder.transform, false, schoolThings, thing => thing.AddComponent<BoxCollider2D>(), i);
                holder.SetActive(false);
                return holder;
            }).ToArray();
            game.schoolVoicesFx = Clips(schoolThings.Select(t => "voice_" + t).ToArray());
            game.lupa = Obj("lupa", 0, 0);
        }
    }
}
