using System;
using System.Collections;
using System.Linq;
using EduUtils.Events;
using EduUtils.GameUtil;
using UnityEngine;

namespace EduUtils.Visual
{
    /// <summary>Shows one of its frames at a time: the children given in the scene, or else its direct children.</summary>
    public class ObjectSequence : MonoBehaviour
    {
        /// <summary>The frames, in order.</summary>
        public GameObject[] children;
        int current = -1;

        public int CurrentChildIndex { get { Init(); return current; } }

        public GameObject CurrentChild => CurrentChildIndex < 0 ? null : children[current];

        void Awake() => Init();

        /// <summary>Takes the frames from the hierarchy when the scene gives none; the first active one stays shown.</summary>
        void Init()
        {
            if (current >= 0) return;
            if (children == null || children.Length == 0)
                children = transform.Cast<Transform>().Select(t => t.gameObject).ToArray();
            if (children.Length == 0) return;
            int shown = Array.FindIndex(children, f => f.activeSelf);
            setCurrentChildIndex(shown < 0 ? 0 : shown);
        }

        public void setCurrentChildIndex(int index)
        {
            if (children == null || children.Length == 0) Init();
            var next = children[index];
            current = index;
            foreach (var frame in children) if (frame != next) frame.SetActive(false);
            next.SetActive(true);
        }

        public void setRandomCurrentChildIndex()
        {
            Init();
            setCurrentChildIndex(UnityEngine.Random.Range(0, children.Length));
        }

        public T GetCurrentSavedComponent<T>() => CurrentChild.GetComponent<T>();
    }

    /// <summary>Raises ParticleSystemDone when its particle system is done, then destroys its object.</summary>
    public class ParticleSystemCleaner : ParticleSystemEvent
    {
        bool done;

        void Update()
        {
            var system = GetComponentInChildren<ParticleSystem>();
            if (done || (system != null && system.IsAlive())) return;
            done = true;
            RaiseDone();
            Destroy(gameObject);
        }
    }

    /// <summary>Pulses its scale until told to stop, then restores it.</summary>
    public class ScalePulser : MonoBehaviour
    {
        public float amount = 0.1f;
        public float speed = 2f;
        bool pulsing;
        float startedAt;
        Vector3 restScale;

        public void startPulsating()
        {
            if (pulsing) return;
            pulsing = true;
            startedAt = Time.time;
            restScale = transform.localScale;
        }

        public void endPulsating()
        {
            if (!pulsing) return;
            pulsing = false;
            transform.localScale = restScale;
        }

        void Update()
        {
            if (pulsing)
                transform.localScale = restScale * (1 + amount * Mathf.Sin((Time.time - startedAt) * speed * 2 * MathF.PI));
        }
    }

    /// <summary>A grid whose direct children are its cells, row by row.</summary>
    public class GridRep : MonoBehaviour, IEnumerable
    {
        public int columns = 1;

        public IEnumerator GetEnumerator() => transform.Cast<Transform>().Select(t => t.gameObject).GetEnumerator();

        public GridPoint getPositionOfDirectChild(GameObject child)
        {
            int index = transform.Cast<Transform>().ToList().IndexOf(child.transform);
            return new GridPoint(index / columns, index % columns);
        }
    }

    /// <summary>One row of a grid of sequences.</summary>
    [Serializable]
    public class MultiDimensionalSpriteArray
    {
        public ObjectSequence[] elements;
        public ObjectSequence this[int index] => elements[index];
    }

    public static class TransformExtension
    {
        /// <summary>Turns about z so that x points at the target.</summary>
        public static void LookAt2D(this Transform self, Transform target)
        {
            var d = target.position - self.position;
            self.rotation = Quaternion.Euler(0, 0, Mathf.Atan2(d.y, d.x) * 180 / MathF.PI);
        }

        public static GameObject[] GetChildrenAsGameObjects(this Transform self) =>
            self.Cast<Transform>().Select(t => t.gameObject).ToArray();
    }
}
