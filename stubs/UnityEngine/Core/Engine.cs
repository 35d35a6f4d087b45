// Stand-in for the Unity player loop: the host-facing Engine, object registry, life cycle, coroutines, scenes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.SceneManagement;

namespace UnityEngine.StandIn
{
    public static class Engine
    {
        public static List<string> Log { get; } = new List<string>();
        public static string ResourcesFolder { get; set; } = Path.Combine(AppContext.BaseDirectory, "Resources");
        public static bool QuitRequested { get; private set; }

        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<Behaviour> live = new List<Behaviour>();
        static readonly List<Behaviour> starting = new List<Behaviour>();
        static readonly List<Coroutine> routines = new List<Coroutine>();
        static readonly List<KeyValuePair<Object, double>> doomed = new List<KeyValuePair<Object, double>>();
        static readonly List<GameObject> held = new List<GameObject>();
        static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
        static readonly Dictionary<Type, FieldInfo[]> fields = new Dictionary<Type, FieldInfo[]>();
        static int holdDepth, assetDepth, stamps;
        const BindingFlags Declared = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        // ---- host-facing ----
        public static void Reset(string prefsFile)
        {
            foreach (GameObject g in objects) Kill(g);
            foreach (GameObject g in prefabs.Values) Kill(g.tr.root.gameObject);
            objects.Clear(); live.Clear(); starting.Clear(); routines.Clear();
            doomed.Clear(); held.Clear(); prefabs.Clear();
            holdDepth = assetDepth = 0;
            SceneManager.Clear();
            Resources.cache.Clear();
            Time.Reset();
            Input.Reset();
            Random.InitState(Random.DefaultSeed);
            lock (Log) Log.Clear();
            QuitRequested = false;
            PlayerPrefs.StandInOpen(prefsFile);
        }

        public static void RegisterScene(string name, Action build) => SceneManager.Register(name, build);

        public static GameObject RegisterPrefab(string path, Func<GameObject> build)
        {
            GameObject g;
            assetDepth++;
            try { g = build(); }
            finally { assetDepth--; }
            if (g != null) prefabs[path] = g;
            return g;
        }

        public static GameObject Prefab(string path) => path != null && prefabs.TryGetValue(path, out GameObject g) ? g : null;

        // The path a prefab was registered under, or null (the Forge stand-in sends it to other peers).
        public static string PrefabPath(GameObject prefab)
        {
            foreach (var kv in prefabs) if (kv.Value == (object)prefab) return kv.Key;
            return null;
        }

        public static List<GameObject> Roots()
        {
            var l = new List<GameObject>();
            foreach (GameObject g in objects) if (!g.dead && g.tr.parentT == null) l.Add(g);
            return l;
        }

        public static void RunFrames(int n) { for (int i = 0; i < n; i++) Frame(); }
        public static void RunSeconds(float seconds) => RunFrames((int)Math.Ceiling(seconds * 60f - 1e-3f));

        public static void KeyDown(KeyCode key) => Input.pendingKeys.Add(key);
        public static void SetAxis(string name, float value) => Input.axes[name] = value;

        // ---- the frame ----
        static void Frame()
        {
            Input.Latch();
            if (SceneManager.pendingName != null) LoadPending();
            Time.Advance();
            RunStarts();
            while (Time.fixedD + Time.fixedDeltaTime <= Time.timeD)
            {
                Time.fixedD += Time.fixedDeltaTime;
                Time.inFixed = true;
                try
                {
                    Each("FixedUpdate");
                    try { Physics.Simulate(Time.fixedDeltaTime); } catch (Exception e) { Debug.LogException(e); }
                    Resume<WaitForFixedUpdate>();
                }
                finally { Time.inFixed = false; }
            }
            RunStarts();
            Each("Update");
            ResumeFrame();
            Each("LateUpdate");
            Resume<WaitForEndOfFrame>();
            RunDestroys();
            objects.RemoveAll(g => g.dead);
            live.RemoveAll(b => b.dead);
            routines.RemoveAll(c => c.done);
        }

