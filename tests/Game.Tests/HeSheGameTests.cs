/*
 * Tests the he/she game, where the right button follows the frame of the Personaje sequence. A
 * frame name starting with "she" means ButtonFemale, and any other means ButtonMale; Wrong picks
 * the other button.
 */
using Xunit;

namespace Game.Tests
{
    public class HeSheGameTests
    {
        static string Right(Play.Host game) => game.Shown("Personaje").StartsWith("she") ? "ButtonFemale" : "ButtonMale";
        static string Wrong(Play.Host game) => Right(game) == "ButtonMale" ? "ButtonFemale" : "ButtonMale";

        [Fact]
        public void RightAnswersForEveryCharacterEndWell()
        {
            var game = Scene.Load("HeSheGame");
            for (int i = 0; i < 8; i++)
            {
                Assert.Null(game.Ending);
                Assert.True(game.Click(Right(game)));
                game.Wait(1.2f);
            }
            game.Ends("GOOD");
            Assert.Equal(3, game.Lives());
        }

        [Fact]
        public void AWrongAnswerCostsOneLifeOnceAndLivesRunOut()
        {
            var game = Scene.Load("HeSheGame");
            game.Click(Wrong(game));
            // Clicking the wrong button twice in a row costs only one life.
            game.Click(Wrong(game));
            Assert.Equal(2, game.Lives());
            game.Click(Right(game));
            game.Wait(1.2f);
            game.Click(Wrong(game));
            Assert.Equal(1, game.Lives());
            game.Click(Right(game));
            game.Wait(1.2f);
            // A wrong answer with one life left ends the game BAD.
            game.Click(Wrong(game));
            game.Ends("BAD");
        }
    }
}
