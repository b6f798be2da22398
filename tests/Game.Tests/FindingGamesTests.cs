/*
 * Plays three finding games through Scene's host. Each test loads a scene, reads what is asked
 * from the log with Last or from a sequence frame with Shown, and clicks that object. It waits
 * long enough for each timed reaction to finish, then checks lives and the single ending with
 * Ends. The winning runs for PedigreeFamilyGame and PuzzleMatch also expect all three lives left.
 * The losing runs click a wrong item twice, which proves a repeat costs only one life, then make
 * further mistakes until the game ends BAD.
 */
using System.Linq;
using Xunit;

namespace Game.Tests
{
    /// <summary>The games of finding the named one.</summary>
    public class FindingGamesTests
    {
        /// <summary>
        /// The asked name carries a "_head" suffix; removing it gives the member object to click,
        /// so "X_head" becomes "X".
        /// </summary>
        static string Member(Play.Host game) => game.Last("Asking for ").Replace("_head", "");

        [Fact]
        public void PedigreeFamilyGamePutsEveryNamedMemberOnTheTreeForEveryFamily()
        {
            var game = Scene.Load("PedigreeFamilyGame");
            // Eight rounds run. The head-scale check is skipped when i % 4 == 3, that is on rounds
            // 3 and 7.
            for (int i = 0; i < 8; i++)
            {
                var member = game.Find(Member(game));
                Assert.True(game.Click(member.name));
                // The wait lets the clicked member hide and the next ask be logged before the next
                // round reads it.
                game.Wait(1.2f);
                Assert.False(member.activeSelf);
                if (i % 4 != 3) Assert.Equal(1f, game.Find(member.name + "_head").transform.lossyScale.x, 3);
            }
            game.Ends("GOOD");
            Assert.Equal(3, game.Lives());
        }

        [Fact]
        public void PedigreeFamilyGameTakesALifeOncePerIntruderOrWrongMember()
        {
            // Seed 22 fixes the draw, which is why the intruder can be asserted to be
            // zebra_father.
            var game = Scene.Load("PedigreeFamilyGame", 22);
            string asked = Member(game);
            // intruder_0 is a sequence whose frame names a second sequence; that one's frame is
            // the clickable intruder.
            string intruder = game.Shown(game.Shown("intruder_0"));
            Assert.Equal("zebra_father", intruder);
            // Appends each member suffix to the shown family's name and keeps the first result
            // that is not the asked member.
            string wrong = new[] { "_father", "_mother", "_son", "_daughter" }.Select(m => game.Shown("families") + m).First(m => m != asked);
            game.Click(intruder);
            game.Click(intruder);
            Assert.Equal(2, game.Lives());
            game.Wait(0.5f);
            // Half a second after the intruder click, its stripes sprite must be at alpha 0.8.
            Assert.Equal(0.8f, game.Find("intruder_0/zebra_father_stripes").GetComponent<UnityEngine.SpriteRenderer>().color.a, 3);
            game.Click(wrong);
            game.Click(wrong);
            Assert.Equal(1, game.Lives());
            // A third mistake, on the second intruder, spends the last life.
            game.Click(game.Shown(game.Shown("intruder_1")));
            game.Ends("BAD");
        }

        /// <summary>Clicks the named picture, then matches each of its pieces with its clone.</summary>
        static void SolveSet(Play.Host game)
        {
            // The asked picture name is also the prefix of its pieces, "picture_piece_1" to "_4",
            // and of each piece's "(Clone)".
            string picture = game.Last("Asking for ");
            Assert.True(game.Click(picture));
            game.Wait(2.5f);
            for (int p = 1; p <= 4; p++)
            {
                Assert.True(game.Click(picture + "_piece_" + p));
                Assert.True(game.Click(picture + "_piece_" + p + "(Clone)"));
                game.Wait(0.9f);
            }
            game.Wait(1.2f);
        }

        [Fact]
        public void PuzzleMatchEndsWellWhenEveryPieceOfEverySetIsMatched()
        {
            var game = Scene.Load("PuzzleMatch");
            SolveSet(game);
            // After one set the log must hold five "Good!" lines, one more than the four piece
            // pairs.
            Assert.Equal(4, game.Log.Count(l => l == "Good!") - 1);
            SolveSet(game);
            game.Ends("GOOD");
            Assert.Equal(3, game.Lives());
        }

        [Fact]
        public void PuzzleMatchTakesALifeForAWrongPictureAndAWrongPair()
        {
            var game = Scene.Load("PuzzleMatch");
            string picture = game.Last("Asking for ");
            // Maps each image slot to the picture it shows and takes the first that is not the
            // asked one.
            string wrong = new[] { "image_0", "image_1", "image_2" }.Select(game.Shown).First(p => p != picture);
            game.Click(wrong);
            game.Click(wrong);
            Assert.Equal(2, game.Lives());
            game.Click(picture);
            game.Wait(2.5f);
            // The decoy is any child of Pieces whose name does not start with the asked picture.
            string decoy = game.Find("Pieces").transform.Cast<UnityEngine.Transform>().Select(t => t.name).First(n => !n.StartsWith(picture));
            game.Click(picture + "_piece_1");
            game.Click(decoy);
            game.Wait(0.3f);
            Assert.Equal(1, game.Lives());
            game.Click(picture + "_piece_2");
            game.Click(decoy);
            game.Wait(0.3f);
            game.Ends("BAD");
        }

        /// <summary>
        /// The six hidden objects, in the order the winning test finds them.
        /// </summary>
        static readonly string[] things = { "book", "pencil", "ruler", "bag", "globe", "clock" };

        [Fact]
        public void HidingSchoolEndsWellWhenAllSixThingsAreFoundOneAtATime()
        {
            var game = Scene.Load("HidingSchool");
            foreach (var thing in things)
            {
                game.Hover(thing);
                // Hovering must move the lupa onto the hovered thing.
                Assert.Equal(game.Find(thing).transform.position, game.Find("lupa").transform.position);
                game.Click(thing);
                // The click on a different thing must log no later sound, so the last sound stays
                // the found thing's voice.
                game.Click(thing == "book" ? "clock" : "book");
                Assert.Equal("sound: voice_" + thing, game.Log.Last(l => l.StartsWith("sound:")));
                game.Wait(2.6f);
                // After 2.6 s the found thing is shrunk to zero width.
                Assert.Equal(0f, game.Find(thing).transform.localScale.x, 3);
            }
            game.Ends("GOOD");
            Assert.Equal(6, game.Log.Count(l => l == "Make sound"));
        }
    }
}
