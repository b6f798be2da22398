using System.Linq;
using UnityEngine;
using static Play.Kit;

namespace Play
{
    /// <summary>The games that ask by voice and take a click on the answer.</summary>
    public static partial class Scenes
    {
        static readonly string[] actions = { "up_bondarel", "turn_around_bondarel", "fall_down_bondarel", "up_mititica", "turn_around_mititica", "fall_down_mititica" };

        /// <summary>A button per action, named as the action; the voice asks for one.</summary>
        static void ArrowDetectGame()
        {
            var game = Obj("ArrowDetectGame", sprite: false).AddComponent<global::ArrowDetectGame>();
            game.Buttons = actions.Select((a, i) => Obj(a, -7.5f + 3 * i, -3.5f, collider: true)).ToArray();
            game.VoicesFX = Clips(actions.Select(a => "voice_" + a).ToArray());
            game.GoodFX = Clip("good");
            game.BadFX = Clip("bad");
            game.Bondarel = Obj("Bondarel", -4, 1);
            game.Bondarel.AddComponent<Animator>();
            game.Mititca = Obj("Mititica", 4, 1);
            game.Mititca.AddComponent<Animator>();
            game.RelistenButton = Obj("RelistenButton", 7.5f, 4, collider: true);
            game.StarsFX = Effect("StarsFX");
            game.needToAsk = 4;
            game.lifeHud = Lives(3);
        }

        static readonly string[] animals = { "dog", "cat", "goat", "llama", "cow" };

        /// <summary>
        /// Five places, each a sequence over the five animals (frame k is animal k everywhere, with
        /// the voice of index k); each animal is a sequence of its plain and its reaction look.
        /// Places 1 and 3 keep the goat and the llama, the others are drawn.
        /// </summary>
        static void AnimalRecognitionGame()
        {
            var game = Obj("AnimalRecognitionGame", sprite: false).AddComponent<global::AnimalRecognitionGame>();
            game.AnimalsSequence = Enumerable.Range(0, 5).Select(i => Seq("place_" + i, -6 + 3 * i, 0, null, false,
                animals.Select(a => a + "_" + i).ToArray(), animal =>
                {
                    Frames(animal, new[] { animal.name + "_plain", animal.name + "_reaction" });
                    animal.AddComponent<BoxCollider2D>();
                }, i == 1 ? 2 : i == 3 ? 3 : 0)).ToArray();
            game.AnimalVoices = Clips(animals.Select(a => "voice_" + a).ToArray());
            game.GoodFX = Clip("good");
            game.BadFX = Clip("bad");
            game.ToonPuffFX = Effect("ToonPuffFX");
            game.RelistenBtn = Obj("RelistenBtn", 7.5f, 4, collider: true);
            game.ToAsk = 4;
            game.lifeHUD = Lives(3);
        }
    
        static readonly string[] colours = { "red", "green", "blue", "yellow", "orange", "purple" };
        static readonly string[] zoo = { "lion", "zebra", "parrot", "frog", "tiger", "hippo" };

        /// <summary>
        /// Six characters, each a sequence of two variants whose frames are its plain and its happy
        /// look; a colour (with its highlight as child 0) and two voices for each character.
        /// </summary>
        static void ZooColorDetectGame()
        {
            var game = Obj("ZooColorDetectGame", sprite: false).AddComponent<global::ZooColorDetectGame>();
            game.CharactersSequence = Seq("CharactersSequence", 5, 1, null, false, zoo, character =>
                Frames(character, new[] { character.name + "_1", character.name + "_2" }, variant => Frames(variant, new[] { variant.name + "_plain", variant.name + "_happy" })));
            game.RightColors = colours.Select((c, i) =>
            {
                var colour = Obj(c, -7.5f + 3 * i, -3.5f);
                colour.AddComponent<PolygonCollider2D>();
                Obj(c + "_highlight", -7.5f + 3 * i, -3.5f, colour.transform).SetActive(false);
                return colour;
            }).ToArray();
            game.VoicesFX = Clips(zoo.SelectMany(z => new[] { "voice_" + z + "_1", "voice_" + z + "_2" }).ToArray());
            game.GoodFX = Clip("good");
            game.BadFX = Clip("bad");
            game.StarsFX = Effect("StarsFX");
            game.RelistenBtn = Obj("RelistenBtn", 7.5f, 4, collider: true);
            game.toAsk = 3;
            game.lifeHud = Lives(3);
        }
    }
}