        static void LoadPending()
        {
            string name = SceneManager.pendingName;
            AsyncOperation op = SceneManager.pendingOp;
            SceneManager.pendingName = null;
            SceneManager.pendingOp = null;
            foreach (GameObject r in Roots()) if (!r.keep) DestroyNow(r);
            SceneManager.active = new Scene(name, SceneManager.names.IndexOf(name));
            holdDepth++;
            try { SceneManager.builders[name](); }
            catch (Exception e) { Debug.LogException(e); }
            finally { Release(); }
            if (op != null) op.isDone = true;
        }

        static void RunStarts()
        {
            foreach (Behaviour b in starting.ToArray())
            {
                if (b.dead || b.started || !b.enableSent) continue;
                b.started = true;
                MethodInfo m = FindMethod(b.GetType(), "Start", 0);
                if (m != null && Call(b, m, null) is IEnumerator e && b is MonoBehaviour mb) StartRoutine(mb, e, null);
            }
            starting.RemoveAll(b => b.dead || b.started);
        }

        static void Each(string message)
        {
            foreach (Behaviour b in live.ToArray())
            {
                if (!b.started || !b.enableSent || b.dead) continue;
                MethodInfo m = FindMethod(b.GetType(), message, 0);
                if (m != null) Call(b, m, null);
            }
        }

        static void RunDestroys()
        {
            for (int pass = 0; pass < 16; pass++)
            {
                var due = new List<Object>();
                doomed.RemoveAll(d => { if (d.Value > Time.timeD + 1e-9) return false; due.Add(d.Key); return true; });
                if (due.Count == 0) return;
                foreach (Object o in due) DestroyNow(o);
            }
        }

        // ---- registry and life cycle ----
        internal static void Created(GameObject g)
        {
            if (assetDepth > 0) { g.asset = true; return; }
            objects.Add(g);
            if (holdDepth > 0) { g.pending = true; held.Add(g); }
        }

        internal static IEnumerable<GameObject> SceneObjects()
        {
            for (int i = 0; i < objects.Count; i++) if (!objects[i].dead) yield return objects[i];
        }

        internal static IEnumerable<Object> FindAll(Type type)
        {
            foreach (GameObject g in SceneObjects())
            {
                if (!g.activeInHierarchy) continue;
                if (type.IsInstanceOfType(g)) yield return g;
                foreach (Component c in g.comps.ToArray()) if (!c.dead && type.IsInstanceOfType(c)) yield return c;
            }
        }

        internal static Component AddRaw(GameObject g, Type type)
        {
            if (!typeof(Component).IsAssignableFrom(type) || type.IsAbstract)
                throw new ArgumentException("AddComponent asking for invalid type " + type);
            Transform old = g.tr;
            if (old != null && typeof(Transform).IsAssignableFrom(type) && old.GetType() == type) return old;
            var c = (Component)Activator.CreateInstance(type, true);
            c.go = g;
            if (c is Transform t)
            {
                g.tr = t;
                if (old == null) { g.comps.Insert(0, t); return t; }
                t.lp = old.lp; t.lr = old.lr; t.ls = old.ls; t.parentT = old.parentT;
                if (old.parentT != null) old.parentT.kids[old.parentT.kids.IndexOf(old)] = t;
                t.kids.AddRange(old.kids);
                foreach (Transform k in t.kids) k.parentT = t;
                g.comps[g.comps.IndexOf(old)] = t;
                old.dead = true;
                return t;
            }
            g.comps.Add(c);
            return c;
        }

        static void Release()
        {
            if (--holdDepth > 0) return;
            GameObject[] list = held.ToArray();
            held.Clear();
            foreach (GameObject g in list) g.pending = false;
            foreach (GameObject g in list) Refresh(g, false);
        }

