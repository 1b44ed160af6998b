// Stand-in for Unity's engine loop (no Unity name): the scene's objects, Awake / OnEnable / Start,
// invokes on game time, tweens, Update / LateUpdate, trigger contacts, mouse events, OnGUI, the
// end-of-frame destroys and scene loads, and Instantiate's copy. The host and the tests drive it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

namespace StandIn
{
    public static class PlayerLoop
    {
        /// <summary>
        /// Each Frame adds exactly this many seconds to the game clock, so at 1/30 one second of
        /// Run is 30 frames; Unity's frame time follows the real clock instead.
        /// </summary>
        public static float Step = 1f / 30f;
        public static bool QuitRequested;
        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<Object> pendingDestroy = new List<Object>();
        static readonly List<Invocation> invokes = new List<Invocation>();
        static List<MonoBehaviour> deferred;
        static HashSet<(Collider, Collider)> contacts = new HashSet<(Collider, Collider)>();
        static string pendingScene;
        /// <summary>Exceptions thrown by scripts during the frame: logged, as Unity does, and kept.</summary>
        public static readonly List<Exception> Errors = new List<Exception>();

        static readonly HashSet<string> logged = new HashSet<string>();
        /// <summary>Runs a script's code as Unity does: an exception is logged and play goes on.</summary>
        public static void Safe(Action a)
        {
            try { a(); }
            catch (Exception e)
            {
                Errors.Add(e);
                // An exception text is logged only the first time it is seen, though every throw
                // is still kept in Errors; Unity logs each throw.
                if (logged.Add(e.ToString())) Debug.LogError(e);
            }
        }
        static void SafeSend(MonoBehaviour b, string name, params object[] args) => Safe(() => Messages.Send(b, name, args));

        class Invocation { public MonoBehaviour target; public string method; public float due, repeat; }

        public static IEnumerable<GameObject> SceneObjects() => objects.Where(o => !o.destroyed && !o.asset).ToList();

        internal static void Register(GameObject go) => objects.Add(go);

        /// <summary>Marks a hierarchy as an asset (a prefab): out of the scene, no messages.</summary>
        public static void MakeAsset(GameObject go)
        {
            go.asset = true;
            foreach (Transform c in go.transform) MakeAsset(c.gameObject);
        }

        /// <summary>While a scene is built, Awake and OnEnable wait until it is complete.</summary>
        public static void BuildScene(Action build)
        {
            if (deferred != null) { build(); return; }
            deferred = new List<MonoBehaviour>();
            try { build(); }
            finally
            {
                var list = deferred;
                deferred = null;
                foreach (var b in list) Wake(b);
            }
        }

        internal static void OnComponentAdded(Component c)
        {
            if (c is not MonoBehaviour b) return;
            behaviours.Add(b);
            if (deferred != null) deferred.Add(b);
            else Wake(b);
        }

        internal static void Wake(MonoBehaviour b)
        {
            if (b.destroyed || b.gameObject.asset || !b.gameObject.activeInHierarchy) return;
            if (!b.awoken) { b.awoken = true; SafeSend(b, "Awake"); }
            if (b.enabled) SafeSend(b, "OnEnable");
        }

        internal static void OnActivated(GameObject go)
        {
            if (deferred != null) return;
            foreach (var b in go.components.OfType<MonoBehaviour>().ToList()) Wake(b);
            foreach (Transform c in go.transform) if (c.gameObject.activeSelf) OnActivated(c.gameObject);
        }

        internal static void OnEnabled(Behaviour b)
        {
            if (b is MonoBehaviour m && deferred == null && !m.gameObject.asset)
            {
                if (!m.awoken) { m.awoken = true; SafeSend(m, "Awake"); }
                SafeSend(m, "OnEnable");
            }
        }

        internal static void ScheduleDestroy(Object o) { if (!pendingDestroy.Contains(o)) pendingDestroy.Add(o); }

        internal static void AddInvoke(MonoBehaviour b, string method, float time, float repeat) =>
            invokes.Add(new Invocation { target = b, method = method, due = Time.time + time, repeat = repeat });
        internal static void CancelInvokes(MonoBehaviour b, string method) =>
            invokes.RemoveAll(i => i.target == (object)b && (method == null || i.method == method));

