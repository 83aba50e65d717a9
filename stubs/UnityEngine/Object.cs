// Stand-in for Unity's object model (UnityEngine.Object, GameObject, Component, Transform, Behaviour, MonoBehaviour):
// the hierarchy, components, activation and the "fake null" of destroyed objects, as far as the game's scripts use them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        string _name = "";
        public virtual string name { get => _name; set => _name = value ?? ""; }

        static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;
        public static implicit operator bool(Object o) => !IsNull(o);
        public static bool operator ==(Object a, Object b) { bool an = IsNull(a), bn = IsNull(b); return an || bn ? an && bn : ReferenceEquals(a, b); }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object o) => o is Object ob ? this == ob : (o == null && IsNull(this));
        public override int GetHashCode() => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);

        public static void Destroy(Object o) => Engine.Destroy(o, false);
        public static void DestroyImmediate(Object o) => Engine.Destroy(o, true);
        public static void DontDestroyOnLoad(Object o)
        {
            GameObject go = o as GameObject ?? (o as Component)?.gameObject;
            // The stub marks the root of whatever hierarchy o sits in. Unity applies
            // DontDestroyOnLoad only to root objects and warns when given a child.
            if (go != null) go.transform.root.gameObject.keep = true;
        }

        public static Object Instantiate(Object original) => Engine.Clone(original, null, null, null);
        public static Object Instantiate(Object original, Transform parent) => Engine.Clone(original, parent, null, null);
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Engine.Clone(original, null, position, rotation);
        public static T Instantiate<T>(T original) where T : Object => (T)Engine.Clone(original, null, null, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Engine.Clone(original, parent, null, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Engine.Clone(original, null, position, rotation);
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfField = true;
        internal bool keep;          // DontDestroyOnLoad
        internal bool asset;         // a prefab: never receives messages
        internal bool placeholder;   // made for a scene or a prefab: GetComponent<T> gives the component the scene would have held
        internal string scene;
        public string tag = "Untagged";

        public GameObject(string name)
        {
            this.name = name;
            asset = Engine.buildingAsset;
            placeholder = Engine.building || Engine.buildingAsset;
            scene = Engine.buildingScene ?? Engine.ActiveScene;
            // Every object here starts with a RectTransform at index 0, which the transform
            // property relies on. Unity gives an ordinary GameObject a plain Transform.
            AddComponentInternal(typeof(RectTransform), false);
            if (!asset) Engine.objects.Add(this);
        }

        public Transform transform => (Transform)components[0];
        public GameObject gameObject => this;
        public bool activeSelf => activeSelfField;
        public bool activeInHierarchy => !destroyed && activeSelfField && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (activeSelfField == value || destroyed) return;
            bool was = activeInHierarchy;
            activeSelfField = value;
            bool now = activeInHierarchy;
            if (was == now || asset) return;
            if (now) Engine.Activate(this); else Engine.Deactivate(this);
        }

        public static GameObject Find(string name) => Engine.Find(name);

        public T AddComponent<T>() where T : Component => (T)AddComponentInternal(typeof(T), true);
        public Component AddComponent(Type t) => AddComponentInternal(t, true);

        internal Component AddComponentInternal(Type t, bool messages)
        {
            if (t == typeof(Transform)) t = typeof(RectTransform);
            var c = (Component)Activator.CreateInstance(t, true);
            c.gameObjectField = this;
            c.name = name;
            Engine.InitSerializedFields(c);
            components.Add(c);
            if (messages) Engine.Added(c);
            return c;
        }

        public T GetComponent<T>() where T : class
        {
            foreach (var c in components) if (!c.destroyed && c is T t) return t;
            if (placeholder && !destroyed) return Engine.MakeMissing(this, typeof(T)) as T;
            return null;
        }
        public T GetComponentInChildren<T>() where T : class
        {
            var found = FindInChildren<T>(this);
            if (found != null) return found;
            return GetComponent<T>();
        }
        static T FindInChildren<T>(GameObject g) where T : class
        {
            foreach (var c in g.components) if (!c.destroyed && c is T t) return t;
            foreach (Transform ch in g.transform) { if (!ch.gameObject.activeSelfField) continue; var f = FindInChildren<T>(ch.gameObject); if (f != null) return f; }
            return null;
        }
        public T GetComponentInParent<T>() where T : class
        {
            // This walks up through inactive objects too. Unity's default GetComponentInParent
            // matches only components on active GameObjects.
            for (Transform t = transform; t != null; t = t.parent)
                foreach (var c in t.gameObject.components) if (!c.destroyed && c is T x) return x;
            return null;
        }
    }

    public class Component : Object
    {
        internal GameObject gameObjectField;
        public GameObject gameObject => gameObjectField;
        public Transform transform => gameObjectField?.transform;
        public T GetComponent<T>() where T : class => gameObject?.GetComponent<T>();
        public T GetComponentInChildren<T>() where T : class => gameObject?.GetComponentInChildren<T>();
        public T GetComponentInParent<T>() where T : class => gameObject?.GetComponentInParent<T>();
        public bool CompareTag(string t) => gameObject.tag == t;
        public override string name { get => gameObjectField != null ? gameObjectField.name : base.name; set { if (gameObjectField != null) gameObjectField.name = value; else base.name = value; } }
        internal virtual void Tick(float dt) { }
    }

    public class Behaviour : Component
    {
        internal bool enabledField = true;
        public bool enabled
        {
            get => enabledField;
            set
            {
                if (enabledField == value) return;
                enabledField = value;
                // Only enabling sends a message here: setting enabled to false sends no OnDisable.
                // Unity calls OnDisable on an active, enabled MonoBehaviour.
                if (value && this is MonoBehaviour mb && gameObject != null && gameObject.activeInHierarchy && mb.awoken) Engine.Send(mb, "OnEnable");
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;
        internal List<Coroutine> coroutines = new List<Coroutine>();

        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);
        public void StopCoroutine(Coroutine c) { if (c != null) c.done = true; }
        public void StopAllCoroutines() { foreach (var c in coroutines) c.done = true; }
        public void Invoke(string method, float delay) => Engine.invokes.Add(new Engine.Invocation { target = this, method = method, time = Time.time + delay });
        public void CancelInvoke() => Engine.invokes.RemoveAll(i => ReferenceEquals(i.target, this));
        public void CancelInvoke(string method) => Engine.invokes.RemoveAll(i => ReferenceEquals(i.target, this) && i.method == method);
        public static void print(object o) => Debug.Log(o);
    }

    public class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal object wait;
        internal float waitUntil;
        internal bool done;
    }
    public class YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction { internal float seconds; public WaitForSeconds(float s) { seconds = s; } }
    public sealed class WaitForFixedUpdate : YieldInstruction { }
    public sealed class WaitForEndOfFrame : YieldInstruction { }

    [AttributeUsage(AttributeTargets.Field)] public class HeaderAttribute : Attribute { public HeaderAttribute(string h) { } }
    [AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute { }
}
