// Stand-in for the Unity engine (UnityEngine): renderers, sprites, colliders, audio, animator,
// particle systems and resources, doing only what this project's code needs. Nothing is drawn.
// Nothing here is Unity's own code.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public class Renderer : Component
    {
        [SerializeField] bool m_Enabled = true;
        [SerializeField] string m_SortingLayerName = "Default";
        [SerializeField] int m_SortingOrder;
        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
        public string sortingLayerName { get => m_SortingLayerName; set => m_SortingLayerName = value; }
        public int sortingOrder { get => m_SortingOrder; set => m_SortingOrder = value; }
        /// <summary>
        /// Base renderers give an empty box at the transform's position in this stub; Unity's
        /// bounds enclose what the renderer draws.
        /// </summary>
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
    }

    public class SpriteRenderer : Renderer
    {
        [SerializeField] Sprite m_Sprite;
        [SerializeField] Color m_Color = Color.white;
        [SerializeField] bool m_FlipX, m_FlipY;
        public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
        public Color color { get => m_Color; set => m_Color = value; }
        public bool flipX { get => m_FlipX; set => m_FlipX = value; }
        public bool flipY { get => m_FlipY; set => m_FlipY = value; }
        /// <summary>The sprite's size at 100 pixels a unit, times the scale; none without a sprite.</summary>
        public override Bounds bounds => new Bounds(transform.position,
            sprite == null ? Vector3.zero : Vector3.Scale(new Vector3(sprite.rect.width / 100f, sprite.rect.height / 100f, 0), transform.lossyScale));
    }

    public class Texture2D : Object
    {
        public int width { get; }
        public int height { get; }
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }

    public class Sprite : Object
    {
        public Rect rect { get; private set; }

        /// <summary>Refuses (logs an error, gives null) a rect that is not inside the texture.</summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            if (texture == null || rect.x < 0 || rect.y < 0 || rect.x + rect.width > texture.width || rect.y + rect.height > texture.height)
            {
                Debug.LogError("Could not create sprite: the rect lies outside the texture.");
                return null;
            }
            // This stub's sprite keeps neither the pivot nor the texture, unlike Unity's, which
            // keeps both.
            return new Sprite { rect = rect };
        }
    }

    /// <summary>Loads PNG files from the Resources folder beside the program (size from the header).</summary>
    public static class Resources
    {
        public static T Load<T>(string path) where T : Object
        {
            var file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".png");
            // Any type other than Texture2D gives null here; Unity loads assets of any type from
            // Resources.
            if (typeof(T) != typeof(Texture2D) || !File.Exists(file)) return null;
            var b = File.ReadAllBytes(file);
            int Int(int at) => (b[at] << 24) | (b[at + 1] << 16) | (b[at + 2] << 8) | b[at + 3];
            // Only the size is read; the texture holds no pixels here, unlike a Unity texture.
            return new Texture2D(Int(16), Int(20)) { name = Path.GetFileName(path) } as T;
        }
    }

    public abstract class Collider2D : Behaviour
    {
        public bool isTrigger;

        internal abstract Vector2[] LocalShape();

        internal Vector2[] WorldShape() =>
            LocalShape().Select(p => (Vector2)transform.TransformPoint(p)).ToArray();

        public bool OverlapPoint(Vector2 point) => enabled && gameObject.Live && Inside(WorldShape(), point);

        public bool IsTouching(Collider2D collider) =>
            collider != null && enabled && collider.enabled && gameObject.Live && collider.gameObject.Live && Overlaps(collider);

        internal bool Overlaps(Collider2D other)
        {
            Vector2[] a = WorldShape(), b = other.WorldShape();
            return a.Any(p => Inside(b, p)) || b.Any(p => Inside(a, p)) || Crossing(a, b);
        }

        static bool Inside(Vector2[] poly, Vector2 p)
        {
            bool inside = false;
            for (int i = 0, j = poly.Length - 1; i < poly.Length; j = i++)
                if ((poly[i].y > p.y) != (poly[j].y > p.y) &&
                    p.x < (poly[j].x - poly[i].x) * (p.y - poly[i].y) / (poly[j].y - poly[i].y) + poly[i].x)
                    inside = !inside;
            return inside;
        }

        static bool Crossing(Vector2[] a, Vector2[] b)
        {
            for (int i = 0; i < a.Length; i++)
                for (int j = 0; j < b.Length; j++)
                    if (Cross(a[i], a[(i + 1) % a.Length], b[j], b[(j + 1) % b.Length])) return true;
            return false;
        }

        static bool Cross(Vector2 p1, Vector2 p2, Vector2 q1, Vector2 q2)
        {
            float Side(Vector2 a, Vector2 b, Vector2 c) => (b.x - a.x) * (c.y - a.y) - (b.y - a.y) * (c.x - a.x);
            return Side(p1, p2, q1) * Side(p1, p2, q2) < 0 && Side(q1, q2, p1) * Side(q1, q2, p2) < 0;
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1, 1);
        internal override Vector2[] LocalShape() => new[]
        {
            new Vector2(-size.x / 2, -size.y / 2), new Vector2(size.x / 2, -size.y / 2),
            new Vector2(size.x / 2, size.y / 2), new Vector2(-size.x / 2, size.y / 2),
        };
    }

    public class PolygonCollider2D : Collider2D
    {
        public Vector2[] points = { new Vector2(-0.5f, -0.5f), new Vector2(0.5f, -0.5f), new Vector2(0.5f, 0.5f), new Vector2(-0.5f, 0.5f) };
        internal override Vector2[] LocalShape() => points;
    }

    public class AudioClip : Object
    {
        public int samples { get; private set; }
        public int channels { get; private set; }
        public int frequency { get; private set; }
        public float length => frequency == 0 ? 0 : (float)samples / frequency;

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency };
    }

    /// <summary>Plays a clip for its length in game time; nothing is heard.</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        float startedAt = float.NegativeInfinity;

        /// <summary>Raised for every clip that starts, so a host can show it.</summary>
        public static event Action<AudioSource> Started;

        public bool isPlaying => clip != null && Engine.time < startedAt + clip.length;

        public void Play()
        {
            startedAt = Engine.time;
            Started?.Invoke(this);
        }

        public void Stop() => startedAt = float.NegativeInfinity;
    }

    /// <summary>
    /// Plays named states. A state that the host gives a length and an event sends that method
    /// name to its object once the length has passed, as an animation event does.
    /// </summary>
    public class Animator : Behaviour
    {
        [Serializable]
        public class State
        {
            public string name;
            public float length;
            public string eventMethod;
        }

        [SerializeField] List<State> states = new List<State>();
        State current;
        float playedAt;
        bool eventSent;

        public void AddState(string name, float length, string eventMethod = null) =>
            states.Add(new State { name = name, length = length, eventMethod = eventMethod });

        public void Play(string stateName) => Play(stateName, -1);
        /// <summary>
        /// The layer is ignored here, while Unity plays the state on the given layer; an unknown
        /// name leaves no current state, so no event follows.
        /// </summary>
        public void Play(string stateName, int layer)
        {
            current = states.FirstOrDefault(s => s.name == stateName);
            playedAt = Engine.time;
            eventSent = false;
        }

        internal override void Tick()
        {
            if (!enabled || current?.eventMethod == null || eventSent || Engine.time < playedAt + current.length - 1e-4f) return;
            eventSent = true;
            gameObject.SendMessage(current.eventMethod);
        }
    }

    /// <summary>Alive for its duration (set by the host) after its object becomes live.</summary>
    public class ParticleSystem : Component
    {
        public float duration = 1f;
        float startedAt;
        internal override void OnLive() => startedAt = Engine.time;
        /// <summary>
        /// IsAlive only compares the time with duration here; Unity's stays true while particles
        /// remain or the system loops, and by default checks child systems too.
        /// </summary>
        public bool IsAlive() => gameObject.Live && Engine.time < startedAt + duration;
    }
}