        static bool Live(MonoBehaviour b) => !b.destroyed && !b.gameObject.asset && b.gameObject.activeInHierarchy;

        /// <summary>Plays one frame at the fixed step.</summary>
        public static void Frame()
        {
            Time.Advance(Step);
            Input.BeginFrame();
            RunStarts();
            Safe(PointerEvents);
            RunStarts();
            RunInvokes();
            Safe(() => DG.Tweening.DOTween.Advance(Time.deltaTime, Time.unscaledDeltaTime));
            // No FixedUpdate is ever sent here; Unity sends it on its fixed timestep before
            // Update.
            foreach (var b in behaviours.ToList()) if (b.enabled && b.started && Live(b)) SafeSend(b, "Update");
            foreach (var b in behaviours.ToList()) if (b.enabled && b.started && Live(b)) SafeSend(b, "LateUpdate");
            // Trigger contacts are found after LateUpdate, once a frame; in Unity, physics and its
            // trigger messages run in the fixed step before Update.
            Triggers();
            GUI.labels.Clear();
            // OnGUI is sent once a frame here; Unity calls it at least twice a frame, once for
            // layout and once for each event such as repaint.
            foreach (var b in behaviours.ToList()) if (b.enabled && b.started && Live(b)) SafeSend(b, "OnGUI");
            EndOfFrame();
        }

        /// <summary>Plays the given seconds of unscaled time.</summary>
        public static void Run(float seconds)
        {
            int n = (int)Math.Round(seconds / Step);
            for (int i = 0; i < n && !QuitRequested; i++) Frame();
        }

        static void RunStarts()
        {
            for (int guard = 0; guard < 10; guard++)
            {
                var todo = behaviours.Where(b => !b.started && b.enabled && b.awoken && Live(b)).ToList();
                if (todo.Count == 0) return;
                foreach (var b in todo) { if (b.started || !Live(b)) continue; b.started = true; SafeSend(b, "Start"); }
            }
        }

        static void RunInvokes()
        {
            while (true)
            {
                var due = invokes.Where(i => i.due <= Time.time).OrderBy(i => i.due).FirstOrDefault();
                if (due == null) return;
                if (due.target.destroyed) { invokes.Remove(due); continue; }
                if (due.repeat > 0) due.due += due.repeat; else invokes.Remove(due);
                SafeSend(due.target, due.method);
            }
        }

        static void PointerEvents()
        {
            // Only the left button reaches the event system, and only as down and up; Unity's
            // input module also passes the other buttons, pointer moves and drags.
            if (Input.GetMouseButtonDown(0)) EventSystem.PointerDown(Input.mousePosition);
            if (Input.GetMouseButtonUp(0)) EventSystem.PointerUp(Input.mousePosition);
        }

        static void Triggers()
        {
            var cols = SceneObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<Collider>())
                .Where(c => c.enabled && !c.destroyed).ToList();
            var now = new HashSet<(Collider, Collider)>();
            var receivers = cols.Where(c => c.gameObject.components.OfType<MonoBehaviour>().Any(m => Messages.Has(m, "OnTriggerEnter"))).ToList();
            var bounds = cols.ToDictionary(c => c, c => c.bounds);
            foreach (var a in receivers)
                foreach (var b in cols)
                {
                    if (a == b || a.gameObject == b.gameObject) continue;
                    var key = a.GetHashCode() < b.GetHashCode() ? (a, b) : (b, a);
                    // A contact here needs no Rigidbody and no trigger flag and is found by
                    // overlapping world bounds; Unity needs a Rigidbody and a collider marked as
                    // trigger and tests the real shapes. Only OnTriggerEnter is sent, never
                    // OnTriggerStay or OnTriggerExit.
                    if (now.Contains(key) || !bounds[a].Intersects(bounds[b])) continue;
                    now.Add(key);
                    if (contacts.Contains(key)) continue;
                    foreach (var m in a.gameObject.components.OfType<MonoBehaviour>().ToList()) SafeSend(m, "OnTriggerEnter", b);
                    foreach (var m in b.gameObject.components.OfType<MonoBehaviour>().ToList()) SafeSend(m, "OnTriggerEnter", a);
                }
            contacts = now;
        }

