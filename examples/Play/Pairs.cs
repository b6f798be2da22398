using System.Linq;
using EduUtils.Visual;
using UnityEngine;
using static Play.Kit;

namespace Play
{
    /// <summary>The games that pair an animal or a treat with its food.</summary>
    public static partial class Scenes
    {
        /// <summary>Foods 0-4 meat, 5-10 plants, 11-13 sweets.</summary>
        static readonly string[] foods = { "bone", "steak", "fish", "sausage", "chicken", "carrot", "apple", "lettuce", "banana", "corn", "pear", "cake", "candy", "icecream" };
        /// <summary>Kinds 0-3 eat meat.</summary>
        static readonly string[] diners = { "lion", "wolf", "bear", "cat", "rabbit", "cow", "horse", "goat" };

        /// <summary>An animal's place: a sequence over the kinds, each a sequence of its heads (0, 1 eating, 2 asking, 3 sad).</summary>
        static ObjectSequence AnimalPlace(string name, float x) =>
            Seq(name, x, 2.38f, null, true, diners, kind => Frames(kind, new[] { "eat_1", "eat_2", "asking", "sad" }.Select(h => kind.name + "_" + h).ToArray()));

        /// <summary>A food's place: a sequence over the foods, each with a collider.</summary>
        static ObjectSequence FoodPlace(string name, float x) =>
            Seq(name, x, -3, null, false, foods, food => food.AddComponent<PolygonCollider2D>());

        /// <summary>Three animal places and five food places (the meat picker holds five and does not refill); a voice names each food.</summary>
        static void AnimalDinerGame()
        {
            var game = Obj("AnimalDinerGame", sprite: false).AddComponent<global::AnimalDinerGame>();
            game.animals = Enumerable.Range(0, 3).Select(i => AnimalPlace("animal_" + i, -5 + 5 * i)).ToArray();
            game.allFood = Enumerable.Range(0, 5).Select(i => FoodPlace("food_" + i, -6 + 3 * i)).ToArray();
            game.VoicesFX = Clips(foods.Select(f => "voice_" + f).ToArray());
            game.GoodFX = Clip("good");
            game.BadFX = Clip("bad");
            game.ClickFX = Clip("click");
            game.soundButton = Obj("soundButton", 7.5f, 4, collider: true);
            game.blackImage = Screen("blackImage", new Color(0, 0, 0, 1));
            game.StarsFX = Effect("StarsFX");
            game.maxRounds = 2;
            game.maxEatIterations = 2;
            game.eatFrameRate = 0.1f;
            game.lifeHud = Lives(3);
        }

        /// <summary>Two animal places and five food places.</summary>
        static void AnimalsFoodSelector()
        {
            var game = Obj("AnimalsFoodSelector", sprite: false).AddComponent<global::AnimalsFoodSelector>();
            game.Animals = Enumerable.Range(0, 2).Select(i => AnimalPlace("animal_" + i, -3 + 6 * i)).ToArray();
            game.Food = Enumerable.Range(0, 5).Select(i => FoodPlace("food_" + i, -6 + 3 * i)).ToArray();
            game.GoodFX = Clip("good");
            game.BadFX = Clip("bad");
            game.alphaScreen = Screen("alphaScreen", Color.white);
            game.StarsFX = Effect("StarsFX");
            game.maxRounds = 5;
            game.maxEatIterations = 2;
            game.eatFrameRate = 0.1f;
        }

        static readonly string[] fruits = { "Apple", "Banana", "Cherry", "Grape", "Orange" };

        /// <summary>
        /// Four treats (frame 0 plain, then one frame per fruit, in the fruits' order) and five
        /// fruits; the voice of treat k with fruit f is voice 5k + f.
        /// </summary>
        static void KindNessBuilderGame()
        {
            var game = Obj("KindNessBuilderGame", sprite: false).AddComponent<global::KindNessBuilderGame>();
            var treats = new[] { "Cake", "Ice_cream", "Pie", "Juice" };
            game.KindnessSequence = treats.Select((t, i) =>
                Seq(t, -4.5f + 3 * i, 1.5f, null, true, new[] { t + "_plain" }.Concat(fruits.Select(f => t + "_" + f)).ToArray()).gameObject).ToArray();
            game.FruitSequence = fruits.Select((f, i) =>
            {
                var fruit = Obj(f, -6 + 3 * i, -3);
                fruit.AddComponent<PolygonCollider2D>();
                return fruit;
            }).ToArray();
            game.VoicesFX = Clips(treats.SelectMany(t => fruits.Select(f => "voice_" + t + "_" + f)).ToArray());
            game.ClickFX = Clip("click");
            game.GoodFX = Clip("good");
            game.BadFX = Clip("bad");
            game.RelistenButton = Obj("RelistenButton", 7.5f, 4, collider: true);
            game.StarsFX = Effect("StarsFX");
            game.Hand = Obj("Hand", 0, -9).transform;
            game.ToAsk = 3;
            game.lifeHud = Lives(3);
        }
    }
}
