/*
 * Maps each scene name to the method that builds that game's objects, and builds the HeSheGame
 * scene: an object carrying the HeSheGame component, its character sequence, matching voice clips,
 * sound effects, three clickable buttons and a three-life counter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using static Play.Kit;

namespace Play
{
    /// <summary>Each game's scene: the objects and fields that its start class reads, named as its code expects.</summary>
    public static partial class Scenes
    {
        /// <summary>
        /// Kept sorted so the scene lists that Program prints come out in key order; Program
        /// accepts a scene name only when it is a key here, so a new game needs its entry added.
        /// </summary>
        public static readonly SortedDictionary<string, Action> All = new SortedDictionary<string, Action>
        {
            ["AnimalRecognitionGame"] = AnimalRecognitionGame,
            ["AnimalDinerGame"] = AnimalDinerGame,
            ["AnimalsFoodSelector"] = AnimalsFoodSelector,
            ["ArrowDetectGame"] = ArrowDetectGame,
            ["Book"] = Book,
            ["ColorFruitMatch"] = ColorFruitMatch,
            ["CrossTheRoad"] = CrossTheRoad,
            ["CuttingTrees"] = CuttingTrees,
            ["DaytimeMatch"] = DaytimeMatch,
            ["GridAnimalPick"] = GridAnimalPick,
            ["HeSheGame"] = HeSheGame,
            ["HitTheMonkey"] = HitTheMonkey,
            ["HidingSchool"] = HidingSchool,
            ["KindNessBuilderGame"] = KindNessBuilderGame,
            ["PedigreeFamilyGame"] = PedigreeFamilyGame,
            ["PuzzleMatch"] = PuzzleMatch,
            ["TrapTheMouse"] = TrapTheMouse,
            ["UGSInit"] = UGSInit,
            ["ZooColorDetectGame"] = ZooColorDetectGame,
        };

        /// <summary>Characters 0-5 are "she", 6 and up "he"; a voice names each.</summary>
        static void HeSheGame()
        {
            var game = Obj("HeSheGame", sprite: false).AddComponent<global::HeSheGame>();
            // She names come first, then he names; the voice names are built from this same array
            // in the same order, so voice i names frame i of Personaje.
            var characters = Names("she_", 6).Concat(Names("he_", 6)).ToArray();
            game.Personaje = Seq("Personaje", 0, 0, null, false, characters);
            game.voicesFx = Clips(characters.Select(c => "voice_" + c).ToArray());
            game.goodFx = Clip("good");
            game.badFx = Clip("bad");
            game.soundButton = Obj("soundButton", 7, 4, collider: true);
            game.ButtonFemale = Obj("ButtonFemale", -4, -3, collider: true);
            game.ButtonMale = Obj("ButtonMale", 4, -3, collider: true);
            game.lifeHud = Lives(3);
        }
    }
}
