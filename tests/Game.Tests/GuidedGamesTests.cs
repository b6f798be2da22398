/*
 * Tests three games that begin with guided rounds. Each ask is parsed from the log: an ".mp3" line
 * for ColorFruitMatch, a line of two numbers for DaytimeMatch, and a "sound: voice_" line for
 * GridAnimalPick. The helpers click the named items in order and wait longer at the fourth round.
 * Losing runs make wrong pairs or wrong-side placements one at a time, checking lives after each
 * until none are left.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace Game.Tests
{
    /// <summary>The games with a guided first round.</summary>
    public class GuidedGamesTests
    {
        /// <summary>The colour and the fruit of the last "COLOUR_FRUIT.mp3" line.</summary>
        static string[] Named(Play.Host game) => game.Log.Last(l => l.EndsWith(".mp3")).Replace(".mp3", "").Split('_');

        /// <summary>
        /// Matches the named colour and fruit, colour first, for the given number of rounds. After
        /// round index 3 it waits 2.8 s instead of 1.8 s.
        /// </summary>
        static void MatchNamed(Play.Host game, int times)
        {
            for (int i = 0; i < times; i++)
            {
                // A line such as "red_cherry.mp3" gives ["red", "cherry"].
                var named = Named(game);
                game.Click(named[0]);
                game.Click(named[1]);
                game.Wait(i == 3 ? 2.8f : 1.8f);
            }
        }

        [Fact]
        public void ColorFruitMatchEndsWellWhenEveryNamedPairIsMatched()
        {
            var game = Scene.Load("ColorFruitMatch");
            var first = Named(game);
            // A lone click on a colour other than the named one must not log "Correct!".
            game.Click(first[0] == "red" ? "yellow" : "red");
            Assert.DoesNotContain("Correct!", game.Log);
            MatchNamed(game, 8);
            game.Ends("GOOD");
            // Eight rounds must give exactly eight "Correct match" lines.
            Assert.Equal(8, game.Log.Count(l => l == "Correct match"));
        }

        [Fact]
        public void ColorFruitMatchUnselectsOnASecondClickAndTakesALifeForAWrongPair()
        {
            var game = Scene.Load("ColorFruitMatch");
            MatchNamed(game, 4);
            var named = Named(game);
            // Takes a colour that cannot be the named one.
            string wrong = named[0] == "purple" ? "red" : "purple";
            game.Click(wrong);
            // A first click selects the box and scales it to 1.2. A second click unselects it and
            // scales it back to 1.
            Assert.Equal(1.2f, game.Find("box_" + wrong).transform.localScale.x, 3);
            game.Click(wrong);
            Assert.Equal(1f, game.Find("box_" + wrong).transform.localScale.x, 3);
            // Fruit first, then the wrong colour, still counts as a wrong pair and costs a life.
            game.Click(named[1]);
            game.Click(wrong);
            Assert.Equal(2, game.Lives());
            // Two more wrong pairs, in both click orders, spend the remaining two lives.
            game.Click(wrong);
            game.Click(named[1]);
            game.Click(named[1]);
            game.Click(wrong);
            game.Ends("BAD");
        }

        /// <summary>
        /// Index tables: the numbers in an ask line pick a daytime and a character from these
        /// arrays.
        /// </summary>
        static readonly string[] daytimes = { "morning", "noon", "evening", "night" };
        static readonly string[] people = { "baker", "farmer", "doctor", "teacher", "pilot", "cook", "nurse", "driver" };

        /// <summary>The daytime and the character of the last "DAY_CHARACTER" line.</summary>
        static (string day, string character) Asked(Play.Host game)
        {
            // Takes the last line made only of digits and underscores with more than two
            // characters. One- or two-character numbers are therefore skipped. For example, "2_5"
            // gives ("evening", "cook").
            var parts = game.Log.Last(l => l.Length > 2 && l.Split('_').All(p => p.All(char.IsDigit))).Split('_');
            return (daytimes[int.Parse(parts[0])], people[int.Parse(parts[1])]);
        }

        [Fact]
        public void DaytimeMatchGuidesFourRoundsThenEndsWellWhenEveryLevelIsMatched()
        {
            var game = Scene.Load("DaytimeMatch");
            for (int round = 0; round < 7; round++)
            {
                var (day, character) = Asked(game);
                // The first four rounds must ask the daytimes in table order.
                if (round < 4) Assert.Equal(daytimes[round], day);
                game.Click(day);
                game.Click(character);
                // Each right pair must spawn a star clone.
                Assert.NotNull(game.Find("star(Clone)"));
                // From round index 3 on, the wait is 2.4 s instead of 1.4 s.
                game.Wait(round >= 3 ? 2.4f : 1.4f);
            }
            game.Ends("GOOD");
            Assert.Equal(7, game.Log.Count(l => l == "Correct!"));
        }

        [Fact]
        public void DaytimeMatchTakesALifeForAWrongPairUntilNoneAreLeft()
        {
            var game = Scene.Load("DaytimeMatch");
            for (int round = 0; round < 4; round++)
            {
                var (day, character) = Asked(game);
                // A lone click on a wrong day comes before the right pair. Lives stay at 3, so a
                // single click costs nothing.
                game.Click(day == "noon" ? "night" : "noon");
                game.Click(day);
                game.Click(character);
                game.Wait(round == 3 ? 2.4f : 1.4f);
            }
            Assert.Equal(3, game.Lives());
            var asked = Asked(game);
            // Picks the first daytime that is not the asked one.
            string wrongDay = daytimes.First(d => d != asked.day);
            for (int life = 2; life >= 0; life--)
            {
                game.Click(wrongDay);
                game.Click(asked.character);
                // The last wrong pair ends the game, so lives are checked only while some remain.
                if (life > 0) Assert.Equal(life, game.Lives());
            }
            game.Ends("BAD");
        }

        static readonly string[] gridAnimals = { "dog", "cat", "hen", "duck", "pig", "cow", "lion", "tiger", "bear" };

        /// <summary>Places the named animal into the next free cell of its side; returns the cell.</summary>
        static string PlaceNamed(Play.Host game, List<string> used, bool wrongSide = false)
        {
            string animal = game.Last("sound: voice_");
            // Animals at index 0 to 5 belong on the left, and lion, tiger and bear on the right.
            // The XOR with wrongSide flips the side.
            bool left = Array.IndexOf(gridAnimals, animal) < 6 ^ wrongSide;
            // Left cells are columns 0 to 4 and right cells columns 6 and 7, in rows 0 and 1,
            // searched row by row. For lion, that is cell_0_6, cell_0_7, cell_1_6, then cell_1_7.
            string cell = Enumerable.Range(0, 2).SelectMany(r => (left ? new[] { 0, 1, 2, 3, 4 } : new[] { 6, 7 }).Select(c => "cell_" + r + "_" + c)).First(c => !used.Contains(c));
            game.Click(animal);
            game.Click(cell);
            // A wrong-side cell is not recorded, so the helper may aim at it again.
            if (!wrongSide) used.Add(cell);
            return cell;
        }

        [Fact]
        public void GridAnimalPickEndsWellWhenEveryNamedAnimalIsOnItsSide()
        {
            var game = Scene.Load("GridAnimalPick");
            var used = new List<string>();
            // A placement on the wrong side at the start must leave all three lives.
            PlaceNamed(game, used, wrongSide: true);
            Assert.Equal(3, game.Lives());
            for (int i = 0; i < 8; i++)
            {
                // After the fourth placement, the test treats every cell as free again.
                if (i == 4) used.Clear();
                PlaceNamed(game, used);
                // After placement index 3 the wait is 2 s instead of 0.6 s.
                game.Wait(i == 3 ? 2 : 0.6f);
            }
            game.Ends("GOOD");
            Assert.Equal(8, game.Log.Count(l => l == "good click"));
        }

        [Fact]
        public void GridAnimalPickRefusesATakenCellFreeAndTakesALifeForTheWrongSide()
        {
            var game = Scene.Load("GridAnimalPick");
            var used = new List<string>();
            for (int i = 0; i < 4; i++) PlaceNamed(game, used);
            game.Wait(2);
            used.Clear();
            string taken = PlaceNamed(game, used);
            game.Wait(0.6f);
            game.Click(game.Last("sound: voice_"));
            // Placing the next animal on the cell just filled must log "Find another cell" and
            // cost no life.
            game.Click(taken);
            Assert.Contains("Find another cell", game.Log);
            Assert.Equal(3, game.Lives());
            // Marking cell_0_0 as used keeps the wrong-side placements below off it.
            used.Add("cell_0_0");
            for (int life = 2; life >= 0; life--)
            {
                // Each wrong-side cell is recorded, so the next mistake goes to a fresh cell
                // instead of one that is refused without cost.
                used.Add(PlaceNamed(game, used, wrongSide: true));
                if (life > 0) Assert.Equal(life, game.Lives());
            }
            game.Ends("BAD");
        }
    }
}
