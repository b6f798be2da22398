/*
 * Tests CuttingTrees and TrapTheMouse, whose levels are rebuilt from prefabs. The tests click
 * roads or grid cells, then wait for the lumberjack's walk or the mouse's move to finish. Winning
 * runs play every level through. Losing runs repeat one failing move three times, checking lives
 * after each and that the level comes back while lives remain.
 */
using System.Linq;
using Xunit;

namespace Game.Tests
{
    /// <summary>The games whose managers instantiate levels from prefabs.</summary>
    public class LevelGamesTests
    {
        [Fact]
        public void CuttingTreesEndsWellWhenTheLumberjackIsCutOffOnEveryLevel()
        {
            var game = Scene.Load("CuttingTrees");
            game.Click("road_BT");
            game.Wait(1.2f);
            // After road_BT, the lumberjack must stand at point_C.
            Assert.Equal(game.Find("point_C").transform.position, game.Find("lumberjack").transform.position);
            game.Click("road_CT");
            game.Wait(1);
            Assert.NotNull(game.Find("road_AT"));
            game.Click("road_AT");
            game.Wait(1);
            game.Ends("GOOD");
            Assert.Equal(3, game.Log.Count(l => l == "sound: click"));
        }

        [Fact]
        public void CuttingTreesRebuildsTheLevelWhenATreeIsReachedOrOnReload()
        {
            var game = Scene.Load("CuttingTrees");
            game.Click("road_AD");
            game.Wait(1.2f);
            // Reload must restore road_AD and put the lumberjack back at point_A.
            game.Click("reloadBtn");
            Assert.NotNull(game.Find("road_AD"));
            Assert.Equal(game.Find("point_A").transform.position, game.Find("lumberjack").transform.position);
            for (int life = 2; life >= 0; life--)
            {
                game.Click("road_AD");
                game.Wait(1.2f);
                game.Click("road_AC");
                game.Wait(1.2f);
                Assert.Equal(life, game.Lives());
                // road_AC exists again only while lives remain; after the last loss there is no
                // rebuilt level.
                Assert.Equal(life > 0, game.Find("road_AC") != null);
            }
            game.Ends("BAD");
        }

        [Fact]
        public void TrapTheMouseEndsWellWhenTheMouseIsTrappedOnEveryLevel()
        {
            var game = Scene.Load("TrapTheMouse");
            game.Wait(1);
            for (int level = 1; level <= 2; level++)
            {
                game.Click("Cell_2_2");
                game.Click("Cell_0_0");
                // Neither of the first two cell clicks may log a click sound.
                Assert.DoesNotContain("sound: click", game.Log);
                game.Click("Cell_2_0");
                game.Wait(0.7f);
                game.Click("Cell_2_4");
                game.Wait(3);
                // Each trapped level adds one "MOUSE TRAPPED" line.
                Assert.Equal(level, game.Log.Count(l => l == "MOUSE TRAPPED"));
                // Removing the click lines lets the no-click check above hold again on the next
                // level.
                game.Log.RemoveAll(l => l == "sound: click");
            }
            game.Ends("GOOD");
        }

        [Fact]
        public void TrapTheMouseReplaysTheLevelWhenTheMouseEscapesUntilLivesRunOut()
        {
            var game = Scene.Load("TrapTheMouse");
            game.Wait(1);
            for (int life = 2; life >= 0; life--)
            {
                game.Click("Cell_2_3");
                game.Wait(0.7f);
                // After Cell_2_3, the mouse hera must sit under Cell_2_1.
                Assert.Equal("Cell_2_1", game.Find("hera").transform.parent.name);
                game.Click("Cell_2_2");
                game.Wait(5);
                Assert.Equal(life, game.Lives());
            }
            game.Ends("BAD");
        }
    }
}
