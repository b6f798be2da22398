/*
 * Checks the EduUtils parts that the games use: the Randomizer with its rules, and the mouse
 * events raised by MouseEventSystem. Draw pulls numbers with getRandom(false). TwoBoxes builds a
 * scene with one camera and two overlapping boxes, and Mouse then moves and presses the mouse, one
 * 0.02 s engine step at a time. Each event is recorded as the target's name plus the event type.
 */
using System.Collections.Generic;
using System.Linq;
using EduUtils.Events;
using EduUtils.GameUtil;
using EduUtils.GameUtil.RandomizerRules;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>The library rules that the games rest on.</summary>
    public class EduUtilsTests
    {
        static List<int> Draw(Randomizer r, int times) => Enumerable.Range(0, times).Select(_ => r.getRandom(false)).ToList();

        [Fact]
        public void TheDefaultRuleRepeatsNothingUntilResetAndRefillsOnlyWhenAskedTo()
        {
            // The range 2 to 5 includes both ends, so four draws use it all up; after that a draw
            // gives -1 until Reset.
            var dry = new Randomizer(2, 5, false);
            Assert.Equal(new[] { 2, 3, 4, 5 }, Draw(dry, 4).OrderBy(n => n));
            Assert.False(dry.randomRule.hasNumbersLeft());
            Assert.Equal(-1, dry.getRandom(false));
            dry.randomRule.Reset();
            Assert.True(dry.randomRule.hasNumbersLeft());

            // An array of length three is drawn as 0, 1 and 2. With refill set, the fourth draw
            // starts a new round instead of running dry.
            var refilling = new Randomizer(new int[3], true);
            var picks = Draw(refilling, 6);
            Assert.Equal(new[] { 0, 1, 2 }, picks.Take(3).OrderBy(n => n));
            Assert.Equal(new[] { 0, 1, 2 }, picks.Skip(3).OrderBy(n => n));
        }

        [Fact]
        public void BlocksAreSkippedAndTheLastBlockIsRemembered()
        {
            var r = new Randomizer(0, 3, false);
            r.randomRule.addBlock(1);
            r.randomRule.addBlock(2);
            Assert.Equal(2, r.randomRule.getLastBlock());
            // With 1 and 2 blocked, only 0 and 3 remain. Each number drawn is then blocked in
            // turn, so the last block becomes the second pick.
            var picks = Draw(r, 2);
            Assert.Equal(new[] { 0, 3 }, picks.OrderBy(n => n));
            Assert.Equal(picks[1], r.randomRule.getLastBlock());
            // getRandom(true) picks from the whole range and blocks nothing.
            Assert.InRange(r.getRandom(true), 0, 3);
            Assert.Equal(picks[1], r.randomRule.getLastBlock());
        }

        [Fact]
        public void SemiRandomNeverRepeatsTheLastNumberAndNeverRunsDry()
        {
            var r = Randomizer.CreateRandomizer<SemiRandom>(0, 2, false);
            var picks = Draw(r, 60);
            // No two picks in a row are equal, yet over 60 draws all three numbers appear, so this
            // rule never returns -1.
            Assert.All(picks.Zip(picks.Skip(1)), pair => Assert.NotEqual(pair.First, pair.Second));
            Assert.Equal(new[] { 0, 1, 2 }, picks.Distinct().OrderBy(n => n));
        }

        /// <summary>Two boxes of a unit each, A at x 0 and B at x 0.5 drawn over it; returns what each was told.</summary>
        static (GameObject a, GameObject b, List<string> events) TwoBoxes()
        {
            Engine.BeginScene();
            new GameObject("Main Camera").AddComponent<Camera>().transform.position = new Vector3(0, 0, -10);
            var events = new List<string>();
            GameObject Box(string name, float x, int order)
            {
                var go = new GameObject(name);
                go.transform.position = new Vector3(x, 0, 0);
                go.AddComponent<SpriteRenderer>().sortingOrder = order;
                go.AddComponent<BoxCollider2D>();
                go.AddComponent<MouseEventSystem>().MouseEvent += (target, type) => events.Add(target.name + " " + type);
                return go;
            }
            // B, at x 0.5 with sorting order 1, covers A's right half from 0 to 0.5 and is drawn
            // in front of A.
            var boxes = (Box("A", 0, 0), Box("B", 0.5f, 1), events);
            Engine.EndScene();
            Engine.Step(0.02f);
            return boxes;
        }

        static void Mouse(float x, bool pressed)
        {
            Input.mousePosition = Camera.main.WorldToScreenPoint(new Vector3(x, 0, 0));
            Input.SetMouseButton(pressed);
            Engine.Step(0.02f);
        }

        [Fact]
        public void AClickIsAPressAndReleaseOnTheSameObjectAndGoesToTheFrontmost()
        {
            var (_, _, events) = TwoBoxes();
            // At x -0.4 only A is under the mouse, so a press and then a release there give
            // MouseDown, MOUSE_UP and CLICK, in that order.
            Mouse(-0.4f, true);
            Mouse(-0.4f, false);
            Assert.Equal(new[] { "A MouseDown", "A MOUSE_UP", "A CLICK" }, events);
            Assert.Equal(MouseEventType.CLICK, MouseEventType.Clicked);
            Assert.Equal(MouseEventType.CLICK, MouseEventType.CLICK_RELEASED);

            events.Clear();
            // At 0.25 both boxes are under the mouse, and B gets all three events because its
            // sorting order is higher.
            Mouse(0.25f, true);
            Mouse(0.25f, false);
            Assert.Equal(new[] { "B MouseDown", "B MOUSE_UP", "B CLICK" }, events);
        }

        [Fact]
        public void APressReleasedOnAnotherObjectIsNoClick()
        {
            var (_, _, events) = TwoBoxes();
            Mouse(-0.4f, true);
            Mouse(0.9f, false);
            // The release at 0.9 is over B alone, so B gets MOUSE_UP but neither box gets CLICK.
            Assert.Equal(new[] { "A MouseDown", "B MOUSE_UP" }, events);
        }

        [Fact]
        public void MoveEventsComeOnlyWhenCaptured()
        {
            var (_, _, events) = TwoBoxes();
            Mouse(-0.4f, false);
            Assert.Empty(events);
            // Once this flag on the shared processor is set, each box gets ENTER when the mouse
            // reaches it and EXIT when the mouse leaves; x = 3 is outside both boxes.
            MouseEventProccessor.Instance.captureMouseMouveEvents = true;
            Mouse(-0.4f, false);
            Mouse(0.9f, false);
            Mouse(3f, false);
            Assert.Equal(new[] { "A ENTER", "A EXIT", "B ENTER", "B EXIT" }, events);
        }
    }
}
