// Stand-in for the Unity engine: the player loop. This is the host's part: the example program
// and the tests drive the frames with Frame/Run and clear the world with Reset.
// Order of one Frame: clock, due Invokes, timed Destroys, due WaitForSeconds, Start of components
// not yet started (components added during Start are started in the same phase; components added
// during Update or later are started in the next frame), Update, coroutines waiting a frame or a
// CustomYieldInstruction (WWW), LateUpdate, WaitForEndOfFrame coroutines, pending Destroys, a pending
// Application.LoadLevel, then the frame's Input is cleared.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineLoop
    {
        private sealed class InvokeEntry
        {
            public MonoBehaviour Owner;
            public string Method;
            public float Time;
            public float Rate;
        }

        private static readonly List<GameObject> _objects = new List<GameObject>();
        private static readonly List<Component> _pendingStart = new List<Component>();
        private static readonly List<Coroutine> _coroutines = new List<Coroutine>();
        private static readonly List<InvokeEntry> _invokes = new List<InvokeEntry>();
        private static readonly List<Object> _pendingDestroy = new List<Object>();
        private static readonly List<KeyValuePair<Object, float>> _timedDestroy = new List<KeyValuePair<Object, float>>();
        private static readonly Dictionary<string, MethodInfo> _methods = new Dictionary<string, MethodInfo>();
        private static string _pendingLevel;
        private static bool _inFrame;
        private static bool _inEndOfFrame;

        // Raised after Application.LoadLevel has destroyed the old scene; the host builds the new one.
        public static event Action<string> LevelLoaded;

        // Exceptions thrown by engine-called messages, Invokes and coroutines (Unity logs and goes on).
        public static readonly List<Exception> Exceptions = new List<Exception>();

        public static bool QuitRequested { get; internal set; }

        public static string LastOpenedUrl { get; internal set; }

        // True while Reset or a level load destroys the objects (singletons must not respawn then).
        public static bool Resetting { get; private set; }

        public static void Run(float seconds, float step = 1f / 60f)
        {
            int frames = Math.Max(1, (int)Math.Round(seconds / step));
            for (int i = 0; i < frames; i++)
            {
                Frame(step);
            }
        }

        public static void Frame(float seconds = 1f / 60f)
        {
            if (_inFrame)
            {
                throw new InvalidOperationException("EngineLoop.Frame called from inside a frame");
            }
            _inFrame = true;
            try
            {
                Time.Advance(seconds);
                RunInvokes();
                List<KeyValuePair<Object, float>> due = _timedDestroy.Where(p => p.Value <= Time.time).ToList();
                _timedDestroy.RemoveAll(p => p.Value <= Time.time);
                foreach (KeyValuePair<Object, float> pair in due)
                {
                    Object.Destroy(pair.Key);
                }
                // Coroutines waiting on WaitForSeconds resume here, before Start and Update; in
                // Unity's order they resume after all Update calls, alongside yield null.
                Resume(c => c._wait == Coroutine.Wait.Time && Time.time >= c._waitTime);
                RunStarts();
                SendToAll("Update");
                Resume(c => (c._wait == Coroutine.Wait.Frame && Time.frameCount >= c._waitFrame)
                    || (c._wait == Coroutine.Wait.Custom && !c._waitCustom.keepWaiting));
                SendToAll("LateUpdate");
                _inEndOfFrame = true;
                // Nothing is rendered here, so end-of-frame coroutines resume straight after
                // LateUpdate; in Unity they resume once the frame has been rendered.
                Resume(c => c._wait == Coroutine.Wait.EndOfFrame && Time.frameCount >= c._waitFrame);
                _inEndOfFrame = false;
                while (_pendingDestroy.Count > 0)
                {
                    Object[] batch = _pendingDestroy.ToArray();
                    _pendingDestroy.Clear();
                    foreach (Object o in batch)
                    {
                        DestroyNow(o);
                    }
                }
                if (_pendingLevel != null)
                {
                    string level = _pendingLevel;
                    _pendingLevel = null;
                    DoLoadLevel(level);
                }
            }
            finally
            {
                _inFrame = false;
                _inEndOfFrame = false;
                Input.EndFrame();
            }
        }

        public static void Reset()
        {
            DestroyRoots(go => true);
            _objects.Clear();
            _pendingStart.Clear();
            _coroutines.Clear();
            _invokes.Clear();
            _pendingDestroy.Clear();
            _timedDestroy.Clear();
            _pendingLevel = null;
            _inFrame = false;
            LevelLoaded = null;
            Exceptions.Clear();
            QuitRequested = false;
            LastOpenedUrl = null;
            Time.Reset();
            PlayerPrefs.DeleteAll();
            Input.Reset();
            Screen.Reset();
            Application.Reset();
            // Reseeding with a fixed 0 makes every run after Reset repeat the same random
            // sequence; Unity seeds Random differently on each launch.
            Random.InitState(0);
        }

        // ---- objects ----

        internal static void Register(GameObject go)
        {
            _objects.Add(go);
        }

        internal static List<Object> FindAll(Type type, bool firstOnly)
        {
            List<Object> found = new List<Object>();
            foreach (GameObject go in _objects)
            {
                if (go._destroyed || !go.activeInHierarchy)
                {
                    continue;
                }
                if (type.IsInstanceOfType(go))
                {
                    found.Add(go);
                }
                foreach (Component c in go._components)
                {
                    if (!c._destroyed && type.IsInstanceOfType(c))
                    {
                        found.Add(c);
                    }
                }
                if (firstOnly && found.Count > 0)
                {
                    break;
                }
            }
            return found;
        }

        internal static void ComponentAdded(Component c)
        {
            if (c._gameObject.activeInHierarchy)
            {
                Awake(c);
                if (c.IsEnabled && !c._destroyed)
                {
                    Send(c, "OnEnable");
                }
            }
            if (c is MonoBehaviour && !c._destroyed)
            {
                _pendingStart.Add(c);
            }
        }

        internal static void Awake(Component c)
        {
            if (!c._awoken)
            {
                c._awoken = true;
                Send(c, "Awake");
            }
        }

        // Runs a change of activeSelf or parent, then sends OnEnable/OnDisable where activeInHierarchy changed.
        internal static void ChangeHierarchy(GameObject root, Action change)
        {
            List<GameObject> tree = Subtree(root);
            bool[] before = tree.Select(g => g.activeInHierarchy).ToArray();
            change();
            for (int i = 0; i < tree.Count; i++)
            {
                GameObject go = tree[i];
                if (go._destroyed || before[i] == go.activeInHierarchy)
                {
                    continue;
                }
                foreach (Component c in go._components.ToArray())
                {
                    if (c._destroyed)
                    {
                        continue;
                    }
                    if (!before[i])
                    {
                        Awake(c);
                    }
                    if (c.IsEnabled && !c._destroyed)
                    {
                        Send(c, before[i] ? "OnDisable" : "OnEnable");
                    }
                    if (before[i])
                    {
                        StopCoroutines(c, co => true);
                    }
                }
            }
        }

        private static List<GameObject> Subtree(GameObject root)
        {
            List<GameObject> list = new List<GameObject> { root };
            for (int i = 0; i < list.Count; i++)
            {
                list.AddRange(list[i].transform._children.Select(t => t.gameObject));
            }
            return list;
        }

        internal static void ScheduleDestroy(Object o, float t)
        {
            if (t > 0f)
            {
                _timedDestroy.Add(new KeyValuePair<Object, float>(o, Time.time + t));
            }
            else if (!o._destroyPending)
            {
                o._destroyPending = true;
                _pendingDestroy.Add(o);
            }
        }

        internal static void DestroyNow(Object o)
        {
            if (o == null)
            {
                return;
            }
            if (o is Transform)
            {
                Debug.LogError("Destroying the Transform component is not permitted; destroy the GameObject instead.");
                return;
            }
            if (o is Component c)
            {
                DestroyComponent(c, c._gameObject.activeInHierarchy);
                return;
            }
            if (!(o is GameObject root))
            {
                o._destroyed = true;
                return;
            }
            List<GameObject> tree = Subtree(root);
            bool[] active = tree.Select(g => g.activeInHierarchy).ToArray();
            for (int i = 0; i < tree.Count; i++)
            {
                foreach (Component comp in tree[i]._components.ToArray())
                {
                    if (active[i] && comp.IsEnabled && comp._awoken && !comp._destroyed)
                    {
                        Send(comp, "OnDisable");
                    }
                    StopCoroutines(comp, co => true);
                    CancelInvokes(comp, null);
                }
            }
            // As in Unity, each component of the tree gets OnDestroy while its siblings are still there.
            foreach (GameObject go in tree)
            {
                foreach (Component comp in go._components.ToArray())
                {
                    if (comp._awoken && !comp._destroyed && !(comp is Transform))
                    {
                        comp._awoken = false;
                        Send(comp, "OnDestroy");
                    }
                }
            }
            foreach (GameObject go in tree)
            {
                foreach (Component comp in go._components.ToArray())
                {
                    DestroyComponent(comp, false);
                }
                _objects.RemoveAll(g => ReferenceEquals(g, go));
                go.transform._destroyed = true;
                go._destroyed = true;
            }
            root.transform.parent?._children.RemoveAll(t => ReferenceEquals(t, root.transform));
        }

        private static void DestroyComponent(Component c, bool sendDisable)
        {
            if (c._destroyed)
            {
                return;
            }
            if (sendDisable && c.IsEnabled && c._awoken)
            {
                Send(c, "OnDisable");
            }
            StopCoroutines(c, co => true);
            CancelInvokes(c, null);
            if (c._awoken)
            {
                Send(c, "OnDestroy");
            }
            _pendingStart.RemoveAll(p => ReferenceEquals(p, c));
            if (!(c is Transform))
            {
                c._gameObject._components.RemoveAll(p => ReferenceEquals(p, c));
                c._destroyed = true;
            }
        }

        internal static Object Clone(Object original)
        {
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
            {
                return original.ShallowCopy();
            }
            Dictionary<object, object> map = new Dictionary<object, object>();
            GameObject clone = CloneTree(source, null, map);
            clone.name = source.name + "(Clone)";
            clone.transform.position = source.transform.position;
            clone.transform.rotation = source.transform.rotation;
            foreach (KeyValuePair<object, object> pair in map.ToList())
            {
                if (pair.Key is Component && !(pair.Key is Transform))
                {
                    CopyFields(pair.Key, pair.Value, map);
                }
            }
            foreach (GameObject go in Subtree(clone))
            {
                foreach (Component c in go._components.ToArray())
                {
                    if (!(c is Transform))
                    {
                        ComponentAdded(c);
                    }
                }
            }
            return (Object)map[original];
        }

        private static GameObject CloneTree(GameObject source, Transform parent, Dictionary<object, object> map)
        {
            GameObject go = new GameObject(source.name);
            go._activeSelf = source._activeSelf;
            go.tag = source.tag;
            map[source] = go;
            map[source.transform] = go.transform;
            go.transform.Attach(parent);
            go.transform.localPosition = source.transform.localPosition;
            go.transform.localRotation = source.transform.localRotation;
            go.transform.localScale = source.transform.localScale;
            foreach (Component c in source._components)
            {
                if (!(c is Transform) && !c._destroyed)
                {
                    Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
                    copy._gameObject = go;
                    go._components.Add(copy);
                    map[c] = copy;
                }
            }
            foreach (Transform child in source.transform._children)
            {
                CloneTree(child.gameObject, go.transform, map);
            }
            return go;
        }

        /// <summary>
        /// Every instance field is copied, whether public or private and whether serialisable or
        /// not; Unity's Instantiate copies only serialised fields. A field that points at an object
        /// of the cloned tree is remapped to its copy. An array or List&lt;T&gt; gets a new
        /// container holding the same elements, so references inside it are not remapped and keep
        /// pointing at the originals, whereas Unity remaps those too.
        /// </summary>
        private static void CopyFields(object from, object to, Dictionary<object, object> map)
        {
            for (Type t = from.GetType(); t != typeof(Component); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    object value = f.GetValue(from);
                    if (value != null && map.TryGetValue(value, out object mapped))
                    {
                        value = mapped;
                    }
                    else if (value is Array array)
                    {
                        value = array.Clone();
                    }
                    else if (value is IList && value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>))
                    {
                        value = Activator.CreateInstance(value.GetType(), value);
                    }
                    f.SetValue(to, value);
                }
            }
        }

        // ---- levels ----

        internal static void LoadLevel(string name)
        {
            if (_inFrame)
            {
                _pendingLevel = name;
            }
            else
            {
                DoLoadLevel(name);
            }
        }

        private static void DoLoadLevel(string name)
        {
            DestroyRoots(go => !go._dontDestroyOnLoad);
            Application.loadedLevelName = name;
            LevelLoaded?.Invoke(name);
        }

        private static void DestroyRoots(Func<GameObject, bool> match)
        {
            Resetting = true;
            try
            {
                foreach (GameObject go in _objects.ToArray())
                {
                    if (!go._destroyed && go.transform.parent == null && match(go))
                    {
                        DestroyNow(go);
                    }
                }
            }
            finally
            {
                Resetting = false;
            }
        }

        // ---- messages ----

        private static void RunStarts()
        {
            while (true)
            {
                List<Component> ready = _pendingStart.Where(c => !c._destroyed && c._awoken && c.IsEnabled && c._gameObject.activeInHierarchy).ToList();
                if (ready.Count == 0)
                {
                    return;
                }
                foreach (Component c in ready)
                {
                    _pendingStart.Remove(c);
                    if (c._destroyed)
                    {
                        continue;
                    }
                    c._started = true;
                    if (Send(c, "Start") is IEnumerator routine)
                    {
                        ((MonoBehaviour)c).StartCoroutine(routine);
                    }
                }
            }
        }

        // Sends OnApplicationPause(paused) to the scripts, as a phone does when the game goes to the
        // background and comes back.
        public static void ApplicationPause(bool paused)
        {
            SendToAll("OnApplicationPause", paused);
        }

        private static void SendToAll(string message, object arg = null)
        {
            foreach (GameObject go in _objects.ToArray())
            {
                foreach (Component c in go._components.ToArray())
                {
                    if (c._started && !c._destroyed && c.IsEnabled && go.activeInHierarchy)
                    {
                        Send(c, message, arg);
                    }
                }
            }
        }

        internal static object Send(Component c, string message, object arg = null)
        {
            MethodInfo m = c is MonoBehaviour ? FindMethod(c.GetType(), message) : null;
            return m == null ? null : Call(c, m, m.GetParameters().Length == 1 ? new[] { arg } : null);
        }

        internal static object CallMethod(Component c, string method, object arg = null)
        {
            MethodInfo m = FindMethod(c.GetType(), method);
            if (m == null)
            {
                Debug.LogError("Method '" + method + "' not found on " + c.GetType().Name);
                return null;
            }
            return Call(c, m, m.GetParameters().Length == 1 ? new[] { arg } : null);
        }

        private static object Call(Component c, MethodInfo m, object[] args)
        {
            try
            {
                return m.Invoke(c, args);
            }
            catch (TargetInvocationException e)
            {
                Report(e.InnerException ?? e);
                return null;
            }
        }

        private static void Report(Exception e)
        {
            Exceptions.Add(e);
            Debug.LogException(e);
        }

        // The most derived declaration with no parameter (or one), any visibility.
        private static MethodInfo FindMethod(Type type, string name)
        {
            string key = type.FullName + ":" + name;
            if (_methods.TryGetValue(key, out MethodInfo found))
            {
                return found;
            }
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
            {
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(m => m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition)
                    .OrderBy(m => m.GetParameters().Length)
                    .FirstOrDefault();
            }
            _methods[key] = found;
            return found;
        }

        // ---- Invoke ----

        internal static void AddInvoke(MonoBehaviour owner, string method, float time, float rate)
        {
            _invokes.Add(new InvokeEntry { Owner = owner, Method = method, Time = Time.time + time, Rate = rate });
        }

        internal static void CancelInvokes(Component owner, string method)
        {
            _invokes.RemoveAll(e => e.Owner == (object)owner && (method == null || e.Method == method));
        }

        internal static bool IsInvoking(MonoBehaviour owner, string method)
        {
            return _invokes.Any(e => e.Owner == (object)owner && e.Method == method);
        }

        private static void RunInvokes()
        {
            foreach (InvokeEntry e in _invokes.Where(e => e.Time <= Time.time).OrderBy(e => e.Time).ToList())
            {
                if (!_invokes.Contains(e))
                {
                    continue;
                }
                if (e.Rate < 0f)
                {
                    _invokes.Remove(e);
                }
                else
                {
                    e.Time = Math.Max(e.Time + e.Rate, Time.time);
                }
                CallMethod(e.Owner, e.Method);
            }
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine co = new Coroutine { _owner = owner, _routine = routine };
            _coroutines.Add(co);
            Step(co);
            return co;
        }

        internal static void StopCoroutines(Component owner, Func<Coroutine, bool> match)
        {
            foreach (Coroutine co in _coroutines.Where(co => co._owner == (object)owner && match(co)).ToList())
            {
                co._done = true;
                _coroutines.Remove(co);
            }
        }

        private static void Resume(Func<Coroutine, bool> due)
        {
            foreach (Coroutine co in _coroutines.ToList())
            {
                if (!co._done && due(co))
                {
                    Step(co);
                }
            }
        }

        private static void Step(Coroutine co)
        {
            while (!co._done)
            {
                co._wait = Coroutine.Wait.None;
                bool more;
                try
                {
                    more = co._routine.MoveNext();
                }
                catch (Exception e)
                {
                    Report(e);
                    more = false;
                }
                if (co._done)
                {
                    return;
                }
                if (!more)
                {
                    Finish(co);
                    return;
                }
                object y = co._routine.Current;
                if (y is WaitForSeconds w)
                {
                    co._wait = Coroutine.Wait.Time;
                    co._waitTime = Time.time + w._seconds;
                    return;
                }
                if (y is WaitForEndOfFrame)
                {
                    co._wait = Coroutine.Wait.EndOfFrame;
                    co._waitFrame = _inFrame && !_inEndOfFrame ? Time.frameCount : Time.frameCount + 1;
                    return;
                }
                if (y is CustomYieldInstruction custom)
                {
                    if (!custom.keepWaiting)
                    {
                        continue;
                    }
                    co._wait = Coroutine.Wait.Custom;
                    co._waitCustom = custom;
                    return;
                }
                Coroutine child = y as Coroutine;
                if (child == null && y is IEnumerator nested)
                {
                    child = StartCoroutine(co._owner, nested);
                }
                if (child != null)
                {
                    if (child._done)
                    {
                        continue;
                    }
                    co._wait = Coroutine.Wait.Child;
                    co._waitChild = child;
                    return;
                }
                co._wait = Coroutine.Wait.Frame;
                co._waitFrame = Time.frameCount + 1;
                return;
            }
        }

        private static void Finish(Coroutine co)
        {
            co._done = true;
            _coroutines.Remove(co);
            foreach (Coroutine parent in _coroutines.Where(p => p._wait == Coroutine.Wait.Child && p._waitChild == co).ToList())
            {
                Step(parent);
            }
        }
    }
}
