// Stand-in for the Unity engine (not the engine itself): the frame loop, lifecycle messages,
// coroutines, Invoke, destruction, cloning and scene loading. Engine's public members are the
// host's side (the player and the tests); the game code never calls them. See shared/DESIGN.md.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        /// <summary>
        /// Step always moves the simulated clock forward by exactly this amount. In Unity, the time
        /// between frames instead follows how long each frame really took.
        /// </summary>
        public const float FrameTime = 1f / 60f;
        public static Action<string> LogHandler = Console.WriteLine;
        public static bool QuitRequested;
        public static string CurrentScene { get; private set; } = "";

        internal const BindingFlags Any = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<(MonoBehaviour owner, string method, float due, float repeat)> invokes = new List<(MonoBehaviour, string, float, float)>();
        static readonly List<(Object obj, float at)> destroyQueue = new List<(Object, float)>();
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static readonly object NextFrame = new object();
        static string pendingScene;

        // ---- host side ----
        public static void RegisterScene(string name, Action build) => scenes[name] = build;

        /// Forgets every object, coroutine and timer and sets the clock to zero; scene builders stay.
        public static void Reset()
        {
            foreach (var g in objects) { g.destroyed = true; foreach (var c in g.components) c.destroyed = true; }
            objects.Clear(); coroutines.Clear(); invokes.Clear(); destroyQueue.Clear();
            pendingScene = null; QuitRequested = false; CurrentScene = "";
            Time.Reset(); Input.Reset();
        }

        public static void LoadScene(string name) { pendingScene = name; ProcessSceneLoad(); }
        internal static void RequestScene(string name) => pendingScene = name;

        /// Marks an object tree as an asset (a prefab): it is not in the scene and runs no messages.
        public static GameObject MakeAsset(GameObject go) { go.isAsset = true; return go; }

        public static void Step()
        {
            Time.Advance(FrameTime);
            Input.NextFrame();
            while (Time.fixedTime + Time.fixedDeltaTime <= Time.time)
            {
                Time.fixedTime += Time.fixedDeltaTime;
                // This fixed-step loop steps 2D physics and resumes WaitForFixedUpdate coroutines
                // but sends no FixedUpdate message. Unity calls FixedUpdate on every active,
                // enabled behaviour before each physics step.
                Physics2D.Step(Time.fixedDeltaTime);
                RunCoroutines(c => c.waitingOn is WaitForFixedUpdate);
            }
            var behaviours = ActiveBehaviours().ToList();
            foreach (var b in behaviours) if (!b.started && b.isActiveAndEnabled) { b.started = true; Call(b, "Start"); }
            foreach (var b in behaviours) if (b.isActiveAndEnabled) Call(b, "Update");
            AwaitRequests();
            RunCoroutines(c => c.waitingOn == NextFrame && Time.frameCount >= c.resumeAt
                || c.waitingOn is WaitForSeconds && Time.time >= c.resumeAt
                || c.waitingOn is AsyncOperation op && op.isDone
                || c.waitingOn is Coroutine other && (other.done || other.stopped));
            RunInvokes();
            foreach (var b in behaviours) if (b.isActiveAndEnabled) Call(b, "LateUpdate");
            RunCoroutines(c => c.waitingOn is WaitForEndOfFrame);
            ProcessDestroys();
            ProcessSceneLoad();
        }

        public static void Run(float seconds)
        {
            int frames = Math.Max(1, (int)Math.Round(seconds / FrameTime));
            for (int i = 0; i < frames && !QuitRequested; i++) Step();
        }

        public static IEnumerable<GameObject> SceneObjects() => objects.Where(g => !g.destroyed && !g.transform.root.gameObject.isAsset).ToList();

        // ---- objects ----
        internal static void Register(GameObject go) => objects.Add(go);

        static IEnumerable<MonoBehaviour> ActiveBehaviours() =>
            SceneObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<MonoBehaviour>().ToList());

        internal static void Destroy(Object obj, float t = 0)
        {
            if (obj == null) return;
            destroyQueue.Add((obj, Time.time + t));
        }

        static void ProcessDestroys()
        {
            var due = destroyQueue.Where(d => d.at <= Time.time).ToList();
            destroyQueue.RemoveAll(d => d.at <= Time.time);
            foreach (var (obj, _) in due) DestroyNow(obj);
        }

        static void DestroyNow(Object obj)
        {
            if (obj == null) return;
            // A Transform passed here falls through to the final else: it is only flagged
            // destroyed, with no message, and stays attached to its GameObject. Unity refuses to
            // destroy a Transform component and logs an error telling the caller to destroy the
            // GameObject instead.
            if (obj is GameObject go)
            {
                if (go.activeInHierarchy) ActivationChanged(go, false);
                foreach (var t in go.transform.SelfAndDescendants(true).ToList())
                {
                    foreach (var mb in t.gameObject.components.OfType<MonoBehaviour>().ToList())
                        if (mb.awoken) Call(mb, "OnDestroy");
                    foreach (var c in t.gameObject.components) c.destroyed = true;
                    t.gameObject.destroyed = true;
                    objects.Remove(t.gameObject);
                }
                go.transform.parentT?.children.Remove(go.transform);
            }
            else if (obj is Component c && !(c is Transform))
            {
                if (c is MonoBehaviour mb && mb.enabledCalled && c.gameObject.activeInHierarchy) { mb.enabledCalled = false; Call(mb, "OnDisable"); }
                if (c is MonoBehaviour m && m.awoken) Call(m, "OnDestroy");
                c.gameObject.components.Remove(c);
                c.destroyed = true;
            }
            else obj.destroyed = true;
        }

        static void ProcessSceneLoad()
        {
            if (pendingScene == null) return;
            string name = pendingScene;
            pendingScene = null;
            if (!scenes.TryGetValue(name, out var build))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
                return;
            }
            foreach (var root in objects.Where(g => g.transform.parentT == null && !g.keepOnLoad && !g.destroyed).ToList()) DestroyNow(root);
            CurrentScene = name;
            build();
        }

        internal static void ActivationChanged(GameObject go, bool active)
        {
            var tree = Branch(go.transform).ToList();
            foreach (var t in tree)
                foreach (var c in t.gameObject.components.OfType<MonoBehaviour>().ToList())
                {
                    if (active) Wake(c);
                    else if (c.enabledCalled) { c.enabledCalled = false; Call(c, "OnDisable"); }
                }
            if (!active) foreach (var co in coroutines) if (tree.Contains(co.owner.transform)) co.stopped = true;
        }

        // The part of a tree whose activity follows the given object: it stops at objects switched off themselves.
        static IEnumerable<Transform> Branch(Transform t)
        {
            yield return t;
            foreach (var c in t.children.ToList())
                if (c.gameObject.selfActive) foreach (var d in Branch(c)) yield return d;
        }

        internal static void Wake(Component c)
        {
            if (!(c is MonoBehaviour mb) || !c.gameObject.activeInHierarchy) return;
            if (!mb.awoken) { mb.awoken = true; Call(mb, "Awake"); }
            if (mb.enabled && !mb.enabledCalled && !mb.destroyed && mb.gameObject.activeInHierarchy) { mb.enabledCalled = true; Call(mb, "OnEnable"); }
        }

        static MethodInfo Method(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out var m)) return m;
            for (var t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethods(Any | BindingFlags.DeclaredOnly).Where(x => x.Name == name).OrderBy(x => x.GetParameters().Length).FirstOrDefault();
            return methods[(type, name)] = m;
        }

        internal static void Call(object target, string name, object value = null)
        {
            var m = Method(target.GetType(), name);
            if (m == null) return;
            try
            {
                var r = m.Invoke(target, m.GetParameters().Length == 0 ? null : new[] { value });
                if (r is IEnumerator e && target is MonoBehaviour mb) mb.StartCoroutine(e);
            }
            catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException); }
        }

        internal static void Send(GameObject go, string name, object value)
        {
            foreach (var mb in go.components.OfType<MonoBehaviour>().ToList()) Call(mb, name, value);
        }

        // ---- coroutines and timers ----
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine(owner, routine);
            coroutines.Add(co);
            Advance(co);
            return co;
        }

        static void Advance(Coroutine co)
        {
            co.waitingOn = null;
            try
            {
                while (co.stack.Count > 0 && !co.stopped)
                {
                    var top = co.stack.Peek();
                    if (!top.MoveNext()) { co.stack.Pop(); continue; }
                    var y = top.Current;
                    if (y is IEnumerator nested) { co.stack.Push(nested); continue; }
                    if (y is Coroutine other && (other.done || other.stopped)) continue;
                    co.waitingOn = y is YieldInstruction ? y : NextFrame;
                    co.resumeAt = y is WaitForSeconds w ? Time.time + w.seconds : Time.frameCount + 1;
                    return;
                }
            }
            catch (Exception ex) { Debug.LogException(ex); }
            co.done = true;
        }

        // The simulated clock does not run ahead of a web request: a frame waits (up to 20 s) for the
        // requests that coroutines wait on, as if the network answered within the frame.
        static void AwaitRequests()
        {
            var until = DateTime.UtcNow.AddSeconds(20);
            while (coroutines.Any(c => !c.done && !c.stopped && c.waitingOn is AsyncOperation op && !op.isDone) && DateTime.UtcNow < until)
                System.Threading.Thread.Sleep(1);
        }

        static void RunCoroutines(Func<Coroutine, bool> ready)
        {
            coroutines.RemoveAll(c => c.done || c.stopped || c.owner.destroyed);
            foreach (var co in coroutines.ToList())
                if (!co.done && !co.stopped && !co.owner.destroyed && co.waitingOn != null && ready(co)) Advance(co);
        }

        internal static void StopCoroutines(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (var co in coroutines)
                if (co.owner == owner && (routine == null || co.stack.Contains(routine))) co.stopped = true;
        }

        internal static void AddInvoke(MonoBehaviour owner, string method, float time, float repeat) =>
            invokes.Add((owner, method, Time.time + time, repeat));

        internal static void CancelInvoke(MonoBehaviour owner, string method) =>
            invokes.RemoveAll(i => i.owner == owner && (method == null || i.method == method));

        internal static bool IsInvoking(MonoBehaviour owner, string method) => invokes.Any(i => i.owner == owner && i.method == method);

        static void RunInvokes()
        {
            invokes.RemoveAll(i => i.owner.destroyed);
            foreach (var inv in invokes.Where(i => i.due <= Time.time).ToList())
            {
                invokes.Remove(inv);
                if (inv.repeat >= 0) invokes.Add((inv.owner, inv.method, inv.due + Math.Max(inv.repeat, FrameTime), inv.repeat));
                Call(inv.owner, inv.method);
            }
        }

        // ---- the serializer's part ----
        static bool IsScript(Type t) => t.Assembly != typeof(Engine).Assembly;

        static bool Serialized(FieldInfo f)
        {
            if (f.IsStatic || f.IsInitOnly || f.IsNotSerialized) return false;
            if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) return false;
            return SerializableType(f.FieldType);
        }

        static bool SerializableType(Type t)
        {
            // An array or List<T> counts as serializable whenever its element type does, so jagged
            // arrays, multidimensional arrays and nested lists all pass here. Unity's serializer
            // skips fields of those types.
            if (t.IsArray) return SerializableType(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return SerializableType(t.GetGenericArguments()[0]);
            return t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)
                || t.Namespace == "UnityEngine" && t.IsValueType || t.IsSerializable && !typeof(Delegate).IsAssignableFrom(t) && !t.IsGenericType;
        }

        static IEnumerable<FieldInfo> Fields(Type type, bool scriptRules)
        {
            for (var t = type; t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object) && t != null; t = t.BaseType)
                foreach (var f in t.GetFields(Any | BindingFlags.DeclaredOnly))
                    if (!f.IsStatic && (!scriptRules || Serialized(f))) yield return f;
        }

        internal static void ApplySerializerDefaults(Component c)
        {
            if (!IsScript(c.GetType())) return;
            foreach (var f in Fields(c.GetType(), true))
            {
                if (f.GetValue(c) != null) continue;
                var t = f.FieldType;
                // Only null strings, arrays and lists get a value here, so a null field of a
                // [Serializable] class type stays null. Unity's serializer fills such a field with
                // a new instance of the class.
                if (t == typeof(string)) f.SetValue(c, "");
                else if (t.IsArray) f.SetValue(c, Array.CreateInstance(t.GetElementType(), 0));
                else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(c, Activator.CreateInstance(t));
            }
        }

        internal static T Clone<T>(T original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation) where T : Object
        {
            var source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null) throw new ArgumentException("The Object you want to instantiate is null.");
            var map = new Dictionary<Object, Object>();
            var copy = CloneTree(source.transform, map);
            copy.name = source.name + "(Clone)";
            copy.isAsset = true;
            foreach (var pair in map.ToList())
            {
                if (!(pair.Key is Component from) || from is Transform) continue;
                var to = (Component)pair.Value;
                if (from is Behaviour b) ((Behaviour)to).SetEnabledSilently(b.enabled);
                foreach (var f in Fields(from.GetType(), IsScript(from.GetType()))) f.SetValue(to, CopyValue(f.GetValue(from), map, IsScript(from.GetType())));
            }
            if (parent != null) copy.transform.SetParent(parent, worldPositionStays);
            if (position.HasValue) copy.transform.position = position.Value;
            if (rotation.HasValue) copy.transform.rotation = rotation.Value;
            copy.isAsset = false;
            if (copy.activeInHierarchy) ActivationChanged(copy, true);
            return (T)map[original];
        }

        static GameObject CloneTree(Transform src, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.gameObject.name, src is RectTransform ? new[] { typeof(RectTransform) } : Type.EmptyTypes);
            go.selfActive = src.gameObject.selfActive; go.layer = src.gameObject.layer; go.tag = src.gameObject.tag;
            map[src.gameObject] = go;
            var t = go.transform;
            map[src] = t;
            t.localPosition = src.localPosition; t.localRotation = src.localRotation; t.localScale = src.localScale;
            if (src is RectTransform rs) { ((RectTransform)t).sizeDelta = rs.sizeDelta; ((RectTransform)t).pivot = rs.pivot; }
            foreach (var c in src.gameObject.components)
            {
                if (c is Transform) continue;
                var nc = (Component)Activator.CreateInstance(c.GetType(), true);
                nc.gameObject = go;
                go.components.Add(nc);
                map[c] = nc;
            }
            foreach (var child in src.children)
            {
                var cgo = CloneTree(child, map);
                cgo.transform.parentT = t;
                t.children.Add(cgo.transform);
            }
            return go;
        }

        static object CopyValue(object v, Dictionary<Object, Object> map, bool scriptRules)
        {
            switch (v)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out var m) ? m : o;
                case string _: return v;
                case Array a:
                    var na = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) na.SetValue(CopyValue(a.GetValue(i), map, scriptRules), i);
                    return na;
                case IList list when v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>):
                    var nl = (IList)Activator.CreateInstance(v.GetType());
                    foreach (var e in list) nl.Add(CopyValue(e, map, scriptRules));
                    return nl;
            }
            var type = v.GetType();
            if (!scriptRules && type.Name.EndsWith("Event")) return Activator.CreateInstance(type); // listeners added at run time stay with the original
            if (type.IsValueType || !scriptRules || !type.IsSerializable || typeof(Delegate).IsAssignableFrom(type)) return v;
            var copy = Activator.CreateInstance(type, true);
            foreach (var f in type.GetFields(Any)) if (!f.IsStatic && Serialized(f)) f.SetValue(copy, CopyValue(f.GetValue(v), map, true));
            return copy;
        }
    }
}
