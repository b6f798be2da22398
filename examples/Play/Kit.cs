using System;
using System.Linq;
using EduUtils.GameUtil;
using EduUtils.Visual;
using UnityEngine;

namespace Play
{
    /// <summary>Builds scene objects as a Unity scene would hold them; positions are world units, art is blank.</summary>
    static class Kit
    {
        public static GameObject Obj(string name, float x = 0, float y = 0, Transform parent = null, bool sprite = true, bool collider = false)
        {
            var go = new GameObject(name);
            go.transform.parent = parent;
            go.transform.position = new Vector3(x, y, 0);
            if (sprite) go.AddComponent<SpriteRenderer>();
            if (collider) go.AddComponent<BoxCollider2D>();
            return go;
        }

        /// <summary>An ObjectSequence whose frames are blank sprites at its position; the first is shown.</summary>
        public static ObjectSequence Seq(string name, float x, float y, Transform parent, bool collider, params string[] frames) =>
            Seq(name, x, y, parent, collider, frames, null);

        /// <summary>An ObjectSequence showing frame shown; each frame can be given more (children, components).</summary>
        public static ObjectSequence Seq(string name, float x, float y, Transform parent, bool collider, string[] frames, Action<GameObject> eachFrame, int shown = 0) =>
            Frames(Obj(name, x, y, parent, false, collider), frames, eachFrame, shown);

        /// <summary>Makes an object an ObjectSequence over new frames at its position.</summary>
        public static ObjectSequence Frames(GameObject go, string[] frames, Action<GameObject> eachFrame = null, int shown = 0)
        {
            var at = go.transform.position;
            var sequence = go.AddComponent<ObjectSequence>();
            sequence.children = frames.Select(f => Obj(f, at.x, at.y, go.transform)).ToArray();
            for (int i = 0; i < frames.Length; i++)
            {
                eachFrame?.Invoke(sequence.children[i]);
                sequence.children[i].SetActive(i == shown);
            }
            return sequence;
        }

        public static string[] Names(string prefix, int count, int from = 1) =>
            Enumerable.Range(from, count).Select(i => prefix + i).ToArray();

        /// <summary>A silent clip of the given length.</summary>
        public static AudioClip Clip(string name, float seconds = 1f) => AudioClip.Create(name, (int)(44100 * seconds), 1, 44100, false);

        public static AudioClip[] Clips(params string[] names) => names.Select(n => Clip(n)).ToArray();

        /// <summary>A particle effect prefab (an asset) that cleans itself up after its duration.</summary>
        public static ParticleSystemCleaner Effect(string name, float duration = 0.5f)
        {
            var go = Obj(name, sprite: false);
            go.AddComponent<ParticleSystem>().duration = duration;
            Engine.MarkAsset(go);
            return go.AddComponent<ParticleSystemCleaner>();
        }

        /// <summary>A cover over the whole screen, for fades.</summary>
        public static SpriteRenderer Screen(string name, Color color)
        {
            var cover = Obj(name).GetComponent<SpriteRenderer>();
            cover.color = color;
            return cover;
        }

        public static LifeHUD Lives(int lives = 3)
        {
            var hud = Obj("lives", -8, 4.5f, sprite: false).AddComponent<LifeHUD>();
            hud.lives = lives;
            return hud;
        }
    }
}
