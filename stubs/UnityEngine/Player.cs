// Stand-in for the Unity player: the frame loop (Awake, Start, Update, coroutines, Destroy), a
// SynchronizationContext on the loop's thread, and the player console, where the screen and the
// mouse are text commands on standard input.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using TMPro;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
    /// <summary>
    /// Imitates Unity's player loop over the registered GameObjects. Load awakes the active
    /// behaviours and installs a SynchronizationContext whose posted callbacks run at the start of
    /// each Frame; Start, Update, coroutines, due destroys and the quitting event then follow in
    /// that order. Settle and Wait drive frames until the work drains or the time runs out. A text
    /// console turns commands, read on a background thread, into clicks, typing, hovering and key
    /// presses on the objects it finds, then prints the objects that appeared.
    /// </summary>
    public static class Player
    {
        sealed class FrameContext : SynchronizationContext
        {
            internal readonly ConcurrentQueue<(SendOrPostCallback callback, object state)> queue = new ConcurrentQueue<(SendOrPostCallback, object)>();
            internal readonly AutoResetEvent signal = new AutoResetEvent(false);
            internal readonly int thread = Thread.CurrentThread.ManagedThreadId;
            internal int pending;

            public override void Post(SendOrPostCallback d, object state) { queue.Enqueue((d, state)); signal.Set(); }

            public override void Send(SendOrPostCallback d, object state)
            {
                if (Thread.CurrentThread.ManagedThreadId == thread) { d(state); return; }
                using (var done = new ManualResetEventSlim())
                {
                    Post(s => { try { d(s); } finally { done.Set(); } }, state);
                    done.Wait();
                }
            }

            public override void OperationStarted() => Interlocked.Increment(ref pending);
            public override void OperationCompleted() => Interlocked.Decrement(ref pending);
            public override SynchronizationContext CreateCopy() => this;
        }

        sealed class Routine
        {
            internal MonoBehaviour owner;
            internal IEnumerator routine;
            internal object waitingOn;
        }

        static long serial;
        static readonly List<GameObject> all = new List<GameObject>();
        static readonly List<GameObject> roots = new List<GameObject>();
        static readonly List<Routine> routines = new List<Routine>();
        static readonly List<(Object target, DateTime due)> doomed = new List<(Object, DateTime)>();
        static readonly List<GameObject> fresh = new List<GameObject>();
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        static FrameContext context;
        static bool loaded, quitRequested;

        /// <summary>True once Application.Quit has run the quitting handlers.</summary>
        public static bool HasQuit { get; private set; }
        /// <summary>The last address handed to Application.OpenURL.</summary>
        public static string LastOpenedUrl { get; internal set; }
        public static TextWriter Out { get; set; } = Console.Out;

        internal static long NextSerial() => Interlocked.Increment(ref serial);
        internal static void Register(GameObject g) => all.Add(g);

        /// <summary>Forgets the previous scene and its prefabs; the objects built next make the new one.</summary>
        public static void NewScene()
        {
            all.Clear(); roots.Clear(); routines.Clear(); doomed.Clear(); fresh.Clear();
            loaded = quitRequested = false;
            HasQuit = false;
            Application.ResetEvents();
            Input.held.Clear();
            EventSystem.current = null;
        }

        /// <summary>Loads the scene: its roots become the scene, every active behaviour awakes.</summary>
        public static void Load(params GameObject[] sceneRoots)
        {
            context = new FrameContext();
            SynchronizationContext.SetSynchronizationContext(context);
            roots.AddRange(sceneRoots);
            loaded = true;
            foreach (MonoBehaviour b in SceneComponents<MonoBehaviour>(false)) Awake(b);
        }

        #region Scene queries
        internal static IEnumerable<GameObject> AllObjects() => all.Where(g => !g.destroyed).ToList();

        static GameObject Root(GameObject g)
        {
            Transform t = g.transform;
            while (t.parent != null) t = t.parent;
            return t.gameObject;
        }

        static bool InScene(GameObject g) => !g.destroyed && roots.Contains(Root(g));

        internal static List<GameObject> SceneObjects(bool includeInactive)
        {
            var found = new List<GameObject>();
            void Walk(GameObject g)
            {
                if (g.destroyed || (!includeInactive && !g.activeSelf)) return;
                found.Add(g);
                foreach (Transform child in g.transform.children.ToList()) Walk(child.gameObject);
            }
            foreach (GameObject root in roots.ToList()) Walk(root);
            return found;
        }

        internal static IEnumerable<T> SceneComponents<T>(bool includeInactive) =>
            SceneObjects(includeInactive).SelectMany(g => g.components.ToList()).OfType<T>();
        #endregion

        #region Lifecycle
        internal static void Added(Component c)
        {
            if (loaded && c is MonoBehaviour b && InScene(c.gameObject) && c.gameObject.activeInHierarchy) Awake(b);
        }

        internal static void Activated(GameObject g)
        {
            if (loaded && InScene(g) && g.activeInHierarchy)
                foreach (MonoBehaviour b in g.GetComponentsInChildren<MonoBehaviour>()) Awake(b);
        }

        internal static void Instantiated(GameObject copy)
        {
            fresh.Add(copy);
            Activated(copy);
        }

        static void Awake(MonoBehaviour b)
        {
            if (b.awoken) return;
            b.awoken = true;
            Send(b, "Awake");
        }

        static void Send(MonoBehaviour b, string message)
        {
            var key = (b.GetType(), message);
            if (!messages.TryGetValue(key, out MethodInfo method))
            {
                for (Type t = b.GetType(); method == null && t != typeof(MonoBehaviour); t = t.BaseType)
                    method = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                messages[key] = method;
            }
            if (method != null) Guard(() => method.Invoke(b, null));
        }

        /// <summary>As in Unity, an exception from a script is logged, not fatal.</summary>
        static void Guard(Action action)
        {
            try { action(); }
            catch (TargetInvocationException e) when (e.InnerException != null) { Debug.LogException(e.InnerException); }
            catch (Exception e) { Debug.LogException(e); }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var r = new Routine { owner = owner, routine = routine };
            if (Step(r)) routines.Add(r);
            return new Coroutine();
        }

        static bool Step(Routine r)
        {
            if (r.owner == null || !r.owner.gameObject.activeInHierarchy) return false;
            bool more = false;
            Guard(() => more = r.routine.MoveNext());
            r.waitingOn = more ? r.routine.Current : null;
            return more;
        }

        internal static void Destroy(Object target, float seconds) =>
            doomed.Add((target, DateTime.Now.AddSeconds(seconds)));

        static void DestroyNow(Object target)
        {
            if (target == null) return;
            if (target is GameObject g)
            {
                foreach (GameObject part in g.GetComponentsInChildren<Transform>(true).Select(t => t.gameObject).ToList())
                {
                    // No OnDestroy message is sent to destroyed behaviours, unlike Unity.
                    foreach (Component c in part.components) c.destroyed = true;
                    part.destroyed = true;
                }
                g.transform.SetParent(null);
                roots.Remove(g);
            }
            else if (target is Component c)
            {
                c.destroyed = true;
                c.gameObject.components.Remove(c);
            }
        }

        internal static void RequestQuit() => quitRequested = true;

        /// <summary>One frame: posted continuations, Start, Update, coroutines, then the end of the frame.</summary>
        public static void Frame()
        {
            int count = context.queue.Count;
            while (count-- > 0 && context.queue.TryDequeue(out var item)) Guard(() => item.callback(item.state));

            List<MonoBehaviour> behaviours = SceneComponents<MonoBehaviour>(false).Where(b => b.enabled).ToList();
            foreach (MonoBehaviour b in behaviours.Where(b => !b.started && !b.destroyed))
            {
                b.started = true;
                Send(b, "Start");
            }
            // Update is the only per-frame message; LateUpdate and FixedUpdate are never sent,
            // unlike Unity.
            foreach (MonoBehaviour b in behaviours.Where(b => b.started && !b.destroyed && b.enabled && b.gameObject.activeInHierarchy))
                Send(b, "Update");

            foreach (Routine r in routines.ToList())
                if (r.waitingOn == null || (r.waitingOn is WaitUntil w && w.predicate()))
                    if (!Step(r)) routines.Remove(r);
            foreach (Routine r in routines.ToList())
                if (r.waitingOn is WaitForEndOfFrame && !Step(r)) routines.Remove(r);

            foreach (var d in doomed.Where(d => d.due <= DateTime.Now).ToList())
            {
                doomed.Remove(d);
                DestroyNow(d.target);
            }

            if (quitRequested && !HasQuit)
            {
                HasQuit = true;
                // Behaviours get no OnApplicationQuit message here, unlike Unity.
                Guard(Application.RaiseQuitting);
            }
        }

        static bool Idle => context.pending == 0 && context.queue.IsEmpty;

        /// <summary>Runs frames until no handler or continuation is pending, at most the given seconds.</summary>
        public static void Settle(double seconds = 30)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            do { Frame(); context.signal.WaitOne(10); } while (!Idle && DateTime.Now < end);
            Frame();
        }

        /// <summary>Runs frames for the given seconds.</summary>
        public static void Wait(double seconds)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (DateTime.Now < end) { Frame(); context.signal.WaitOne(15); }
            Frame();
        }
        #endregion

        #region Player console
        /// <summary>Runs the loaded scene, reading console commands while frames keep running.</summary>
        public static void Run(TextReader input)
        {
            var commands = new BlockingCollection<string>();
            new Thread(() =>
            {
                string line;
                while ((line = input.ReadLine()) != null) commands.Add(line);
                commands.Add(null);
            }) { IsBackground = true }.Start();

            Settle();
            PrintFresh();
            while (!HasQuit)
            {
                if (!commands.TryTake(out string line, 15)) { Frame(); continue; }
                if (line == null) { Settle(); RequestQuit(); Frame(); break; }
                Execute(line);
            }
            Settle(10);
        }

        /// <summary>Runs one console command, lets the work it started settle, then prints what appeared.</summary>
        public static void Execute(string line)
        {
            // The text after the name is kept as it is, spaces included.
            string[] parts = line.TrimStart().Split(new[] { ' ' }, 3);
            if (parts[0].Length == 0) return;
            string command = parts[0], argument = parts.Length > 1 && parts[1].Length > 0 ? parts[1] : null, rest = parts.Length > 2 ? parts[2] : "";
            Out.WriteLine("> " + line.Trim());
            try { Command(command, argument, rest); }
            catch (Exception e) { Debug.LogException(e); }
            Settle();
            PrintFresh();
        }

        static void Command(string command, string argument, string rest)
        {
            if (command == "quit") { Application.Quit(); return; }
            if (command == "wait") { Wait(double.Parse(argument, CultureInfo.InvariantCulture)); return; }
            if (command == "key") { Key(argument); return; }
            if (command == "show" && argument == null) { foreach (GameObject root in roots.ToList()) Print(root, 0); return; }
            if (!new[] { "show", "click", "type", "select", "set", "hover", "scroll", "inspect" }.Contains(command))
            {
                Out.WriteLine("commands: show [name], click name, type name text, select name, set name value, hover name, scroll name delta, key Keys+Keys, inspect name, wait seconds, quit");
                return;
            }
            GameObject target = Find(argument);
            if (target == null) { Out.WriteLine($"no active object named {argument}"); return; }
            switch (command)
            {
                case "show": Print(target, 0); break;
                case "click": Click(target); break;
                case "type": TypeInto(target, rest); break;
                case "select": EventSystem.current.SetSelectedGameObject(target); break;
                case "set": Set(target, rest); break;
                case "hover": Hover(target); break;
                case "scroll": Scroll(target, float.Parse(rest, CultureInfo.InvariantCulture)); break;
                case "inspect": Inspect(target); break;
            }
        }

        /// <summary>The newest active object of that name; "a/b" is b below a; "name[2]" the third of that name, in scene order.</summary>
        public static GameObject Find(string path)
        {
            string[] names = path.Split('/');
            int index = -1;
            var indexed = System.Text.RegularExpressions.Regex.Match(names.Last(), @"^(.+)\[(\d+)\]$");
            if (indexed.Success) { names[names.Length - 1] = indexed.Groups[1].Value; index = int.Parse(indexed.Groups[2].Value); }
            var found = SceneObjects(false).Where(g => g.name == names.Last() && Below(g.transform.parent, names, names.Length - 2)).ToList();
            return index >= 0 ? found.ElementAtOrDefault(index) : found.OrderBy(g => g.serial).LastOrDefault();
        }

        static bool Below(Transform t, string[] names, int index)
        {
            if (index < 0) return true;
            for (; t != null; t = t.parent)
                if (t.name == names[index]) return Below(t.parent, names, index - 1);
            return false;
        }

        static void Click(GameObject target)
        {
            Selectable selectable = target.GetComponent<Selectable>();
            if (selectable != null && (!selectable.enabled || !selectable.interactable)) { Out.WriteLine($"{target.name} is disabled"); return; }
            if (selectable != null) EventSystem.current?.SetSelectedGameObject(target);
            var data = new PointerEventData(EventSystem.current) { position = Input.mousePosition };
            Bubble<IPointerDownHandler>(target, h => h.OnPointerDown(data));
            Bubble<IPointerClickHandler>(target, h => h.OnPointerClick(data));
            target.GetComponent<Button>()?.onClick.Invoke();
            Toggle toggle = target.GetComponent<Toggle>();
            if (toggle != null && !(toggle.isOn && toggle.group != null)) toggle.isOn = !toggle.isOn;
        }

        /// <summary>The first object from the target upwards that handles the event gets it.</summary>
        static void Bubble<T>(GameObject target, Action<T> call)
        {
            for (Transform t = target.transform; t != null; t = t.parent)
            {
                T[] handlers = t.gameObject.GetComponents<T>();
                if (handlers.Length == 0) continue;
                foreach (T handler in handlers) call(handler);
                return;
            }
        }

        static void TypeInto(GameObject target, string text)
        {
            TMP_InputField field = target.GetComponent<TMP_InputField>();
            if (field == null || !field.interactable || field.readOnly) { Out.WriteLine($"{target.name} takes no typing"); return; }
            field.Type(text);
        }

        static void Set(GameObject target, string value)
        {
            if (target.TryGetComponent(out Toggle toggle)) toggle.isOn = value == "on" || value == "true" || value == "1";
            else if (target.TryGetComponent(out Slider slider)) slider.value = float.Parse(value, CultureInfo.InvariantCulture);
            else if (target.TryGetComponent(out TMP_Dropdown dropdown)) dropdown.value = int.Parse(value);
            else Out.WriteLine($"{target.name} has no toggle, slider or dropdown");
        }

        static void Hover(GameObject target)
        {
            EventSystem system = EventSystem.current;
            var before = new HashSet<GameObject>();
            for (Transform t = system.hovered != null ? system.hovered.transform : null; t != null; t = t.parent) before.Add(t.gameObject);
            system.hovered = target;
            // A made-up position taken from the object's serial, not its place on screen: serial
            // 10 gives 10 % 7 = 3, so x = 400.
            Input.mousePosition = new Vector3(100 + target.serial % 7 * 100, 100, 0);
            var data = new PointerEventData(system) { position = Input.mousePosition };
            // Only enter events are sent; the objects the pointer left get no IPointerExitHandler
            // call, unlike Unity's event system.
            for (Transform t = target.transform; t != null; t = t.parent)
                if (!before.Contains(t.gameObject))
                    foreach (IPointerEnterHandler handler in t.gameObject.GetComponents<IPointerEnterHandler>()) handler.OnPointerEnter(data);
        }

        static void Scroll(GameObject target, float delta)
        {
            var data = new PointerEventData(EventSystem.current) { position = Input.mousePosition, scrollDelta = new Vector2(0, delta) };
            Bubble<IScrollHandler>(target, h => h.OnScroll(data));
        }

        /// <summary>Holds the keys, e.g. "LeftControl+C", for one frame.</summary>
        static void Key(string keys)
        {
            foreach (string key in keys.Split('+')) Input.held.Add((KeyCode)Enum.Parse(typeof(KeyCode), key, true));
            Frame();
            Input.held.Clear();
        }

        static void PrintFresh()
        {
            var shown = fresh.Where(g => !g.destroyed && g.activeInHierarchy && InScene(g)).ToList();
            fresh.Clear();
            foreach (GameObject g in shown)
                if (!shown.Any(other => other != g && g.transform.parent != null && IsBelow(g.transform.parent, other))) Print(g, 0);
        }

        static bool IsBelow(Transform t, GameObject ancestor)
        {
            for (; t != null; t = t.parent) if (t.gameObject == ancestor) return true;
            return false;
        }

        static void Print(GameObject g, int depth)
        {
            if (!g.activeSelf || g.destroyed) return;
            Out.WriteLine(new string(' ', depth * 2) + Describe(g));
            foreach (Transform child in g.transform.children.ToList()) Print(child.gameObject, depth + 1);
        }

        /// <summary>The object's name with its text, input text, toggle state, slider value and dropdown choice.</summary>
        public static string Describe(GameObject g)
        {
            string line = g.name;
            foreach (Component c in g.components)
                switch (c)
                {
                    case TMP_InputField f: line += $" [input \"{Escape(f.text)}\"{(f.readOnly ? " readonly" : "")}{(f.interactable ? "" : " locked")}]"; break;
                    case TMP_Text t when t.enabled: line += $" \"{Escape(t.text)}\""; break;
                    case Toggle t: line += t.isOn ? " [on]" : " [off]"; break;
                    case Slider s: line += $" [= {s.value.ToString(CultureInfo.InvariantCulture)}]"; break;
                    case TMP_Dropdown d: line += $" [choice \"{(d.value < d.options.Count ? d.options[d.value].text : "")}\"]"; break;
                    case Button b when !b.enabled || !b.interactable: line += " (disabled)"; break;
                }
            return line;
        }

        static string Escape(string text) => (text ?? "").Replace("\n", "\\n");

        static void Inspect(GameObject g)
        {
            Out.WriteLine($"{g.name} (tag {g.tag}, {(g.activeSelf ? "active" : "inactive")})");
            foreach (Component c in g.components)
            {
                Out.WriteLine("  " + c.GetType().Name);
                for (Type t = c.GetType(); t != typeof(Component) && t != null; t = t.BaseType)
                {
                    const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly;
                    foreach (FieldInfo f in t.GetFields(flags)) Out.WriteLine($"    {f.Name} = {Format(f.GetValue(c))}");
                    foreach (PropertyInfo p in t.GetProperties(flags).Where(p => p.GetIndexParameters().Length == 0 && p.CanRead))
                    {
                        string value;
                        try { value = Format(p.GetValue(c)); } catch (Exception e) { value = "(" + (e.InnerException ?? e).GetType().Name + ")"; }
                        Out.WriteLine($"    {p.Name} = {value}");
                    }
                }
            }
        }

        static string Format(object value)
        {
            switch (value)
            {
                case null: return "null";
                case string s: return "\"" + Escape(s) + "\"";
                case Object o: return o == null ? "null (destroyed)" : o.name;
                case IDictionary d: return "{" + string.Join(", ", d.Keys.Cast<object>().Select(k => $"{k}: {Format(d[k])}")) + "}";
                case IEnumerable e: return "[" + string.Join(", ", e.Cast<object>().Select(Format)) + "]";
                case IFormattable f when !(value is Enum): return f.ToString(null, CultureInfo.InvariantCulture);
            }
            Type type = value.GetType();
            if (type.IsValueType && !type.IsPrimitive && !type.IsEnum && type.GetMethod("ToString", Type.EmptyTypes).DeclaringType == typeof(ValueType))
                return "{" + string.Join(", ", type.GetFields().Select(f => $"{f.Name}: {Format(f.GetValue(value))}")) + "}";
            return value.ToString();
        }
        #endregion
    }
}
