// Stand-in for the Unity player loop (not Unity API): the world of objects, the frame loop with its messages, coroutines,
// Invoke, triggers, deferred Destroy, scene loading through registered builders, and the prefab and clip tables that the
// start program registers. play/ and tests/ drive it through the public members of Engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        public const float FrameTime = 1f / 30f;
        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<Component> components = new List<Component>();   // in the order they were added
        internal static List<Coroutine> coroutines = new List<Coroutine>();
        internal static List<Invocation> invokes = new List<Invocation>();
        internal static HashSet<Object> toDestroy = new HashSet<Object>();
        internal static bool building, buildingAsset;
        internal static string buildingScene;
        static List<Component> deferredAwake;
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static readonly List<KeyValuePair<string, Action<GameObject>>> prefabBuilders = new List<KeyValuePair<string, Action<GameObject>>>();
        internal static readonly Dictionary<string, Object> resources = new Dictionary<string, Object>();
        internal static readonly Dictionary<string, Clip> clips = new Dictionary<string, Clip>();
        static string pendingScene;
        static readonly HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();
        static float fixedAccumulator;

        internal class Invocation { public MonoBehaviour target; public string method; public float time; }
        internal class Clip { public float length; public string method; public object arg; public float at; }

        /// <summary>Set by Application.Quit.</summary>
        public static bool Quit;
        public static string ActiveScene = "";
        public static string ResourcesDir = System.IO.Path.Combine(AppContext.BaseDirectory, "Resources");
        /// <summary>Where Debug.Log and logged exceptions go.</summary>
        public static Action<string> Log = s => Console.WriteLine(s);

        public static void Reset(string prefsFile = null, string resourcesDir = null)
        {
            foreach (var g in objects.ToList()) { g.destroyed = true; foreach (var c in g.components) c.destroyed = true; }
            objects.Clear(); components.Clear(); coroutines.Clear(); invokes.Clear(); toDestroy.Clear(); touching.Clear(); resources.Clear();
            pendingScene = null; Quit = false; ActiveScene = ""; fixedAccumulator = 0;
            Time.Reset(); Input.Reset(); AsyncOperation.open.Clear(); UI.InputField.focused = null;
            ResourcesDir = resourcesDir ?? System.IO.Path.Combine(AppContext.BaseDirectory, "Resources");
            PlayerPrefs.Load(prefsFile ?? System.IO.Path.Combine(AppContext.BaseDirectory, "playerprefs.txt"));
        }

        public static void RegisterScene(string name, Action build) => scenes[name] = build;
        public static void RegisterPrefab(string pathOrPrefix, Action<GameObject> build) => prefabBuilders.Add(new KeyValuePair<string, Action<GameObject>>(pathOrPrefix, build));
        /// <summary>A placeholder animation clip: the Animator stays in the state for length seconds and, at eventTime (half the length when -1), sends eventMethod(eventArg) to the components of its object.</summary>
        public static void RegisterClip(string state, float length, string eventMethod = null, object eventArg = null, float eventTime = -1)
            => clips[state] = new Clip { length = length, method = eventMethod, arg = eventArg, at = eventTime < 0 ? length / 2 : eventTime };
        public static void PressKey(KeyCode k) => Input.pending.Add(k);
        /// <summary>Types into the input field that ActivateInputField focused last, if it is enabled and active (Unity's takes no typing else).</summary>
        public static void Type(string text) { var f = UI.InputField.focused; if (f && f.enabled && f.gameObject.activeInHierarchy) f.text = text; }
        public static IEnumerable<GameObject> Roots() => objects.Where(g => g.transform.parent == null && !g.destroyed).ToList();
        /// <summary>The component an object holds, without making one on a placeholder.</summary>
        public static T Peek<T>(GameObject g) where T : class => g.components.OfType<T>().FirstOrDefault(c => !(c as Object).destroyed);
        public static void Run(float seconds) { int n = (int)Math.Round(seconds / FrameTime); for (int i = 0; i < n && !Quit; i++) Step(); }

        // ---------- scenes ----------
        internal static void LoadScene(string name) => pendingScene = name;
        internal static void BuildScene(string name, bool additive)
        {
            if (!additive)
            {
                foreach (var g in objects.ToList()) if (g.transform.parent == null && !g.keep) Destroy(g, true);
                ActiveScene = name;
            }
            // The roots of the old scene are already destroyed and ActiveScene already renamed
            // before this check, so a name with no builder leaves an empty world; Unity's
            // LoadScene of an unknown scene logs an error and keeps the current scene.
            if (!scenes.TryGetValue(name, out var build)) { Log("[scene " + name + " has no builder]"); return; }
            bool was = building; string wasScene = buildingScene; var wasDeferred = deferredAwake;
            building = true; buildingScene = name; deferredAwake = new List<Component>();
            try { build(); }
            finally
            {
                var list = deferredAwake;
                building = was; buildingScene = wasScene; deferredAwake = wasDeferred;
                foreach (var c in list) if (!c.destroyed && c.gameObject.activeInHierarchy) Wake(c);
            }
        }
        internal static void UnloadScene(string name)
        {
            foreach (var g in objects.ToList()) if (g.transform.parent == null && g.scene == name && !g.keep) Destroy(g, true);
        }

        // ---------- components and messages ----------
        internal static void Added(Component c)
        {
            if (c.gameObject.asset) return;
            components.Add(c);
            if (building && deferredAwake != null) { deferredAwake.Add(c); return; }
            if (c.gameObject.activeInHierarchy) Wake(c);
        }
        static void Wake(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                if (!mb.awoken) { mb.awoken = true; Send(mb, "Awake"); }
                if (mb.enabledField && !mb.destroyed && mb.gameObject.activeInHierarchy) Send(mb, "OnEnable");
            }
        }
        internal static void Activate(GameObject g)
        {
            foreach (var c in g.components.ToList()) if (!c.destroyed && components.Contains(c)) Wake(c);
            foreach (Transform ch in g.transform) if (ch.gameObject.activeSelfField) Activate(ch.gameObject);
        }
        internal static void Deactivate(GameObject g)
        {
            // OnDisable goes to every awoken MonoBehaviour here, enabled or not, whereas Unity
            // sends it only to behaviours that were enabled.
            foreach (var c in g.components) if (c is MonoBehaviour mb) { foreach (var co in mb.coroutines) co.done = true; if (mb.awoken) Send(mb, "OnDisable"); }
            foreach (Transform ch in g.transform) Deactivate(ch.gameObject);
        }

        static readonly Dictionary<(System.Type, string), MethodInfo> methodCache = new Dictionary<(System.Type, string), MethodInfo>();
        internal static MethodInfo FindMethod(System.Type t, string name)
        {
            if (methodCache.TryGetValue((t, name), out var m)) return m;
            for (System.Type x = t; x != null && m == null; x = x.BaseType)
                m = x.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).FirstOrDefault(mi => mi.Name == name);
            return methodCache[(t, name)] = m;
        }
        internal static void Send(Component c, string message, params object[] args)
        {
            var m = FindMethod(c.GetType(), message);
            if (m == null) return;
            var ps = m.GetParameters();
            object[] a = ps.Length == 0 ? null : ps.Select((p, i) => i < args.Length ? Convert(args[i], p.ParameterType) : p.DefaultValue).ToArray();
            Call(() => m.Invoke(c, a));
        }
        static object Convert(object v, System.Type t) => v == null || t.IsInstanceOfType(v) ? v : System.Convert.ChangeType(v, t);
        internal static void Call(Action a)
        {
            try { a(); }
            catch (Exception e)
            {
                while (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
                Log(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
            }
        }
        /// <summary>Sends an animation event by method name to the components of an object, as Unity does.</summary>
        internal static void SendToObject(GameObject g, string method, object arg)
        {
            foreach (var c in g.components.ToList()) if (c is MonoBehaviour mb && !mb.destroyed) Send(mb, method, arg == null ? new object[0] : new[] { arg });
        }

        /// <summary>Unity's serializer gives inspector fields a value: empty arrays, lists and strings, and instances of [Serializable] classes.</summary>
        internal static void InitSerializedFields(object o)
        {
            for (System.Type t = o.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.GetValue(o) != null || f.IsNotSerialized) continue;
                    // Only public fields get a value here; Unity's serializer also fills private
                    // fields marked [SerializeField].
                    if (!f.IsPublic) continue;
                    System.Type ft = f.FieldType;
                    if (ft == typeof(string)) f.SetValue(o, "");
                    else if (ft.IsArray && ft.GetArrayRank() == 1) f.SetValue(o, Array.CreateInstance(ft.GetElementType(), 0));
                    else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(o, Activator.CreateInstance(ft));
                    else if (ft.IsClass && !typeof(Object).IsAssignableFrom(ft) && !typeof(Delegate).IsAssignableFrom(ft) && ft.IsSerializable
                             && ft.Assembly != typeof(object).Assembly && ft.GetConstructor(System.Type.EmptyTypes) != null)
                    { var v = Activator.CreateInstance(ft); InitSerializedFields(v); f.SetValue(o, v); }
                }
        }

        /// <summary>What a placeholder object gives for GetComponent&lt;T&gt;: the component the scene would have held.</summary>
        internal static object MakeMissing(GameObject g, System.Type t)
        {
            if (t == typeof(Collider)) t = typeof(SphereCollider);
            if (!typeof(Component).IsAssignableFrom(t) || t.IsAbstract || t.IsInterface) return null;
            if (typeof(Transform).IsAssignableFrom(t)) return g.transform;
            return g.AddComponent(t);
        }

        // ---------- coroutines ----------
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine { owner = owner, routine = routine };
            if (owner.gameObject != null && !owner.gameObject.activeInHierarchy)
            {
                Log("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                co.done = true; return co;
            }
            owner.coroutines.Add(co);
            coroutines.Add(co);
            Advance(co);
            return co;
        }
        static void Advance(Coroutine co)
        {
            if (co.done) return;
            bool more = false;
            try { more = co.routine.MoveNext(); }
            catch (Exception e) { Log(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace); }
            if (!more) { co.done = true; return; }
            co.wait = co.routine.Current;
            if (co.wait is WaitForSeconds w) co.waitUntil = Time.time + w.seconds;
        }
        static void RunCoroutines(Func<Coroutine, bool> ready)
        {
            foreach (var co in coroutines.ToList())
            {
                if (co.done) continue;
                if (co.owner.destroyed || co.owner.gameObject != null && (co.owner.gameObject.destroyed || !co.owner.gameObject.activeInHierarchy)) { co.done = true; continue; }
                if (ready(co)) Advance(co);
            }
            coroutines.RemoveAll(c => c.done);
            foreach (var c in components) if (c is MonoBehaviour mb && mb.coroutines.Count > 0) mb.coroutines.RemoveAll(x => x.done);
        }
        /// <summary>
        /// A yielded WWW counts as ready on the next pass, while Unity waits until the download is
        /// done.
        /// </summary>
        static bool ReadyInUpdate(Coroutine co) => co.wait switch
        {
            null => true,
            WaitForSeconds _ => Time.time >= co.waitUntil - 1e-5f,
            WaitForFixedUpdate _ => false,
            WaitForEndOfFrame _ => false,
            AsyncOperation op => op.isDone,
            WWW _ => true,
            Coroutine c => c.done,
            _ => true,
        };

        // ---------- the frame ----------
        public static void Step()
        {
            Time.BeginFrame();
            Input.BeginFrame();
            foreach (var c in components.ToList())
                if (c is MonoBehaviour mb && !mb.started && mb.awoken && mb.enabledField && !mb.destroyed && mb.gameObject.activeInHierarchy)
                { mb.started = true; Send(mb, "Start"); }
            // Each fixed step is FrameTime long and scaled by Time.timeScale, so at scale 1 every
            // frame runs exactly one FixedUpdate, and none at scale 0. Unity's fixed step is
            // Time.fixedDeltaTime, 0.02 seconds by default.
            fixedAccumulator += FrameTime * Time.timeScale;
            while (fixedAccumulator >= FrameTime - 1e-6f)
            {
                fixedAccumulator -= FrameTime;
                Time.inFixed = true;
                Dispatch("FixedUpdate");
                foreach (var c in components.ToList()) if (c is Rigidbody rb && !rb.destroyed && rb.gameObject.activeInHierarchy) rb.Tick(FrameTime);
                Triggers();
                RunCoroutines(co => co.wait is WaitForFixedUpdate);
                Time.inFixed = false;
            }
            Dispatch("Update");
            foreach (var inv in invokes.ToList())
                if (Time.time >= inv.time - 1e-5f)
                {
                    invokes.Remove(inv);
                    if (inv.target.destroyed) continue;
                    var m = FindMethod(inv.target.GetType(), inv.method);
                    if (m != null) Call(() => m.Invoke(inv.target, null));
                }
            RunCoroutines(ReadyInUpdate);
            foreach (var c in components.ToList()) if (!(c is Rigidbody) && !c.destroyed && c.gameObject.activeInHierarchy && (!(c is Behaviour b) || b.enabledField)) c.Tick(Time.deltaTime);
            RunCoroutines(co => co.wait is WaitForEndOfFrame);
            foreach (var o in toDestroy.ToList()) Destroy(o, true);
            toDestroy.Clear();
            AsyncOperation.Finish();
            if (pendingScene != null) { var s = pendingScene; pendingScene = null; BuildScene(s, false); }
        }
        static void Dispatch(string message)
        {
            foreach (var c in components.ToList())
                if (c is MonoBehaviour mb && mb.started && mb.enabledField && !mb.destroyed && mb.gameObject.activeInHierarchy) Send(mb, message);
        }

        /// <summary>
        /// Only OnTriggerEnter is sent here, never OnTriggerStay or OnTriggerExit. Any two enabled
        /// colliders on different objects count, with no isTrigger flag and no Rigidbody needed,
        /// unlike Unity.
        /// </summary>
        static void Triggers()
        {
            var live = components.OfType<Collider>().Where(c => c.enabled && !c.destroyed && c.gameObject.activeInHierarchy).ToList();
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < live.Count; i++)
                for (int j = i + 1; j < live.Count; j++)
                {
                    Collider a = live[i], b = live[j];
                    if (a.gameObject == b.gameObject) continue;
                    if (!Collider.Overlap(a, b)) continue;
                    now.Add((a, b));
                    if (touching.Contains((a, b))) continue;
                    foreach (var mb in a.gameObject.components.OfType<MonoBehaviour>().ToList()) if (a.enabled && b.enabled && mb.enabledField) Send(mb, "OnTriggerEnter", b);
                    foreach (var mb in b.gameObject.components.OfType<MonoBehaviour>().ToList()) if (a.enabled && b.enabled && mb.enabledField) Send(mb, "OnTriggerEnter", a);
                }
            touching.Clear();
            touching.UnionWith(now);
        }

        // ---------- destroy, find, clone ----------
        internal static void Destroy(Object o, bool now)
        {
            if (ReferenceEquals(o, null) || o.destroyed) return;
            if (!now) { toDestroy.Add(o); return; }
            if (o is GameObject g)
            {
                foreach (Transform ch in g.transform) Destroy(ch.gameObject, true);
                foreach (var c in g.components) Kill(c);
                g.destroyed = true;
                g.transform.parentField?.children.Remove(g.transform);
                objects.Remove(g);
            }
            else if (o is Component c)
            {
                if (c is Transform) Destroy(c.gameObject, true);
                else { Kill(c); c.gameObject.components.Remove(c); }
            }
            else o.destroyed = true;
        }
        /// <summary>
        /// No OnDisable or OnDestroy message is sent to a destroyed behaviour here, unlike Unity.
        /// </summary>
        static void Kill(Component c)
        {
            c.destroyed = true;
            components.Remove(c);
            if (c is MonoBehaviour mb) foreach (var co in mb.coroutines) co.done = true;
            invokes.RemoveAll(i => ReferenceEquals(i.target, c));
        }

        internal static GameObject Find(string path)
        {
            if (string.IsNullOrEmpty(path)) return null;
            path = path.TrimStart('/');
            string first = path.Split('/')[0];
            var roots = objects.Where(g => g.transform.parent == null && !g.destroyed).ToList();
            GameObject start = roots.FirstOrDefault(g => g.name == first && g.activeSelfField) ?? roots.FirstOrDefault(g => g.name == first);
            if (start == null && !path.Contains('/'))
            {
                // This search, and the root lookup above it, falls back to inactive objects.
                // Unity's GameObject.Find returns only active ones.
                start = Search(roots, first, true) ?? Search(roots, first, false);
                if (start != null) return start;
            }
            // A name that matches nothing gives a new placeholder object, and a missing child on
            // the path is made too, where Unity's GameObject.Find returns null.
            if (start == null) { bool was = building; building = true; start = new GameObject(first); building = was; start.placeholder = true; }
            return path.Contains('/') ? FindChild(start.transform, path.Substring(first.Length + 1), true).gameObject : start;
        }
        static GameObject Search(IEnumerable<GameObject> gs, string name, bool activeOnly)
        {
            foreach (var g in gs)
            {
                if (activeOnly && !g.activeSelfField) continue;
                if (g.name == name) return g;
                var f = Search(g.transform.children.Select(t => t.gameObject), name, activeOnly);
                if (f != null) return f;
            }
            return null;
        }
        internal static Transform FindChild(Transform t, string path, bool make)
        {
            foreach (var part in path.Split('/'))
            {
                if (part.Length == 0) continue;
                var next = t.children.FirstOrDefault(c => c.name == part);
                if (next == null)
                {
                    if (!make) return null;
                    bool wasA = buildingAsset; buildingAsset = t.gameObject.asset;
                    bool was = building; building = true;
                    var g = new GameObject(part);
                    building = was; buildingAsset = wasA;
                    g.placeholder = true;
                    g.transform.SetParent(t, false);
                    next = g.transform;
                }
                t = next;
            }
            return t;
        }

        internal static Object Clone(Object original, Transform parent, Vector3? pos, Quaternion? rot)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject src = original as GameObject ?? (original as Component)?.gameObject;
            if (src == null) return original;
            var map = new Dictionary<object, object>();
            var made = new List<Component>();
            GameObject copy = CloneTree(src, map, made);
            copy.name = src.name + "(Clone)";
            copy.transform.localPosition = src.transform.localPosition;
            if (parent != null) copy.transform.SetParent(parent, false);
            if (pos.HasValue) copy.transform.position = pos.Value;
            if (rot.HasValue) copy.transform.rotation = rot.Value;
            foreach (var c in made) Remap(c, map);
            foreach (var c in made) { if (c is Transform) continue; components.Add(c); }
            if (copy.activeInHierarchy) Activate(copy);
            return original is Component oc ? (Object)map[oc] : copy;
        }
        static GameObject CloneTree(GameObject src, Dictionary<object, object> map, List<Component> made)
        {
            bool wasA = buildingAsset; buildingAsset = true;
            var g = new GameObject(src.name);
            buildingAsset = wasA;
            g.asset = false; g.placeholder = src.placeholder; g.tag = src.tag; g.activeSelfField = src.activeSelfField;
            g.scene = ActiveScene;
            objects.Add(g);
            map[src] = g;
            var t = g.transform; var st = src.transform;
            map[st] = t;
            t.localPosition = st.localPosition; t.localRotation = st.localRotation; t.localScale = st.localScale;
            if (st is RectTransform sr) ((RectTransform)t).sizeDelta = sr.sizeDelta;
            foreach (var c in src.components)
            {
                if (c is Transform || c.destroyed) continue;
                // The memberwise copy carries every field, private and non-serialized ones
                // included, where Unity's Instantiate copies only serialized fields and leaves the
                // rest at their initial values.
                var k = (Component)MemberwiseCopy(c);
                k.gameObjectField = g;
                if (k is MonoBehaviour mb) { mb.awoken = false; mb.started = false; }
                g.components.Add(k);
                map[c] = k; made.Add(k);
            }
            foreach (var ch in st.children)
            {
                var cc = CloneTree(ch.gameObject, map, made);
                cc.transform.parentField = t; t.children.Add(cc.transform);
            }
            return g;
        }
        static readonly MethodInfo memberwise = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);
        static object MemberwiseCopy(object o) => memberwise.Invoke(o, null);
        static void Remap(object o, Dictionary<object, object> map)
        {
            for (System.Type t = o.GetType(); t != null && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.Name == "gameObjectField") continue;
                    if (f.Name == "coroutines") { f.SetValue(o, new List<Coroutine>()); continue; }
                    object v = f.GetValue(o);
                    if (v == null) continue;
                    // A dictionary field gets a copy of the original's entries; Unity does not
                    // serialize dictionaries, so its clone keeps what the field initializer made.
                    if (v is IDictionary) { f.SetValue(o, Activator.CreateInstance(v.GetType(), v)); continue; }
                    if (v is Object uo) { if (map.TryGetValue(uo, out var m)) f.SetValue(o, m); }
                    else if (v is Array arr && !f.FieldType.GetElementType().IsPrimitive)
                    {
                        var na = (Array)arr.Clone();
                        for (int i = 0; i < na.Length; i++) if (na.GetValue(i) is Object e && map.TryGetValue(e, out var m)) na.SetValue(m, i);
                        f.SetValue(o, na);
                    }
                    else if (v is Array pa) f.SetValue(o, pa.Clone());
                    else if (v is IList list && v.GetType().IsGenericType && !(v is Delegate))
                    {
                        var nl = (IList)Activator.CreateInstance(v.GetType());
                        foreach (var e in list) nl.Add(e is Object ue && map.TryGetValue(ue, out var m) ? m : e);
                        f.SetValue(o, nl);
                    }
                    else if (v.GetType().IsSerializable && v.GetType().IsClass && !(v is string) && !(v is Delegate) && v.GetType().Assembly != typeof(object).Assembly)
                    {
                        var nv = MemberwiseCopy(v); Remap(nv, map); f.SetValue(o, nv);
                    }
                }
        }

        // ---------- resources ----------
        internal static Object LoadResource(string path, System.Type want)
        {
            if (resources.TryGetValue(path + "|" + want?.Name, out var got)) return got;
            Object r;
            string file = System.IO.Path.Combine(ResourcesDir, path + ".txt");
            if (want == typeof(TextAsset) || want == null && System.IO.File.Exists(file))
                r = System.IO.File.Exists(file) ? new TextAsset(System.IO.File.ReadAllText(file)) { name = path } : null;
            else if (want == typeof(AudioClip) || want == null && path.Contains("/sound/")) r = new AudioClip { name = path };
            else if (want == typeof(Sprite)) r = new Sprite { name = path };
            else
            {
                bool was = buildingAsset; buildingAsset = true;
                var g = new GameObject(path.Substring(path.LastIndexOf('/') + 1));
                try
                {
                    foreach (var kv in prefabBuilders)
                        if (kv.Key == path || kv.Key.EndsWith("/") && path.StartsWith(kv.Key)) { kv.Value(g); break; }
                }
                finally { buildingAsset = was; }
                // A path that no prefab builder matches still gives an empty GameObject, and it is
                // cached as such; Unity's Resources.Load returns null for a missing asset.
                r = g;
                if (want != null && want != typeof(GameObject) && typeof(Component).IsAssignableFrom(want)) r = (Object)g.GetComponent<Component>();
            }
            resources[path + "|" + want?.Name] = r;
            return r;
        }
    }
}