        static void EndOfFrame()
        {
            while (pendingDestroy.Count > 0)
            {
                var list = pendingDestroy.ToList();
                pendingDestroy.Clear();
                foreach (var o in list) DestroyNow(o);
            }
            behaviours.RemoveAll(b => b.destroyed);
            objects.RemoveAll(o => o.destroyed);
            if (QuitRequested) { SendAll("OnApplicationQuit"); }
            if (pendingScene != null)
            {
                string scene = pendingScene;
                pendingScene = null;
                foreach (var go in SceneObjects().Where(g => g.transform.parent == null)) DestroyNow(go);
                objects.RemoveAll(o => o.destroyed);
                behaviours.RemoveAll(b => b.destroyed);
                invokes.Clear();
                contacts.Clear();
                DG.Tweening.DOTween.KillAll();
                Safe(() => SceneManager.Build(scene));
            }
        }

        internal static void DestroyNow(Object o)
        {
            if (o.destroyed) return;
            if (o is GameObject go)
            {
                foreach (Transform c in go.transform) DestroyNow(c.gameObject);
                foreach (var comp in go.components.ToList()) DestroyComponent(comp);
                go.transform.parentT?.children.Remove(go.transform);
                go.destroyed = true;
            }
            else if (o is Component c) DestroyComponent(c);
            else o.destroyed = true;
        }

        static void DestroyComponent(Component c)
        {
            if (c.destroyed) return;
            if (c is MonoBehaviour m && m.awoken && !m.gameObject.asset) SafeSend(m, "OnDestroy");
            c.destroyed = true;
            invokes.RemoveAll(i => i.target == (object)c);
        }

        /// <summary>Sends a message to every live script in the scene (pause, quit).</summary>
        public static void SendAll(string message, params object[] args)
        {
            foreach (var b in behaviours.ToList()) if (Live(b)) SafeSend(b, message, args);
        }

        internal static void LoadScene(string name) => pendingScene = name;

