/*
 * Tests the whack-a-monkey game. After a level button is clicked, HitUntilTheFrameOpens clicks the
 * first of five monkeys in state SHOWING every 0.1 s, for at most 300 steps, until cocosFrame
 * appears. The test then clicks the number button named by the last ".mp3" log line. Lives fall
 * once per wrong number, and repeats of the same wrong number cost nothing.
 */
using System.Linq;
using Xunit;

namespace Game.Tests
{
    public class HitTheMonkeyTests
    {
        static readonly string[] monkeys = { "bush_monkey_1", "bush_monkey_2", "bush_monkey_3", "liana_monkey_1", "liana_monkey_2" };

        /// <summary>Plays until the number frame opens: clicks each monkey that shows.</summary>
        static void HitUntilTheFrameOpens(Play.Host game)
        {
            // The step cap stops the loop if the frame never opens, and the assert below then
            // fails.
            for (int i = 0; i < 300 && game.Find("cocosFrame") == null; i++)
            {
                var up = monkeys.Select(game.Find).FirstOrDefault(m => m != null && m.GetComponent<WhackAMoleMonkey>().currentState == WhackAMoleMonkey.MonkeyState.SHOWING);
                if (up != null) game.Click(up.name);
                game.Wait(0.1f);
            }
            Assert.NotNull(game.Find("cocosFrame"));
        }

        /// <summary>
        /// A line "7.mp3" gives "button_7".
        /// </summary>
        static string Number(Play.Host game) => "button_" + game.Log.Last(l => l.EndsWith(".mp3")).Replace(".mp3", "");

        [Fact]
        public void FourRightNumbersAfterTheMonkeysEndWell()
        {
            var game = Scene.Load("HitTheMonkey");
            game.Click("level_5");
            for (int quarter = 1; quarter <= 4; quarter++)
            {
                HitUntilTheFrameOpens(game);
                // Level 5 offers no button_6.
                Assert.Null(game.Find("button_6"));
                Assert.True(game.Click(Number(game)));
                game.Wait(2.2f);
            }
            game.Ends("GOOD");
            Assert.Equal(8, game.Log.Count(l => l == "sound: click"));
        }

        [Fact]
        public void WrongNumbersCostLivesOnceEachUntilTheGameIsLost()
        {
            var game = Scene.Load("HitTheMonkey");
            game.Click("level_10");
            HitUntilTheFrameOpens(game);
            // Level 10 offers buttons up to button_10.
            Assert.NotNull(game.Find("button_10"));
            var wrong = Enumerable.Range(1, 10).Select(n => "button_" + n).Where(b => b != Number(game)).ToList();
            game.Click(wrong[0]);
            // A repeated wrong number costs no second life.
            game.Click(wrong[0]);
            Assert.Equal(2, game.Lives());
            game.Click(wrong[1]);
            game.Click(wrong[2]);
            game.Ends("BAD");
        }
    }
}
