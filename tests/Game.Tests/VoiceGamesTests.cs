/*
 * Tests three games that voice an ask and take a click on the answer, reading the ask from "Asking
 * for " log lines. Winning runs click each asked item and wait for the next ask. Losing runs show
 * that a repeated wrong click costs one life, then make fresh mistakes until the game ends BAD.
 * The ZooColorDetectGame test also checks that clicks made while the ask is still speaking are
 * ignored.
 */
using System.Linq;
using Xunit;

namespace Game.Tests
{
    /// <summary>The games that ask by voice and take a click on the answer.</summary>
    public class VoiceGamesTests
    {
        [Fact]
        public void ArrowDetectGameEndsWellWhenEveryActionIsFound()
        {
            var game = Scene.Load("ArrowDetectGame");
            for (int i = 0; i < 4; i++)
            {
                Assert.True(game.Click(game.Last("Asking for ")));
                game.Wait(0.7f);
            }
            game.Ends("GOOD");
        }

        [Fact]
        public void ArrowDetectGameTakesALifeOncePerWrongButtonAndRelistensOnlyWhenQuiet()
        {
            var game = Scene.Load("ArrowDetectGame");
            string asked = game.Last("Asking for ");
            // Picks the "up" button of the character that was not asked.
            string wrong = asked == "up_bondarel" ? "up_mititica" : "up_bondarel";
            game.Click(wrong);
            game.Click(wrong);
            Assert.Equal(2, game.Lives());
            int voices = game.Log.FindAll(l => l == "sound: voice_" + asked).Count;
            game.Click("RelistenButton");
            // Relisten right after the mistakes must not replay the voice. After a 1 s wait it
            // replays it once.
            Assert.Equal(voices, game.Log.FindAll(l => l == "sound: voice_" + asked).Count);
            game.Wait(1);
            game.Click("RelistenButton");
            Assert.Equal(voices + 1, game.Log.FindAll(l => l == "sound: voice_" + asked).Count);
            // The two further wrong buttons are the other character's, so neither can be the asked
            // one.
            game.Click(asked == "fall_down_mititica" ? "fall_down_bondarel" : "fall_down_mititica");
            game.Click(asked == "turn_around_mititica" ? "turn_around_bondarel" : "turn_around_mititica");
            game.Ends("BAD");
        }

        [Fact]
        public void AnimalRecognitionGameEndsWellWhenEveryNamedAnimalIsClicked()
        {
            var game = Scene.Load("AnimalRecognitionGame");
            for (int i = 0; i < 4; i++)
            {
                // This game logs its ask with "Asking for : ", a different prefix.
                string animal = game.Last("Asking for : ");
                Assert.True(game.Click(animal));
                game.Wait(0.7f);
                // A found animal is removed after 0.7 s.
                Assert.Null(game.Find(animal));
            }
            game.Ends("GOOD");
        }

        [Fact]
        public void AnimalRecognitionGameShowsTheReactionOnAWrongAnimalAndEndsWhenLivesRunOut()
        {
            var game = Scene.Load("AnimalRecognitionGame");
            string asked = game.Last("Asking for : ");
            // The wrong animal is the first candidate that is present and not asked.
            var wrong = new[] { "dog_0", "goat_1", "llama_3" }.First(a => a != asked && game.Find(a) != null);
            game.Click(wrong);
            // A wrong click shows the animal's "_reaction" frame. After 0.6 s the "_plain" frame
            // returns.
            Assert.Equal(wrong + "_reaction", game.Shown(wrong));
            game.Click(wrong);
            Assert.Equal(2, game.Lives());
            game.Wait(0.6f);
            Assert.Equal(wrong + "_plain", game.Shown(wrong));
            foreach (var place in new[] { "place_0", "place_1", "place_2", "place_3", "place_4" })
                if (game.Ending == null && game.Shown(place) != asked && game.Shown(place) != wrong) game.Click(game.Shown(place));
            game.Ends("BAD");
        }

        [Fact]
        public void ZooColorDetectGameGuidesThenAsksUntilToAskAndIgnoresClicksWhileSpeaking()
        {
            var game = Scene.Load("ZooColorDetectGame");
            for (int i = 0; i < 6; i++)
            {
                // The colour is the first word of the ask.
                string colour = game.Last("Asking for ").Split(' ')[0];
                game.Wait(0.2f);
                game.Click(colour);
                // A click 0.2 s into the ask must not make "Good!" the last log line.
                Assert.DoesNotContain("Good!", game.Log.GetRange(game.Log.Count - 1, 1));
                game.Wait(1);
                game.Hover(colour);
                // From the fourth round on, hovering a colour shows its highlight.
                if (i >= 3) Assert.True(game.Find(colour + "_highlight").activeSelf);
                game.Click(colour);
                game.Wait(1.2f);
            }
            game.Ends("GOOD");
        }

        [Fact]
        public void ZooColorDetectGameTakesALifeForAWrongColourUntilNoneAreLeft()
        {
            var game = Scene.Load("ZooColorDetectGame");
            for (int i = 0; i < 3; i++)
            {
                game.Wait(1);
                game.Click(game.Last("Asking for ").Split(' ')[0]);
                game.Wait(1.2f);
            }
            game.Wait(1);
            string asked = game.Last("Asking for ").Split(' ')[0];
            foreach (var colour in new[] { "red", "green", "blue", "yellow" })
                if (colour != asked && game.Ending == null) game.Click(colour);
            game.Ends("BAD");
        }
    }
}