        /// <summary>Clears every object and schedule (between tests).</summary>
        public static void Reset()
        {
            foreach (var go in objects.Where(o => !o.asset)) go.destroyed = true;
            objects.RemoveAll(o => !o.asset);
            behaviours.RemoveAll(b => !b.gameObject.asset);
            pendingDestroy.Clear(); invokes.Clear(); contacts.Clear();
            pendingScene = null; QuitRequested = false; Errors.Clear();
            DG.Tweening.DOTween.KillAll();
            Time.Reset();
        }
    }

    /// <summary>Unity's messages, found by reflection on the script's class and its bases.</summary>
    public static class Messages
    {
        static readonly Dictionary<(Type, string), MethodInfo> cache = new Dictionary<(Type, string), MethodInfo>();

        static MethodInfo Find(Type t, string name)
        {
            if (cache.TryGetValue((t, name), out var m)) return m;
            for (var cur = t; cur != null && m == null; cur = cur.BaseType)
                m = cur.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name);
            return cache[(t, name)] = m;
        }

        public static bool Has(MonoBehaviour b, string name) => Find(b.GetType(), name) != null;

        public static void Send(MonoBehaviour b, string name, params object[] args)
        {
            var m = Find(b.GetType(), name);
            if (m == null) return;
            var ps = m.GetParameters();
            try { m.Invoke(b, ps.Length == 0 ? null : args.Take(ps.Length).ToArray()); }
            catch (TargetInvocationException e) { System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
        }
    }

    /// <summary>Instantiate's copy: the hierarchy with each component's serialized fields, and
    /// references into the copied hierarchy pointed at the copies.</summary>
    static class Clone
    {
        internal static Object Copy(Object original, Transform parent, Vector3? pos, Quaternion? rot)
        {
            GameObject src = original is Component comp ? comp.gameObject : (GameObject)original;
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<(Component, Component)>();
            var copy = CopyTree(src, map, pairs);
            foreach (var (s, d) in pairs) CopyFields(s, d, map);
            if (parent != null) copy.transform.SetParent(parent, false);
            if (pos.HasValue) copy.transform.position = pos.Value;
            if (rot.HasValue) copy.transform.rotation = rot.Value;
            copy.name = src.name + "(Clone)";
            PlayerLoop.BuildScene(() => Register(copy));
            return original is GameObject ? copy : (Object)map[original];
        }

        static void Register(GameObject go)
        {
            foreach (var b in go.components.OfType<MonoBehaviour>()) PlayerLoop.OnComponentAdded(b);
            foreach (Transform c in go.transform) Register(c.gameObject);
        }

        static GameObject CopyTree(GameObject src, Dictionary<object, object> map, List<(Component, Component)> pairs)
        {
            var dst = new GameObject(src.name, src.transform is RectTransform ? new[] { typeof(RectTransform) } : Type.EmptyTypes);
            dst.tag = src.tag; dst.layer = src.layer;
            if (!src.activeSelf) dst.SetActive(false);
            map[src] = dst;
            map[src.transform] = dst.transform;
            dst.transform.localPosition = src.transform.localPosition;
            dst.transform.localRotation = src.transform.localRotation;
            dst.transform.localScale = src.transform.localScale;
            // Of a RectTransform only sizeDelta is copied; Unity's copy keeps anchors, pivot and
            // the other layout values too.
            if (src.transform is RectTransform rs) ((RectTransform)dst.transform).sizeDelta = rs.sizeDelta;
            foreach (var c in src.components.Skip(1))
            {
                if (c.destroyed) continue;
                var n = (Component)Activator.CreateInstance(c.GetType(), true);
                n.go = dst;
                dst.components.Add(n);
                map[c] = n;
                pairs.Add((c, n));
            }
            foreach (Transform ch in src.transform)
            {
                var cd = CopyTree(ch.gameObject, map, pairs);
                cd.transform.parentT = dst.transform;
                dst.transform.children.Add(cd.transform);
            }
            return dst;
        }

        internal static bool Serialized(FieldInfo f) =>
            !f.IsStatic && !f.IsNotSerialized && (f.IsPublic || f.GetCustomAttribute<SerializeField>() != null) &&
            SerializableType(f.FieldType);

        static bool SerializableType(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            // An array of any rank, and any nesting of arrays and lists, passes here; Unity's
            // serializer skips multidimensional arrays and nested containers such as a list of
            // lists.
            if (t.IsArray) return SerializableType(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return SerializableType(t.GetGenericArguments()[0]);
            if (t.IsInterface || typeof(Delegate).IsAssignableFrom(t)) return false;
            return t.IsSerializable || t.GetCustomAttribute<SerializableAttribute>() != null;
        }

        internal static IEnumerable<FieldInfo> Fields(Type t)
        {
            for (var cur = t; cur != null && cur != typeof(Object) && cur != typeof(object); cur = cur.BaseType)
                foreach (var f in cur.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (Serialized(f)) yield return f;
        }

        static void CopyFields(object src, object dst, Dictionary<object, object> map)
        {
            foreach (var f in Fields(src.GetType())) f.SetValue(dst, CopyValue(f.GetValue(src), map));
        }

        static object CopyValue(object v, Dictionary<object, object> map)
        {
            switch (v)
            {
                // A null field stays null in the copy; Unity's serializer keeps no null for fields
                // of serializable classes and gives the copy a new instance instead.
                case null: return null;
                case Object o: return map.TryGetValue(o, out var m) ? m : o;
                case string: return v;
                case Array a:
                    var na = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) na.SetValue(CopyValue(a.GetValue(i), map), i);
                    return na;
                case IList l when v.GetType().IsGenericType:
                    var nl = (IList)Activator.CreateInstance(v.GetType());
                    foreach (var e in l) nl.Add(CopyValue(e, map));
                    return nl;
            }
            var t = v.GetType();
            if (t.IsPrimitive || t.IsEnum) return v;
            object n = t.IsValueType ? v : (t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) != null
                ? Activator.CreateInstance(t, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t));
            CopyFields(v, n, map);
            return n;
        }
    }
}