        internal static void Refresh(GameObject g, bool deep)
        {
            if (g.dead || g.asset || g.pending) return;
            if (g.dying || !g.activeInHierarchy)
                foreach (Component c in g.comps) if (c is MonoBehaviour m) StopRoutines(m, r => true);
            foreach (Component c in g.comps.ToArray()) if (c is Behaviour b) Sync(b);
            if (deep) foreach (Transform k in g.tr.kids.ToArray()) Refresh(k.gameObject, true);
        }

        internal static void Sync(Behaviour b)
        {
            GameObject g = b.go;
            if (b.dead || g == null || g.asset || g.pending) return;
            if (!b.awoken && !g.dying && !b.dying && g.activeInHierarchy)
            {
                b.awoken = true;
                live.Add(b);
                Call(b, "Awake");
            }
            bool want = b.awoken && !b.dead && !g.dying && !b.dying && g.activeInHierarchy && b.enabled;
            if (want && !b.enableSent)
            {
                b.enableSent = true;
                if (!b.started && !b.startQueued) { b.startQueued = true; starting.Add(b); }
                Call(b, "OnEnable");
            }
            else if (!want && b.enableSent)
            {
                b.enableSent = false;
                Call(b, "OnDisable");
            }
        }

        internal static void ScheduleDestroy(Object obj, float t) => doomed.Add(new KeyValuePair<Object, double>(obj, Time.timeD + Math.Max(0f, t)));

        internal static void DestroyNow(Object o)
        {
            if (o is null || o.dead) return;
            if (o is GameObject g)
            {
                if (g.asset) { Debug.LogError("Destroying assets is not permitted to avoid data loss."); return; }
                var all = new List<GameObject>();
                Gather(g, all);
                foreach (GameObject x in all) x.dying = true;
                foreach (GameObject x in all) Refresh(x, false);
                foreach (GameObject x in all)
                    foreach (Component c in x.comps.ToArray())
                        if (c is Behaviour b && b.awoken && !b.dead) Call(b, "OnDestroy");
                g.tr.parentT?.kids.Remove(g.tr);
                g.tr.parentT = null;
                foreach (GameObject x in all) Kill(x);
            }
            else if (o is Component c)
            {
                if (c is Transform)
                {
                    Debug.LogError("Can't destroy Transform component of '" + c.name + "'. If you want to destroy the game object, please call 'Destroy' on the game object instead. Destroying the transform component is not allowed.");
                    return;
                }
                if (c is Behaviour b)
                {
                    b.dying = true;
                    Sync(b);
                    if (b is MonoBehaviour m) StopRoutines(m, r => true);
                    if (b.awoken) Call(b, "OnDestroy");
                }
                c.go.comps.Remove(c);
                c.dead = true;
            }
            else o.dead = true;
        }

        static void Gather(GameObject g, List<GameObject> all)
        {
            all.Add(g);
            foreach (Transform k in g.tr.kids) Gather(k.gameObject, all);
        }

        static void Kill(GameObject g)
        {
            g.dead = true;
            foreach (Component c in g.comps) c.dead = true;
            foreach (Transform k in g.tr.kids) Kill(k.gameObject);
        }

        internal static void Quit()
        {
            if (QuitRequested) return;
            QuitRequested = true;
            foreach (Behaviour b in live.ToArray()) if (!b.dead) Call(b, "OnApplicationQuit");
        }

        // ---- messages by reflection ----
        internal static MethodInfo FindMethod(Type type, string name, int argc)
        {
            var key = (type, name, argc);
            if (methods.TryGetValue(key, out MethodInfo found)) return found;
            for (Type t = type; t != null && t != typeof(Object) && found == null; t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(Declared))
                    if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length == argc) { found = m; break; }
            return methods[key] = found;
        }

        static object Call(Behaviour b, string name)
        {
            MethodInfo m = FindMethod(b.GetType(), name, 0);
            return m == null ? null : Call(b, m, null);
        }

