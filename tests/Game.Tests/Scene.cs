using System.IO;
using System.Linq;
using EduUtils.Visual;
using Play;
using Xunit;

// The engine stand-in is one static world: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>Plays a scene of examples/Play through the same host and click path as a player.</summary>
    static class Scene
    {
        public static Host Load(string name, int seed = 1) => Host.Load(name, seed, TextWriter.Null);

        /// <summary>The name of the frame that the named sequence shows.</summary>
        public static string Shown(this Host host, string sequence) =>
            host.Find(sequence).GetComponent<ObjectSequence>().CurrentChild.name;

        /// <summary>The rest of the last logged line that starts with prefix.</summary>
        public static string Last(this Host host, string prefix) =>
            host.Log.Last(l => l.StartsWith(prefix)).Substring(prefix.Length);

        public static int Lives(this Host host) => host.Find("lives").GetComponent<EduUtils.GameUtil.LifeHUD>().lives;

        /// <summary>The game ended once, as expected, with nothing logged as an error on the way (the log shows on failure).</summary>
        public static void Ends(this Host host, string ending)
        {
            Assert.True(host.Errors.Count == 0 && host.Ending == "Game over: " + ending, string.Join("\n", host.Log));
            Assert.Single(host.Log, l => l.StartsWith("Game over"));
        }
    }
}
