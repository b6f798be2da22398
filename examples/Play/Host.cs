using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using EduUtils.GameUtil;
using EduUtils.Visual;
using UnityEngine;

namespace Play
{
    /// <summary>
    /// Does the part of Unity's player that the stand-in leaves out: builds a scene, steps the frame
    /// loop and turns typed commands into the engine's input.
    /// </summary>
    public class Host
    {
        public const float FrameTime = 1 / 30f;
        static Host current;
        readonly TextWriter output;

        /// <summary>Every Debug line and every sound started ("sound: NAME"), in order.</summary>
        public readonly List<string> Log = new List<string>();
        /// <summary>Errors and exceptions logged while playing.</summary>
        public readonly List<string> Errors = new List<string>();

        Host(TextWriter output) { this.output = output; }

        /// <summary>The game's end as die logged it ("Game over: GOOD" or "BAD"), or null while it goes on.</summary>
        public string Ending => Log.LastOrDefault(l => l.StartsWith("Game over"));

        public static Host Load(string scene, int seed, TextWriter output)
        {
            if (current != null)
            {
                Application.logMessageReceived -= current.OnLog;
                AudioSource.Started -= current.OnSound;
            }
            current = new Host(output);
            Application.logMessageReceived += current.OnLog;
            AudioSource.Started += current.OnSound;
            UnityEngine.Random.InitState(seed);
            Engine.BeginScene();
            var camera = new GameObject("Main Camera");
            camera.transform.position = new Vector3(0, 0, -10);
            camera.AddComponent<Camera>();
            Scenes.All[scene]();
            Engine.EndScene();
            Input.mousePosition = new Vector3(-1, -1, 0);
            current.Wait(FrameTime);
            return current;
        }

        void OnLog(string message, string trace, LogType type)
        {
            Log.Add(message);
            if (type == LogType.Error || type == LogType.Exception) Errors.Add(message);
        }

        void OnSound(AudioSource source)
        {
            string line = "sound: " + source.clip.name;
            Log.Add(line);
            output.WriteLine(line);
        }

        public void Command(string line)
        {
            var parts = line.Trim().Split(' ', 2);
            string arg = parts.Length > 1 ? parts[1].Trim() : "";
            switch (parts[0])
            {
                case "": break;
                case "look": Look(); break;
                case "click": Click(arg); break;
                case "hover": Hover(arg); break;
                case "key":
                    if (Enum.TryParse(arg, out KeyCode key)) { Input.PressKey(key); Wait(FrameTime); }
                    else output.WriteLine("no key " + arg);
                    break;
                case "wait":
                    if (float.TryParse(arg, NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds)) Wait(seconds);
                    else output.WriteLine("wait takes seconds, e.g. wait 1.5");
                    break;
                default:
                    output.WriteLine("commands: look, click NAME, hover [NAME], key KEYCODE, wait SECONDS, quit");
                    break;
            }
        }

        public void Wait(float seconds)
        {
            for (int frames = Math.Max(1, (int)Math.Round(seconds / FrameTime)); frames > 0; frames--)
                Engine.Step(FrameTime);
        }

        /// <summary>Presses and releases the mouse over the named active object, as a player does.</summary>
        public bool Click(string name)
        {
            if (!Point(name)) return false;
            Input.SetMouseButton(true);
            Engine.Step(FrameTime);
            Input.SetMouseButton(false);
            Engine.Step(FrameTime);
            return true;
        }

        /// <summary>Moves the pointer over the named active object, or off everything without a name.</summary>
        public bool Hover(string name)
        {
            if (name == "") Input.mousePosition = new Vector3(-1, -1, 0);
            else if (!Point(name)) return false;
            Engine.Step(FrameTime);
            return true;
        }

        bool Point(string name)
        {
            var target = Find(name);
            if (target == null)
            {
                output.WriteLine("no active object named " + name);
                return false;
            }
            Input.mousePosition = Camera.main.WorldToScreenPoint(target.transform.position);
            return true;
        }

        /// <summary>The named active object, one with a collider first; "ANCESTOR/NAME" picks one below that ancestor.</summary>
        public GameObject Find(string name)
        {
            var path = name.Split('/');
            var named = Engine.LiveObjects().Where(o => o.name == path[^1] && (path.Length == 1 || Below(o, path[0]))).ToList();
            return named.FirstOrDefault(o => o.GetComponent<Collider2D>() != null) ?? named.FirstOrDefault();
        }

        static bool Below(GameObject go, string ancestor)
        {
            for (var t = go.transform.parent; t != null; t = t.parent)
                if (t.gameObject.name == ancestor) return true;
            return false;
        }

        /// <summary>What a player would see: the active objects with a look, a collider or lives; a renderer turned off shows as hidden.</summary>
        public void Look()
        {
            foreach (var go in Engine.LiveObjects())
            {
                var sprite = go.GetComponent<SpriteRenderer>();
                var sequence = go.GetComponent<ObjectSequence>();
                var lives = go.GetComponent<LifeHUD>();
                if (sprite == null && sequence == null && lives == null && go.GetComponent<Collider2D>() == null) continue;
                var p = go.transform.position;
                string line = string.Format(CultureInfo.InvariantCulture, "{0} ({1:0.0}, {2:0.0})", go.name, p.x, p.y);
                if (sequence != null && sequence.CurrentChild != null) line += " shows " + sequence.CurrentChild.name;
                if (sprite != null && !sprite.enabled) line += " hidden";
                else if (sprite != null && sprite.color.a < 0.995f) line += string.Format(CultureInfo.InvariantCulture, " alpha {0:0.00}", sprite.color.a);
                if (lives != null) line += " lives " + lives.lives;
                output.WriteLine(line);
            }
        }
    }
}