        static object Call(object target, MethodInfo m, object[] args)
        {
            try { return m.Invoke(target, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            catch (Exception e) { Debug.LogException(e); }
            return null;
        }

        internal static bool Send(GameObject g, string name, object arg)
        {
            if (g.dead || !g.activeInHierarchy) return false;
            bool got = false;
            foreach (Component c in g.comps.ToArray())
            {
                if (!(c is Behaviour b) || b.dead) continue;
                MethodInfo m = arg != null
                    ? FindMethod(b.GetType(), name, 1) ?? FindMethod(b.GetType(), name, 0)
                    : FindMethod(b.GetType(), name, 0) ?? FindMethod(b.GetType(), name, 1);
                if (m == null) continue;
                got = true;
                ParameterInfo[] ps = m.GetParameters();
                object a = arg ?? (ps.Length == 1 && ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null);
                Call(b, m, ps.Length == 0 ? null : new[] { a });
            }
            return got;
        }

        // ---- coroutines ----
        internal static Coroutine StartRoutine(MonoBehaviour owner, IEnumerator e, string method)
        {
            if (e == null) { Debug.LogError("Coroutine couldn't be started: the routine is null."); return null; }
            if (!owner.gameObject.activeInHierarchy || owner.go.asset)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = owner, first = e, method = method };
            c.stack.Push(e);
            routines.Add(c);
            Step(c);
            return c;
        }

        internal static void StopRoutines(MonoBehaviour owner, Func<Coroutine, bool> which)
        {
            foreach (Coroutine c in routines) if (c.owner == (object)owner && !c.done && which(c)) c.done = true;
        }

