/*
 * Plays the CrossTheRoad scene through the Scene driver, which clicks, sends key commands and
 * waits in game seconds, and then checks positions, lives and the game log. Before each crossing
 * the first test waits until the lane is clear, clicking monkey cars out of the way. The second
 * test counts VehicleDone for each car, and the third lets tarzan be hit until no lives are left.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class CrossTheRoadTests
    {
        static readonly string[] characters = { "tarzan", "bondarel", "mititica" };

        /// <summary>Whether a vehicle that can hit will touch the character at x in the lane (0.35 to 1.2 s after it sets off: the walk eases out).</summary>
        static bool Danger(bool leftRight, float x) =>
            UnityEngine.Object.FindObjectsOfType<Vehicle>().Where(v => v.leftRight == leftRight && v.canBeHit).Any(v =>
            {
                // Assumes every car moves 1.75 units a second, towards +x when leftRight is set.
                // The lane is unsafe if the hit collider is within 2.1 of x at either end of the
                // window, or passes x between the two ends. Example: c = -3 and x = 0 give -2.39
                // and -0.90, and the second is within 2.1.
                float c = v.hitCollider.transform.position.x, speed = leftRight ? 1.75f : -1.75f;
                return Math.Abs(c + speed * 0.35f - x) < 2.1f || Math.Abs(c + speed * 1.2f - x) < 2.1f || Math.Sign(c + speed * 0.35f - x) != Math.Sign(c + speed * 1.2f - x);
            });

        [Fact]
        public void EveryCharacterCrossesBothRoadsBehindClickedMonkeyCars()
        {
            var game = Scene.Load("CrossTheRoad");
            for (int crossing = 0; crossing < 6; crossing++)
            {
                // Crossings 0 to 2 use the leftRight lane and 3 to 5 the other, and crossing % 3
                // sends each character across once per lane.
                bool leftRight = crossing < 3;
                var character = game.Find(characters[crossing % 3]);
                float startY = character.transform.position.y;
                // At most 3000 frames are spent clearing the lane. In each frame, a hittable
                // monkey car within 8 units of x = 0 is clicked, and the click must leave it
                // unable to hit.
                for (int i = 0; i < 3000 && Danger(leftRight, character.transform.position.x); i++)
                {
                    var monkey = UnityEngine.Object.FindObjectsOfType<Vehicle>().FirstOrDefault(v => v.isMonkey && v.canBeHit && Math.Abs(v.transform.position.x) < 8);
                    if (monkey != null)
                    {
                        Assert.True(game.Click(monkey.parentObjectSequence.name + "/mouse"));
                        Assert.False(monkey.canBeHit);
                    }
                    game.Wait(Play.Host.FrameTime);
                }
                game.Command("key UpArrow");
                game.Click("upButton");
                game.Wait(2.2f);
                // A crossing lifts the character by exactly 4.5 units; if not, the game log is
                // shown.
                Assert.True(Math.Abs(startY + 4.5f - character.transform.position.y) < 0.01f, string.Join("\n", game.Log));
            }
            game.Ends("GOOD");
            Assert.Equal(3, game.Lives());
        }

        [Fact]
        public void EveryCarIsDoneOnceAMonkeyCarClickedAwayToo()
        {
            var game = Scene.Load("CrossTheRoad");
            var done = new Dictionary<Vehicle, int>();
            void Count(Vehicle vehicle) => done[vehicle]++;
            void Watch(Vehicle vehicle) { done[vehicle] = 0; vehicle.VehicleDone += Count; }
            foreach (var vehicle in UnityEngine.Object.FindObjectsOfType<Vehicle>()) Watch(vehicle);
            Vehicle monkey = null;
            for (int i = 0; i < 3000 && monkey == null; i++)
            {
                game.Wait(Play.Host.FrameTime);
                monkey = UnityEngine.Object.FindObjectsOfType<Vehicle>().FirstOrDefault(v => v.isMonkey && Math.Abs(v.transform.position.x) < 8);
            }
            // A monkey car that spawned after the first sweep is counted only from this point on.
            if (!done.ContainsKey(monkey)) Watch(monkey);
            Assert.True(game.Click(monkey.parentObjectSequence.name + "/mouse"));
            game.Wait(23);
            Assert.Equal(1, done[monkey]);
            Assert.DoesNotContain(done.Values, n => n > 1);
        }

        [Fact]
        public void AHitCharacterGoesBackAndCostsALifeUntilNoneAreLeft()
        {
            var game = Scene.Load("CrossTheRoad");
            var tarzan = game.Find("tarzan");
            for (int life = 2; life >= 0; life--)
            {
                game.Wait(8);
                game.Click("upButton");
                game.Click("upButton");
                game.Wait(1.5f);
                // In each round, the two clicks after eight seconds end with tarzan back at y = -4
                // to two decimal places and one life fewer.
                Assert.Equal(-4f, tarzan.transform.position.y, 2);
                Assert.Equal(Math.Max(life, 0), game.Lives());
            }
            Assert.Equal(3, game.Log.Count(l => l == "sound: click"));
            game.Ends("BAD");
        }
    }
}
