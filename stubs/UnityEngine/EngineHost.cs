// Stand-in for the Unity engine's player loop, plus the host services the example and the tests use
// to drive it (not engine API): frames on simulated time, keys, finding objects, the screen as text.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;
using System.Text;
using UnityEngine.UI;
using UnityEngine.Video;

namespace UnityEngine
{
    public static class EngineHost
    {
        internal static readonly List<GameObject> Objects = new List<GameObject>();
        internal static readonly List<Component> Components = new List<Component>();
        internal static readonly List<Object> PendingDestroy = new List<Object>();
        internal static readonly List<AsyncOperation> PendingOperations = new List<AsyncOperation>();
        internal static readonly HashSet<string> Granted = new HashSet<string>();
        internal static HashSet<KeyCode> keys = new HashSet<KeyCode>(), pressed = new HashSet<KeyCode>();
        internal static int frame;
        internal static double now;
        internal static float delta;

        internal static event Action Resetting;
        public static Action<string> SceneBuilder;
        public static string[] BuildScenes = new string[0];
        public static List<string> Errors = new List<string>();

        public static void Reset()
        {
            foreach (GameObject g in Objects.ToArray())
                if (g.Parent == null) DestroyNow(g);
            Objects.Clear();
            Components.Clear();
            PendingDestroy.Clear();
            PendingOperations.Clear();
            Coroutine.Running.Clear();
            Granted.Clear();
            if (File.Exists(Application.GrantsFile)) Granted.UnionWith(File.ReadAllLines(Application.GrantsFile));
            keys.Clear();
            pressed.Clear();
            frame = 0;
            now = 0;
            delta = 0;
            SceneBuilder = null;
            BuildScenes = new string[0];
            SceneManager.active = "";
            SceneManager.pendingLoad = null;
            Application.targetFrameRate = -1;
            PlayerPrefs.Load();
            // Every reset seeds Random with 0, so each run draws the same sequence; Unity seeds
            // its generator differently at each start of the player.
            Random.generator = new System.Random(0);
            Errors.Clear();
            Resetting?.Invoke();
        }

        // One frame: scene operations due, Start, Update, engine components, coroutines, OnGUI,
        // then the end of the frame (WaitForEndOfFrame, destroys, a pending LoadScene).
        public static void RunFrame()
        {
            frame++;
            // Time advances by a fixed step of one over the target frame rate, or 1/60 s when none
            // is set (60 gives about 0.0167 s), whatever the wall clock did; in Unity deltaTime is
            // the measured real time of the frame, and targetFrameRate is only a rate it aims at.
            delta = 1f / (Application.targetFrameRate > 0 ? Application.targetFrameRate : 60);
            now += delta;
            (keys, pressed) = (pressed, keys);
            pressed.Clear();

            foreach (AsyncOperation op in PendingOperations.ToArray())
            {
                PendingOperations.Remove(op);
                try { op.work?.Invoke(); } catch (Exception e) { Report(e); }
                op.isDone = true;
            }
            for (int round = 0; round < 100; round++)
            {
                var due = Components.OfType<MonoBehaviour>().Where(b => b.awoken && !b.started && b.Live).ToList();
                if (due.Count == 0) break;
                foreach (MonoBehaviour b in due)
                    if (!b.started && b.Live) { b.started = true; b.Send("Start"); }
            }
            // Only Update is sent here: no FixedUpdate or LateUpdate ever reaches a behaviour,
            // while Unity sends LateUpdate every frame and FixedUpdate on each physics step.
            Each(b => b.Send("Update"));
            foreach (Component c in Components.ToArray())
                if (c is Behaviour b && !(b is MonoBehaviour) && b.Live) b.Tick();
            Coroutine.Resume(false);
            // OnGUI is sent once per frame here, whereas Unity may call it several times a frame,
            // once for each GUI event such as layout and repaint.
            Each(b => b.Send("OnGUI"));
            Coroutine.Resume(true);
            while (PendingDestroy.Count > 0)
            {
                Object[] batch = PendingDestroy.ToArray();
                PendingDestroy.Clear();
                foreach (Object o in batch) DestroyNow(o);
            }
            SceneManager.EndOfFrame();
            keys.Clear();
        }

        static void Each(Action<MonoBehaviour> message)
        {
            foreach (Component c in Components.ToArray())
                if (c is MonoBehaviour b && b.started && b.Live) message(b);
        }

        public static void Run(float seconds)
        {
            double end = now + seconds;
            while (now < end - 1e-6) RunFrame();
        }

        public static bool RunUntil(Func<bool> done, float maxSeconds)
        {
            double end = now + maxSeconds;
            while (!done())
            {
                if (now >= end - 1e-6) return false;
                RunFrame();
            }
            return true;
        }

        public static void PressKey(KeyCode key) => pressed.Add(key);