        static void Step(Coroutine c)
        {
            c.wait = null;
            while (!c.done)
            {
                IEnumerator top = c.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); c.done = true; return; }
                if (c.done) return;
                if (!more)
                {
                    c.stack.Pop();
                    if (c.stack.Count > 0) continue;
                    c.done = true;
                    foreach (Coroutine r in routines.ToArray()) if (!r.done && r.wait == (object)c) Step(r);
                    return;
                }
                object y = top.Current;
                if (y is IEnumerator nested) { c.stack.Push(nested); continue; }
                c.frame = Time.frameCount;
                c.stamp = ++stamps;
                if (y is WaitForSeconds w) c.until = Time.time + (double)w.seconds;
                c.wait = y is YieldInstruction ? y : null;
                return;
            }
        }

        static void ResumeFrame()
        {
            foreach (Coroutine c in routines.ToArray())
            {
                if (c.done) continue;
                bool ready;
                switch (c.wait)
                {
                    case null: ready = c.frame < Time.frameCount; break;
                    case WaitForSeconds _: ready = c.frame < Time.frameCount && Time.timeD + 1e-9 >= c.until; break;
                    case Coroutine other: ready = other.done; break;
                    case AsyncOperation op: ready = op.isDone; break;
                    case WaitForEndOfFrame _: case WaitForFixedUpdate _: ready = false; break;
                    default: ready = c.frame < Time.frameCount; break;
                }
                if (ready) Step(c);
            }
        }

        static void Resume<T>()
        {
            int now = stamps;
            foreach (Coroutine c in routines.ToArray())
                if (!c.done && c.wait is T && c.stamp <= now) Step(c);
        }

        // ---- Instantiate: clone the hierarchy, copy serialised fields, remap references inside it ----
        internal static Object Clone(Object original, Transform parent, bool worldStays, Vector3? pos, Quaternion? rot)
        {
            if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject src = original as GameObject ?? (original as Component)?.go;
            if (src == null)
            {
                Object copy = original.CopyShallow();
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            holdDepth++;
            try
            {
                GameObject root = CloneTree(src, null, map);
                root.name = src.name + "(Clone)";
                foreach (var kv in map) if (kv.Key is Component) CopyFields(kv.Key, kv.Value, map);
                Transform rt = root.tr, st = src.tr;
                if (st.parentT != null && (parent == null || worldStays)) { rt.lp = st.position; rt.lr = st.rotation; }
                if (parent != null) rt.SetParent(parent, worldStays && !pos.HasValue);
                if (pos.HasValue) { rt.position = pos.Value; rt.rotation = rot.Value; }
            }
            finally { Release(); }
            return map[original];
        }

        static GameObject CloneTree(GameObject src, GameObject parent, Dictionary<Object, Object> map)
        {
            var g = new GameObject(src.name) { tag = src.tag, layer = src.layer };
            g.activeField = src.activeField;
            map[src] = g;
            if (src.tr.GetType() != typeof(Transform)) AddRaw(g, src.tr.GetType());
            map[src.tr] = g.tr;
            g.tr.lp = src.tr.lp; g.tr.lr = src.tr.lr; g.tr.ls = src.tr.ls;
            if (parent != null) { g.tr.parentT = parent.tr; parent.tr.kids.Add(g.tr); }
            foreach (Component c in src.comps.ToArray())
                if (!(c is Transform) && !c.dead) map[c] = AddRaw(g, c.GetType());
            foreach (Transform k in src.tr.kids.ToArray()) CloneTree(k.gameObject, g, map);
            return g;
        }

        static FieldInfo[] Fields(Type t)
        {
            if (fields.TryGetValue(t, out FieldInfo[] f)) return f;
            var l = new List<FieldInfo>();
            foreach (FieldInfo x in t.GetFields(Declared))
                if (!x.IsInitOnly && !x.IsNotSerialized && (x.IsPublic || x.IsDefined(typeof(SerializeField), false))) l.Add(x);
            return fields[t] = l.ToArray();
        }

        static void CopyFields(object from, object to, Dictionary<Object, Object> map, int depth = 0)
        {
            for (Type t = from.GetType(); t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in Fields(t))
                    if (CopyValue(f.GetValue(from), f.FieldType, map, depth, out object v)) f.SetValue(to, v);
        }

        static bool CopyValue(object v, Type t, Dictionary<Object, Object> map, int depth, out object r)
        {
            r = v;
            if (typeof(Object).IsAssignableFrom(t))
            {
                if (v is Object o && map.TryGetValue(o, out Object m)) r = m;
                return true;
            }
            if (t.IsValueType || t == typeof(string)) return true;
            if (depth > 7) return false;
            bool list = t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);
            if ((t.IsArray && t.GetArrayRank() == 1) || list)
            {
                // A null array or list stays null in the clone, whereas Unity's serializer gives
                // back an empty one.
                if (v == null) return true;
                Type et = list ? t.GetGenericArguments()[0] : t.GetElementType();
                var items = new List<object>();
                foreach (object e in (IEnumerable)v)
                {
                    // Elements are copied by the same rules, so a list of lists or an array of
                    // arrays is cloned too. Unity's serializer skips nested collections like
                    // these.
                    if (!CopyValue(e, et, map, depth + 1, out object x)) return false;
                    items.Add(x);
                }
                if (list) { var nl = (IList)Activator.CreateInstance(t); foreach (object x in items) nl.Add(x); r = nl; }
                else { Array a = Array.CreateInstance(et, items.Count); for (int i = 0; i < items.Count; i++) a.SetValue(items[i], i); r = a; }
                return true;
            }
            if (!t.IsClass || !t.IsSerializable || typeof(Delegate).IsAssignableFrom(t) || t.Assembly == typeof(object).Assembly) return false;
            // A null nested object stays null in the clone, whereas Unity's serializer creates a
            // default instance of the field type.
            if (v == null) return true;
            Type vt = v.GetType();
            // The copy keeps the value's runtime type, so a subclass instance stays a subclass.
            // Unity's serializer, without SerializeReference, rebuilds it as the declared field
            // type.
            object n = vt.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(vt, true) : RuntimeHelpers.GetUninitializedObject(vt);
            CopyFields(v, n, map, depth + 1);
            r = n;
            return true;
        }

        // ---- output ----
        internal static void Write(string line, string detail)
        {
            lock (Log)
            {
                Console.WriteLine(line);
                if (detail != null)
                    foreach (string l in detail.Split('\n'))
                        if (!l.Contains(" System.Reflection.") && !l.Contains(" UnityEngine.StandIn.Engine.")) Console.WriteLine(l.TrimEnd());
                Log.Add(line);
            }
        }
    }
}
