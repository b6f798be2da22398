using System.Linq;
using Xunit;

namespace Game.Tests
{
    /// <summary>The games that pair an animal or a treat with its food.</summary>
    public class PairGamesTests
    {
        static string Voiced(Play.Host game) => game.Last("sound: voice_");

        /// <summary>
        /// Places absent from the scene are skipped, so the result can be shorter than places.
        /// </summary>
        static string[] ShownFoods(Play.Host game, int places) => Enumerable.Range(0, places).Select(i => game.Find("food_" + i)).Where(f => f != null).Select(f => game.Shown(f.name)).ToArray();

        /// <summary>
        /// Plays the guided first round: three voiced foods clicked 2.2 s apart, then an extra 1.5
        /// s pause.
        /// </summary>
        static void FeedTheGuidedRound(Play.Host game)
        {
            for (int i = 0; i < 3; i++)
            {
                Assert.True(game.Click(Voiced(game)));
                game.Wait(2.2f);
            }
            game.Wait(1.5f);
        }

        [Fact]
        public void AnimalDinerGameEndsWellWhenEveryAnimalGetsItsFood()
        {
            // seed 987 draws three meat eaters and no sweets: the meat picker gives every food place its last food
            var game = Scene.Load("AnimalDinerGame", 987);
            FeedTheGuidedRound(game);
            for (int i = 0; i < 3; i++)
            {
                game.Click("animal_" + i);
                // Clicking an animal must make its kind's sequence show the "_asking" frame.
                // animal_i shows the kind, and the kind shows the frame.
                Assert.EndsWith("_asking", game.Shown(game.Shown("animal_" + i)));
                Assert.True(game.Click(Voiced(game)));
                game.Wait(2.2f);
                // A fed animal is removed after 2.2 s.
                Assert.Null(game.Find("animal_" + i));
            }
            game.Ends("GOOD");
            Assert.Equal(3, game.Lives());
        }

        [Fact]
        public void AnimalDinerGameSaddensAndTakesALifeOncePerWrongFood()
        {
            var game = Scene.Load("AnimalDinerGame");
            FeedTheGuidedRound(game);
            game.Click("animal_0");
            string kind = game.Shown("animal_0");
            // Voiced is read for each food, so every food except the asked one is a wrong choice.
            var wrong = ShownFoods(game, 5).Where(f => f != Voiced(game)).ToArray();
            game.Click(wrong[0]);
            // A wrong food shows the "_sad" frame. After 1.1 s the "_asking" frame returns.
            Assert.Equal(kind + "_sad", game.Shown(kind));
            game.Wait(1.1f);
            Assert.Equal(kind + "_asking", game.Shown(kind));
            game.Click(wrong[0]);
            // The second click on the same wrong food costs no life.
            Assert.Equal(2, game.Lives());
            game.Click(wrong[1]);
            game.Wait(1.1f);
            game.Click(wrong[2]);
            game.Ends("BAD");
        }

        [Fact]
        public void AnimalsFoodSelectorFeedsEveryAnimalItsWantedFoodForEveryRound()
        {
            var game = Scene.Load("AnimalsFoodSelector");
            game.Click("food_0");
            // Clicking a food before any animal logs nothing.
            Assert.Empty(game.Log);
            for (int round = 0; round < 5; round++)
            {
                for (int i = 0; i < 2; i++)
                {
                    game.Click("animal_" + i);
                    Assert.True(game.Click(game.Last("I want ")));
                    game.Wait(2);
                }
                game.Wait(0.5f);
            }
            // Five rounds of two animals give ten "Good!" lines.
            Assert.Equal(10, game.Log.Count(l => l == "Good!"));
            Assert.Contains("END GAME GOOD!", game.Log);
            // The end is checked through its own log line and an empty error list.
            Assert.Empty(game.Errors);
        }

        [Fact]
        public void AnimalsFoodSelectorSaddensTheAnimalOnceForAWrongFood()
        {
            var game = Scene.Load("AnimalsFoodSelector");
            game.Click("animal_1");
            string kind = game.Shown("animal_1"), wanted = game.Last("I want ");
            string wrong = ShownFoods(game, 5).First(f => f != wanted);
            game.Click(wrong);
            Assert.Equal(kind + "_sad", game.Shown(kind));
            game.Wait(1.1f);
            Assert.Equal(kind + "_asking", game.Shown(kind));
            game.Click(wrong);
            // Two clicks on the same wrong food log "Bad!" only once.
            Assert.Single(game.Log, l => l == "Bad!");
            game.Click(wanted);
            Assert.Contains("Good!", game.Log);
        }

        /// <summary>The treat and the fruit that the last voice named ("voice_TREAT_FRUIT").</summary>
        static (string treat, string fruit) Pair(Play.Host game)
        {
            string voiced = Voiced(game);
            // Splitting at the last underscore lets the treat contain underscores:
            // "honey_cake_Banana" gives ("honey_cake", "Banana").
            int split = voiced.LastIndexOf('_');
            return (voiced.Substring(0, split), voiced.Substring(split + 1));
        }

        [Fact]
        public void KindNessBuilderGameEndsWellWhenEveryNamedPairIsChosen()
        {
            var game = Scene.Load("KindNessBuilderGame");
            for (int i = 0; i < 6; i++)
            {
                var (treat, fruit) = Pair(game);
                game.Click(fruit);
                game.Click(treat);
                // After a right pair, the treat's sequence shows the combined "treat_fruit" frame.
                Assert.Equal(treat + "_" + fruit, game.Shown(treat));
                game.Wait(2.2f);
                // The combined object is gone 2.2 s later.
                Assert.Null(game.Find(treat + "_" + fruit));
            }
            game.Ends("GOOD");
            Assert.Equal(3, game.Lives());
        }

        [Fact]
        public void KindNessBuilderGameUnselectsOnASecondClickAndTakesALifeForAWrongPair()
        {
            var game = Scene.Load("KindNessBuilderGame");
            for (int i = 0; i < 3; i++)
            {
                var (treat, fruit) = Pair(game);
                game.Click(fruit);
                game.Click(treat);
                game.Wait(2.2f);
            }
            var (wantedTreat, wantedFruit) = Pair(game);
            string other = new[] { "Apple", "Banana" }.First(f => f != wantedFruit);
            game.Click(wantedFruit);
            // A second click on the fruit unselects it. The next fruit and treat then form the
            // wrong pair that costs a life.
            game.Click(wantedFruit);
            game.Click(other);
            game.Click(wantedTreat);
            Assert.Equal(2, game.Lives());
            // Two more wrong pairs, in both click orders, spend the last two lives.
            game.Click(other);
            game.Click(wantedTreat);
            game.Click(wantedTreat);
            game.Click(other);
            game.Ends("BAD");
        }
    }
}
