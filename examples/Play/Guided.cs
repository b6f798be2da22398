/*
 * Builds three matching scenes: ColorFruitMatch, DaytimeMatch and GridAnimalPick. Each one adds
 * its game component to a sprite-less root and fills the fields with Kit objects: blank-frame
 * sequences, silent clips, effect prefabs, a transparent cover and a three-life HUD. Arrays built
 * from the same name list keep that list's order. So index i of a sequence's frames, of the voice
 * clips and of related values all refer to the same name.
 */
using System.Linq;
using EduUtils.Visual;
using UnityEngine;
using static Play.Kit;

namespace Play
{
    /// <summary>The games with a guided first round.</summary>
    public static partial class Scenes
    {
        static readonly string[] colourNames = { "red", "orange", "yellow", "green", "purple" };
        static readonly string[] fruitNames = { "portocala", "mar", "para", "banana" };

        /// <summary>Five colour boxes (one orange) and four fruits on ropes, each over the four fruit frames.</summary>
        static void ColorFruitMatch()
        {
            var game = Obj("ColorFruitMatch", sprite: false).AddComponent<global::ColorFruitMatch>();
            // Each box is a sequence with one frame named after its colour; boxes sit 3 apart,
            // from red at x -6 to purple at x 6.
            game.colors = colourNames.Select((c, i) => Seq("box_" + c, -6 + 3 * i, -3.5f, null, true, c)).ToArray();
            // All four fruit places hold every fruit name as frames and start on frame 0,
            // portocala; they sit at x -4.5, -1.5, 1.5 and 4.5, under the ropes made next at the
            // same x.
            game.fruits = Enumerable.Range(0, 4).Select(i => Seq("fruit_" + i, -4.5f + 3 * i, 1, null, true, fruitNames)).ToArray();
            game.ropes = Enumerable.Range(0, 4).Select(i => Obj("rope_" + i, -4.5f + 3 * i, 3)).ToArray();
            // Boxes and fruits are ObjectSequences, so the pulser goes on their game objects.
            foreach (var o in game.colors.Concat(game.fruits)) o.gameObject.AddComponent<ScalePulser>();
            // Kept in colourNames order, so colorValues[i] is the colour of box i; orange is (1,
            // 0.5, 0).
            game.colorValues = new[] { new Color(1, 0, 0), new Color(1, 0.5f, 0), new Color(1, 1, 0), new Color(0, 1, 0), new Color(0.5f, 0, 0.5f) };
            game.colorsVoicesFx = Clips(colourNames.Select(c => "voice_" + c).ToArray());
            game.fruitsVoicesFx = Clips(fruitNames.Select(f => "voice_" + f).ToArray());
            game.goodFx = Clip("good");
            game.badFx = Clip("bad");
            game.clickFx = Clip("click");
            game.soundButton = Obj("soundButton", 7.5f, 4, collider: true);
            game.cover = Screen("cover", new Color(1, 1, 1, 0));
            game.lifeHud = Lives(3);
        }

        static readonly string[] daytimes = { "morning", "noon", "evening", "night" };
        static readonly string[] people = { "baker", "farmer", "doctor", "teacher", "pilot", "cook", "nurse", "driver" };

        /// <summary>Four daytimes and four places, each a sequence over eight characters; three real levels.</summary>
        static void DaytimeMatch()
        {
            var game = Obj("DaytimeMatch", sprite: false).AddComponent<global::DaytimeMatch>();
            game.daytime = daytimes.Select((d, i) => Obj(d, -4.5f + 3 * i, 3, collider: true)).ToArray();
            // Each place is a sequence over all eight people and starts on the baker.
            game.personaje = Enumerable.Range(0, 4).Select(i => Seq("place_" + i, -4.5f + 3 * i, -2.5f, null, true, people)).ToArray();
            // personaje holds ObjectSequences, so their game objects are selected to join the
            // daytime GameObjects.
            foreach (var o in game.daytime.Concat(game.personaje.Select(p => p.gameObject))) o.AddComponent<ScalePulser>();
            game.daytimeVoicesFx = Clips(daytimes.Select(d => "voice_" + d).ToArray());
            game.characterVoicesFx = Clips(people.Select(p => "voice_" + p).ToArray());
            game.goodFx = Clip("good");
            game.badFx = Clip("bad");
            game.clickFx = Clip("click");
            game.buttonSound = Obj("buttonSound", 7.5f, 4, collider: true);
            game.star = Effect("star");
            game.star.gameObject.SetActive(false); // the game shows each clone itself
            game.cover = Screen("cover", new Color(1, 1, 1, 0));
            game.numberOfLevels = 4;
            game.lifeHud = Lives(3);
        }

        /// <summary>Animals 0-5 go to the left side of the grid, 6 and up to the right.</summary>
        static readonly string[] gridAnimals = { "dog", "cat", "hen", "duck", "pig", "cow", "lion", "tiger", "bear" };

        /// <summary>
        /// A grid of 2 rows and 8 columns (columns 0-4 the left side, 5 between, 6-7 the right side)
        /// and four animals, each a sequence over the animals; those below 5 have variants.
        /// </summary>
        static void GridAnimalPick()
        {
            var game = Obj("GridAnimalPick", sprite: false).AddComponent<global::GridAnimalPick>();
            game.grid = Obj("grid", sprite: false).AddComponent<GridRep>();
            game.grid.columns = 8;
            // Cells are named cell_ROW_COLUMN; column c sits at x -7 + 2c (0 at -7, 7 at 7) and
            // row r at y -1.5 - 2r, each with a collider.
            for (int row = 0; row < 2; row++)
                for (int column = 0; column < 8; column++)
                    Obj("cell_" + row + "_" + column, -7 + 2 * column, -1.5f - 2 * row, game.grid.transform, collider: true);
            game.animalsShown = Enumerable.Range(0, 4).Select(i => Seq("animal_" + i, -4.5f + 3 * i, 3, null, true, gridAnimals, animal =>
            {
                // A frame's name is its animal, so its index picks the variants: dog through pig
                // (0-4) become sequences over NAME_1 and NAME_2, showing NAME_1, while cow and
                // later animals stay single sprites.
                if (System.Array.IndexOf(gridAnimals, animal.name) < 5) Frames(animal, new[] { animal.name + "_1", animal.name + "_2" });
            })).ToArray();
            foreach (var animal in game.animalsShown) animal.gameObject.AddComponent<ScalePulser>();
            // One sprite-less transform per animal, in gridAnimals order, scaled to half size in x
            // and y.
            game.targetScales = gridAnimals.Select(a => { var t = Obj("scale_" + a, sprite: false).transform; t.localScale = new Vector3(0.5f, 0.5f, 1); return t; }).ToArray();
            game.animalsFx = Clips(gridAnimals.Select(a => "voice_" + a).ToArray());
            game.goodFx = Clip("good");
            game.badFx = Clip("bad");
            game.soundButton = Obj("soundButton", 7.5f, 4.5f, collider: true);
            game.stars = Effect("stars");
            game.cover = Screen("cover", new Color(1, 1, 1, 0));
            game.lifeHud = Lives(3);
        }
    }
}