        // A path names each object; the n-th of same-named siblings is written Name#n (n from 2).
        public static GameObject Find(string path)
        {
            GameObject found = null;
            IEnumerable<GameObject> candidates = Roots();
            foreach (string part in path.Split('/'))
            {
                string[] name = part.Split('#');
                int nth = name.Length > 1 ? int.Parse(name[1]) : 1;
                found = candidates.Where(g => g.name == name[0]).Skip(nth - 1).FirstOrDefault();
                if (found == null || !found.activeSelf) return null;
                candidates = found.transform.children.Select(t => t.gameObject).ToArray();
            }
            return found;
        }

        public static bool IsVisible(GameObject go)
        {
            if (go == null || go.IsDestroyed || !go.activeInHierarchy) return false;
            for (GameObject g = go; g != null; g = g.Parent)
                if (g.GetComponent<CanvasGroup>() is CanvasGroup cg && cg.alpha <= 0) return false;
            return true;
        }

        public static void AttachBehaviour(Animator animator, StateMachineBehaviour behaviour) => animator.behaviours.Add(behaviour);

        public static string ScreenText()
        {
            var text = new StringBuilder("[scene " + SceneManager.active + "]\n");
            foreach (GameObject root in Roots()) Describe(root, root.name, text);
            return text.ToString();
        }

        static void Describe(GameObject g, string path, StringBuilder text)
        {
            if (!g.activeSelf || g.GetComponent<CanvasGroup>() is CanvasGroup cg && cg.alpha <= 0) return;
            var parts = new List<string>();
            foreach (Component c in g.components)
            {
                switch (c)
                {
                    case Text t when !string.IsNullOrEmpty(t.text): parts.Add(Quote(t.text)); break;
                    case InputField f: parts.Add("[input " + Quote(f.text) + "]"); break;
                    case Image i:
                        string fill = i.fillAmount < 1 ? " fill " + i.fillAmount.ToString("0.00", CultureInfo.InvariantCulture) : "";
                        parts.Add(i.sprite == null ? "[image none" + fill + "]"
                            : "[image " + Texture.Label(i.sprite.texture) + " " + (int)i.sprite.rect.width + "x" + (int)i.sprite.rect.height + fill + "]");
                        break;
                    case RawImage r when r.texture != null:
                        parts.Add("[raw " + Texture.Label(r.texture) + " " + r.texture.width + "x" + r.texture.height + "]"); break;
                    case Button: parts.Add("[button]"); break;
                    case VideoPlayer v when v.isPrepared:
                        parts.Add(string.Format(CultureInfo.InvariantCulture, "[video {0:0.0}/{1:0.0}s {2}]", v.time, v.length, v.isPlaying ? "playing" : "paused")); break;
                }
            }
            if (parts.Count > 0) text.Append(path).Append(' ').AppendJoin(" ", parts).Append('\n');
            var seen = new Dictionary<string, int>();
            foreach (Transform child in g.transform.children.ToArray())
            {
                string name = child.gameObject.name;
                seen[name] = seen.TryGetValue(name, out int n) ? n + 1 : 1;
                Describe(child.gameObject, path + "/" + name + (seen[name] > 1 ? "#" + seen[name] : ""), text);
            }
        }

        static string Quote(string s) => "\"" + s.Replace("\r", "").Replace("\n", "\\n") + "\"";

        static IEnumerable<GameObject> Roots() => Objects.Where(g => g.Parent == null).ToArray();

        internal static void Report(Exception e)
        {
            Console.WriteLine(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
            Errors.Add(e.GetType().Name + ": " + e.Message);
        }

        internal static void Call(MethodInfo method, object target)
        {
            try { method.Invoke(target, BindingFlags.DoNotWrapExceptions, null, null, null); }
            catch (Exception e) { Report(e); }
        }

        internal static AsyncOperation Later(Action work)
        {
            var op = new AsyncOperation { work = work };
            PendingOperations.Add(op);
            return op;
        }

        // Destroys at once: OnDisable, then OnDestroy on what was awake, children included.
        internal static void DestroyNow(Object o)
        {
            if (o == null || o.IsDestroyed) return;
            switch (o)
            {
                case GameObject g:
                    if (g.activeInHierarchy) g.Propagate(false);
                    g.transform.parentTransform?.children.Remove(g.transform);
                    g.transform.parentTransform = null;
                    Remove(g);
                    break;
                case Transform: break;
                case Component c:
                    if (c is MonoBehaviour b) { b.Sleep(); if (b.awoken) b.Send("OnDestroy"); }
                    c.gameObject.components.Remove(c);
                    Components.Remove(c);
                    c.IsDestroyed = true;
                    break;
                default: o.IsDestroyed = true; break;
            }
        }

        static void Remove(GameObject g)
        {
            foreach (Component c in g.components)
            {
                if (c is MonoBehaviour b) { Coroutine.StopAll(b); if (b.awoken) b.Send("OnDestroy"); }
                c.IsDestroyed = true;
                Components.Remove(c);
            }
            g.IsDestroyed = true;
            Objects.Remove(g);
            foreach (Transform child in g.transform.children.ToArray()) Remove(child.gameObject);
        }
    }
}
