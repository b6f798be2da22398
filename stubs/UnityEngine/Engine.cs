// Stand-in for the Unity engine (UnityEngine): the frame loop that a host steps, with Unity's
// lifecycle order, coroutines, Invoke, trigger detection and end-of-frame destroys; plus Time,
// Input, Camera, Debug and Application. Nothing here is Unity's own code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>The host's handle on the engine: builds a scene, marks assets and steps frames.</summary>
    public static class Engine
    {
        internal static readonly List<GameObject> Objects = new List<GameObject>();
        static readonly List<MonoBehaviour> pendingStart = new List<MonoBehaviour>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<(MonoBehaviour owner, string method, float due)> invokes = new List<(MonoBehaviour, string, float)>();
        static readonly List<(Object obj, float due)> destroys = new List<(Object, float)>();
        static readonly HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();
        static bool building;

        internal static float time { get; private set; }
        internal static int frameCount { get; private set; }
        internal static float deltaTime { get; private set; }

        /// <summary>Empties the engine and starts building a scene: Awake and OnEnable wait for EndScene.</summary>
        public static void BeginScene()
        {
            foreach (var go in Objects)
            {
                go.destroyed = true;
                foreach (var c in go.components) c.destroyed = true;
            }
            Objects.Clear(); pendingStart.Clear(); coroutines.Clear(); invokes.Clear(); destroys.Clear(); touching.Clear();
            time = 0; frameCount = 0; deltaTime = 0;
            building = true;
        }

        /// <summary>Ends the build: Awake and OnEnable run for everything live, as Unity does after loading.</summary>
        public static void EndScene()
        {
            building = false;
            foreach (var go in Objects.Where(o => o.transform.parent == null).ToList())
                if (go.Live) Activate(go);
        }

        /// <summary>The objects of the scene that are active, parents first.</summary>
        public static IEnumerable<GameObject> LiveObjects() =>
            Objects.Where(o => o.transform.parent == null).SelectMany(o => o.Tree()).Where(o => o.Live).ToList();

        /// <summary>Marks a GameObject as a prefab asset: outside the scene, only its clones play.</summary>
        public static void MarkAsset(GameObject go) => go.isAsset = true;

        public static void Step(float dt)
        {
            frameCount++;
            deltaTime = dt;
            time += dt;
            RunStarts();
            foreach (var c in Objects.Where(o => o.Live).SelectMany(o => o.components).ToList())
            {
                if (c.destroyed || !c.gameObject.Live) continue;
                // Only Update is called each frame; FixedUpdate and LateUpdate never run in this
                // stub, while Unity calls both.
                if (c is MonoBehaviour mb) { if (mb.enabled && mb.started) Call(mb, "Update", null); }
                else c.Tick();
            }
            foreach (var co in coroutines.ToList())
                if (!co.done && co.wait != Coroutine.Wait.EndOfFrame && co.setFrame < frameCount && time >= co.resumeAt - 1e-4f) Advance(co);
            foreach (var inv in invokes.Where(i => time >= i.due - 1e-4f).ToList())
            {
                invokes.Remove(inv);
                if (!inv.owner.destroyed) Call(inv.owner, inv.method, null);
            }
            // Triggers are found after Update and the coroutines here; Unity sends
            // OnTriggerEnter2D in its physics step, before Update.
            Triggers();
            foreach (var co in coroutines.Where(c => !c.done && c.wait == Coroutine.Wait.EndOfFrame).ToList()) Advance(co);
            foreach (var d in destroys.Where(d => time >= d.due - 1e-4f).ToList())
            {
                destroys.Remove(d);
                DestroyNow(d.obj);
            }
            coroutines.RemoveAll(c => c.done);
            Input.EndFrame();
        }

        static void RunStarts()
        {
            while (true)
            {
                var ready = pendingStart.Where(b => !b.destroyed && b.gameObject.Live && b.enabled).ToList();
                if (ready.Count == 0) return;
                foreach (var b in ready)
                {
                    pendingStart.Remove(b);
                    b.started = true;
                    Call(b, "Start", null);
                }
            }
        }

        internal static void Activate(GameObject go)
        {
            if (building || !go.Live) return;
            foreach (var o in go.Tree().ToList())
                if (o.Live)
                    foreach (var c in o.components.ToList()) Wake(c);
        }

        internal static void Wake(Component c)
        {
            if (building || c.destroyed) return;
            c.OnLive();
            if (!(c is MonoBehaviour mb)) return;
            if (!mb.awoken)
            {
                mb.awoken = true;
                pendingStart.Add(mb);
                Call(mb, "Awake", null);
            }
            if (mb.enabled && !mb.destroyed) Call(mb, "OnEnable", null);
        }

        /// <summary>An object that leaves the live scene stops the coroutines of its behaviours and of those below it.</summary>
        internal static void Deactivate(GameObject go)
        {
            // No OnDisable is sent here when an object leaves the live scene; Unity sends it to
            // the enabled behaviours.
            foreach (var o in go.Tree().ToList())
                foreach (var mb in o.components.OfType<MonoBehaviour>()) StopCoroutines(mb);
        }

        internal static void Destroy(Object obj, float t)
        {
            if (obj is null) return;
            destroys.Add((obj, time + t));
        }

        static void DestroyNow(Object obj)
        {
            // Destroying sends neither OnDisable nor OnDestroy in this stub; Unity sends them to
            // the destroyed behaviours.
            if (obj.destroyed) return;
            if (obj is GameObject go)
            {
                if (go.Live) Deactivate(go);
                go.transform.DetachFromParent();
                foreach (var o in go.Tree().ToList())
                {
                    o.destroyed = true;
                    foreach (var c in o.components) c.destroyed = true;
                    Objects.Remove(o);
                }
            }
            else if (obj is Component c)
            {
                // A Transform takes its whole GameObject with it here; Unity refuses to destroy a
                // Transform and logs an error.
                if (c is Transform) { DestroyNow(c.gameObject); return; }
                if (c is MonoBehaviour mb) StopCoroutines(mb);
                c.destroyed = true;
                c.gameObject.components.Remove(c);
            }
            else obj.destroyed = true;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (!owner.gameObject.Live)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = owner, routine = routine };
            coroutines.Add(co);
            Advance(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (var co in coroutines) if (co.owner == (object)owner) co.done = true;
        }

        static void Advance(Coroutine co)
        {
            bool more;
            try { more = co.routine.MoveNext(); }
            catch (Exception e) { Debug.LogException(e); more = false; }
            if (!more) { co.done = true; return; }
            co.setFrame = frameCount;
            co.resumeAt = time;
            switch (co.routine.Current)
            {
                case WaitForSeconds w: co.wait = Coroutine.Wait.Time; co.resumeAt = time + w.seconds; break;
                case WaitForEndOfFrame _: co.wait = Coroutine.Wait.EndOfFrame; break;
                // Anything else yielded, a Coroutine included, resumes the routine next frame
                // here; Unity waits until a yielded Coroutine has finished.
                default: co.wait = Coroutine.Wait.NextFrame; break;
            }
        }

        internal static void Invoke(MonoBehaviour owner, string method, float delay) => invokes.Add((owner, method, time + delay));

        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>Calls a message method by name, private ones too; an exception is logged, as Unity does.</summary>
        internal static void Call(MonoBehaviour target, string method, object[] args)
        {
            var type = target.GetType();
            if (!methods.TryGetValue((type, method), out var info))
            {
                for (var t = type; t != null && info == null; t = t.BaseType)
                    info = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == method && m.GetParameters().Length <= 1);
                methods[(type, method)] = info;
            }
            if (info == null) return;
            try { info.Invoke(target, info.GetParameters().Length == 0 ? null : args ?? new object[] { null }); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
        }

        /// <summary>OnTriggerEnter2D to both objects when two enabled colliders, one a trigger, begin to overlap.</summary>
        static void Triggers()
        {
            var live = Objects.Where(o => o.Live).SelectMany(o => o.components).OfType<Collider2D>().Where(c => c.enabled).ToList();
            var now = new HashSet<(Collider2D, Collider2D)>();
            // No Rigidbody2D is needed here, while Unity sends trigger messages only when one of
            // the two colliders has one; OnTriggerStay2D and OnTriggerExit2D are never sent here.
            foreach (var a in live.Where(c => c.isTrigger))
                foreach (var b in live)
                {
                    if (a == b || a.gameObject == b.gameObject || (b.isTrigger && now.Contains((b, a)))) continue;
                    if (a.Overlaps(b)) now.Add((a, b));
                }
            foreach (var (a, b) in now)
            {
                if (touching.Contains((a, b)) || touching.Contains((b, a))) continue;
                foreach (var mb in a.gameObject.GetComponents<MonoBehaviour>()) Call(mb, "OnTriggerEnter2D", new object[] { b });
                foreach (var mb in b.gameObject.GetComponents<MonoBehaviour>()) Call(mb, "OnTriggerEnter2D", new object[] { a });
            }
            touching.Clear();
            touching.UnionWith(now);
        }
    }

    public sealed class Coroutine
    {
        internal enum Wait { NextFrame, Time, EndOfFrame }
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal Wait wait;
        internal int setFrame;
        internal float resumeAt;
        internal bool done;
    }

    public sealed class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame { }

    public static class Time
    {
        public static float time => Engine.time;
        public static float deltaTime => Engine.deltaTime;
    }

    /// <summary>Input for the coming frame, set by the host; button edges last one frame.</summary>
    public static class Input
    {
        static bool held, down, up;
        static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();

        public static Vector3 mousePosition { get; set; }
        /// <summary>
        /// Only button 0 ever reports a press or release here; Unity also reports buttons 1 and 2.
        /// </summary>
        public static bool GetMouseButtonDown(int button) => button == 0 && down;
        public static bool GetMouseButtonUp(int button) => button == 0 && up;
        public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);

        /// <summary>Host: presses or releases mouse button 0 for the coming frame.</summary>
        public static void SetMouseButton(bool pressed)
        {
            if (pressed && !held) down = true;
            if (!pressed && held) up = true;
            held = pressed;
        }

        /// <summary>Host: a key goes down in the coming frame.</summary>
        public static void PressKey(KeyCode key) => keysDown.Add(key);

        internal static void EndFrame() { down = up = false; keysDown.Clear(); }
    }

    /// <summary>An orthographic camera over a fixed 1600 x 900 screen.</summary>
    public class Camera : Behaviour
    {
        const float orthographicSize = 5f;
        public int pixelWidth => 1600;
        public int pixelHeight => 900;

        /// <summary>
        /// Any camera on a live object will do here, enabled or not and whatever its tag; Unity's
        /// main is the first enabled camera tagged MainCamera.
        /// </summary>
        public static Camera main => Engine.Objects.Where(o => o.Live).Select(o => o.GetComponent<Camera>()).FirstOrDefault(c => c != null);

        float halfWidth => orthographicSize * pixelWidth / pixelHeight;

        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            var c = transform.position;
            return new Vector3(c.x + (p.x / pixelWidth - 0.5f) * 2 * halfWidth, c.y + (p.y / pixelHeight - 0.5f) * 2 * orthographicSize, c.z + p.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 w)
        {
            var c = transform.position;
            return new Vector3(((w.x - c.x) / (2 * halfWidth) + 0.5f) * pixelWidth, ((w.y - c.y) / (2 * orthographicSize) + 0.5f) * pixelHeight, w.z - c.z);
        }
    }

    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        internal static void Raise(string message, string trace, LogType type) => logMessageReceived?.Invoke(message, trace, type);

        /// <summary>Settable by the host; by default a folder under the system's temporary path.</summary>
        public static string persistentDataPath { get; set; } = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "persistent");
    }

    /// <summary>Prints a line and raises Application.logMessageReceived.</summary>
    public static class Debug
    {
        public static void Log(object message) => Write(message, "", LogType.Log);
        public static void LogError(object message) => Write(message, "", LogType.Error);
        public static void LogException(Exception e) => Write(e.GetType().Name + ": " + e.Message, e.StackTrace ?? "", LogType.Exception);

        static void Write(object message, string trace, LogType type)
        {
            string text = message?.ToString() ?? "Null";
            Console.WriteLine(type == LogType.Log ? text : type + ": " + text);
            if (type == LogType.Exception) Console.WriteLine(trace);
            Application.Raise(text, trace, type);
        }
    }
}
