using UnityEngine;

namespace EduUtils.Interface
{
    /// <summary>The base of every game: die ends it, good or bad.</summary>
    public class MainGameScript : MonoBehaviour
    {
        public bool gameIsDead;

        /// <param name="endType">0 for a bad end, 1 for a good one.</param>
        public void die(int endType)
        {
            gameIsDead = true;
            Debug.Log("Game over: " + (endType == 1 ? "GOOD" : "BAD"));
        }
    }

    /// <summary>Shows a percentage as its x scale.</summary>
    public class ScalingBar : MonoBehaviour
    {
        public float precentage;
        float fullWidth = -1;

        public static float calculatePrecentage(int current, int total) => total == 0 ? 0 : current * 100f / total;

        void Update()
        {
            if (fullWidth < 0) fullWidth = transform.localScale.x;
            var scale = transform.localScale;
            transform.localScale = new Vector3(fullWidth * precentage / 100f, scale.y, scale.z);
        }
    }
}

namespace EduUtils.Interface.VirtualRevista.Areas.Internal
{
    public enum Side { Left, Right }

    /// <summary>An area drawn on one side of a book's spread.</summary>
    public class DrawnArea
    {
        public Side Side;
    }

    /// <summary>Names the drawn areas of a book's pages.</summary>
    public abstract class AbstractMetadataGenerator : ScriptableObject
    {
        public abstract string Generate(DrawnArea area, int leftPageNumber, int indexOnPage);
        public abstract void Reset();
    }
}

namespace EduSoft.GameEngine.Core
{
    public enum EndGameTypes { BAD_END = 0, GOOD_END = 1 }
}
