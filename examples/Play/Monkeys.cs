/*
 * Builds the monkey-hitting scene out of three parts. The first is an inactive holder carrying the
 * HitTheMonkey game, its five monkeys and its progress bar. The second is an inactive number frame
 * with two inactive button sets. The third is the level selector, which is handed both the holder
 * and the frame. The local Buttons function builds each button set as one-frame sequences under
 * the frame.
 */
using System.Linq;
using EduUtils.Events;
using EduUtils.Interface;
using EduUtils.Visual;
using UnityEngine;
using static Play.Kit;

namespace Play
{
    public static partial class Scenes
    {
        /// <summary>
        /// The level selector first (0: five buttons, 1: ten); it wakes the inactive holder of
        /// HitTheMonkey, whose monkeys hide in bushes or hang from lianas above the screen. Every
        /// quarter of monkeysToClick the inactive cocos frame asks for a number.
        /// </summary>
        static void HitTheMonkey()
        {
            var holder = Obj("HitTheMonkey", sprite: false);
            // Made inactive before the game is added, so the game and every monkey under it wait
            // until the holder is activated.
            holder.SetActive(false);
            var game = holder.AddComponent<global::HitTheMonkey>();
            game.monkeysToClick = 8;
            game.clickFx = Clip("click");
            game.puff = Effect("puff");
            game.progressBar = Obj("progressBar", 0, 4.5f, holder.transform).AddComponent<ScalingBar>();
            // Three bush monkeys at x -2, 2 and 6 along y -4; each animator has a half-second
            // hat-falling state carrying TriggerDone and an idle state.
            var bushMonkeys = Enumerable.Range(1, 3).Select(i =>
            {
                var monkey = Obj("bush_monkey_" + i, -6 + 4 * i, -4, holder.transform, collider: true);
                var animator = monkey.AddComponent<Animator>();
                animator.AddState("maimuta_hat_falling", 0.5f, "TriggerDone");
                animator.AddState("maimuta_idle", 1f);
                var bush = monkey.AddComponent<BushMonkey>();
                bush.monkeyAnimator = animator;
                bush.animEvent = monkey.AddComponent<ArbitraryEvent>();
                monkey.SetActive(false);
                return (WhackAMoleMonkey)bush;
            });
            // Lianas hang at x -3 and 3, y 8.1, each with its monkey as a child 2 units lower, so
            // moving a liana carries its monkey.
            var lianaMonkeys = Enumerable.Range(1, 2).Select(i =>
            {
                var liana = Obj("liana_" + i, -9 + 6 * i, 8.1f, holder.transform);
                return (WhackAMoleMonkey)Obj("liana_monkey_" + i, -9 + 6 * i, 6.1f, liana.transform, collider: true).AddComponent<LianaMonkey>();
            });
            // The Select calls are deferred; this ToArray is what creates the monkeys, three bush
            // ones then two liana ones.
            game.monkeys = bushMonkeys.Concat(lianaMonkeys).ToArray();

            game.cocosFrame = Obj("cocosFrame", 0, 0);
            game.cocosFrame.SetActive(false);
            var frame = game.cocosFrame.AddComponent<CocosNumberFrame>();
            frame.lifeHud = Lives(3);
            frame.numbersVoicesFx = Clips(Names("number_", 10));
            frame.goodFx = Clip("good");
            frame.badFx = Clip("bad");
            frame.soundButton = Obj("soundButton", 0, 2, game.cocosFrame.transform, collider: true);
            GameObject Buttons(string name, int count)
            {
                var set = Obj(name, 0, 0, game.cocosFrame.transform, sprite: false);
                // Button n sits at x -5.5 + n, so 1 at -4.5 and 10 at 4.5, and is a sequence whose
                // one frame is named by its number.
                for (int n = 1; n <= count; n++) Seq("button_" + n, -5.5f + n, -1.5f, set.transform, true, n.ToString());
                set.SetActive(false);
                return set;
            }
            frame.fiveButtons = Buttons("fiveButtons", 5);
            frame.tenButtons = Buttons("tenButtons", 10);

            var selector = Obj("levelSelector", sprite: false).AddComponent<HitTheMibkeyLevelSelector>();
            selector.levels = new[] { Obj("level_5", -3, 0, selector.transform, collider: true), Obj("level_10", 3, 0, selector.transform, collider: true) };
            selector.mainScriptHolder = holder;
            selector.frame = frame;
        }
    }
}
