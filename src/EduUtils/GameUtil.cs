using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace EduUtils.GameUtil
{
    /// <summary>
    /// Draws whole numbers from min..max (inclusive) by the rule in randomRule. The default rule
    /// repeats no number until Reset; built with ignore = true its pool refills once it runs dry.
    /// </summary>
    public class Randomizer
    {
        public RandomRule randomRule;

        public Randomizer(int min, int max, bool ignore) : this(new RandomRule(), min, max, ignore) { }

        /// <summary>Over the indexes of the array.</summary>
        public Randomizer(Array arr, bool ignore = false) : this(0, arr.Length - 1, ignore) { }

        Randomizer(RandomRule rule, int min, int max, bool ignore)
        {
            randomRule = rule;
            rule.Init(min, max, ignore);
        }

        public static Randomizer CreateRandomizer<T>(int min, int max, bool ignore) where T : RandomRule, new() =>
            new Randomizer(new T(), min, max, ignore);

        public static Randomizer CreateRandomizer<T>(Array arr, bool ignore) where T : RandomRule, new() =>
            CreateRandomizer<T>(0, arr.Length - 1, ignore);

        /// <summary>With ignore, any number of the range, blocking nothing; else the rule's next number (-1 when dry).</summary>
        public int getRandom(bool ignore = false) =>
            ignore ? UnityEngine.Random.Range(randomRule.min, randomRule.max + 1) : randomRule.Next();
    }

    /// <summary>The default rule: a picked or added number stays blocked until Reset.</summary>
    public class RandomRule
    {
        internal int min, max;
        protected bool refill;
        protected readonly List<int> blocked = new List<int>();
        int lastBlock = -1;

        internal void Init(int min, int max, bool refill)
        {
            this.min = min;
            this.max = max;
            this.refill = refill;
        }

        protected IEnumerable<int> Free => Enumerable.Range(min, Math.Max(0, max - min + 1)).Where(n => !blocked.Contains(n));

        internal virtual int Next()
        {
            if (!hasNumbersLeft())
            {
                if (!refill) return -1;
                Reset();
            }
            var free = Free.ToList();
            int pick = free[UnityEngine.Random.Range(0, free.Count)];
            addBlock(pick);
            return pick;
        }

        public bool hasNumbersLeft() => Free.Any();

        public void addBlock(int value)
        {
            if (!blocked.Contains(value)) blocked.Add(value);
            lastBlock = value;
        }

        /// <summary>The last number picked or blocked.</summary>
        public int getLastBlock() => lastBlock;

        public void Reset() => blocked.Clear();
    }

    [Serializable]
    public struct GridPoint
    {
        public int x, y;
        public GridPoint(int x, int y) { this.x = x; this.y = y; }
    }

    /// <summary>The player's lives.</summary>
    public class LifeHUD : MonoBehaviour
    {
        public int lives = 3;

        /// <summary>Takes a life and returns how many are left.</summary>
        public int decreaseLifes() => --lives;
    }

    namespace RandomizerRules
    {
        /// <summary>Never gives the same number twice in a row and never runs dry.</summary>
        public class SemiRandom : RandomRule
        {
            internal override int Next()
            {
                var free = Free.Where(n => n != getLastBlock()).ToList();
                if (free.Count == 0) free = Free.ToList();
                if (free.Count == 0) return getLastBlock();
                int pick = free[UnityEngine.Random.Range(0, free.Count)];
                blocked.Clear();
                addBlock(pick);
                return pick;
            }
        }
    }
}
