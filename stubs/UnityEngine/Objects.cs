// Stand-in for the Unity engine: Object, GameObject, Component, Behaviour, MonoBehaviour and their lifecycle.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Imitates Unity's object model. Registry records each GameObject and attached component in
    /// creation order. A destroyed object only gets a flag and compares equal to null until Prune
    /// drops it. MonoBehaviour.Sync sends Awake once and then OnEnable, which Messages finds by
    /// reflection, as activation or enabled state changes. Instantiate goes through Cloner: it
    /// rebuilds the tree first, then copies serialized fields with references to the source tree
    /// remapped to their clones.
    /// </summary>
    public class Object
    {
        static int nextId;
        int id = ++nextId;
        string objectName = "";
        internal bool destroyed;

        public string name { get => GetName(); set => SetName(value); }
        internal virtual string GetName() => objectName;
        internal virtual void SetName(string value) => objectName = value;

        // Unity's null: a destroyed object compares equal to null.
        static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;
        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);
        public override bool Equals(object o) => ReferenceEquals(this, o) || (o == null && destroyed);
        public override int GetHashCode() => id;
        public override string ToString() => name + " (" + GetType().FullName + ")";

        // Assets (Material, Mesh, ...) are cloned member by member.
        internal virtual Object CloneAsset()
        {
            var o = (Object)MemberwiseClone();
            o.id = ++nextId;
            return o;
        }

        public static Object Instantiate(Object original) => Cloner.Instantiate(original, false, Vector3.zero, Quaternion.identity);
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Cloner.Instantiate(original, true, position, rotation);
        public static T Instantiate<T>(T original) where T : Object => (T)Instantiate((Object)original);

        /// <summary>
        /// Only sets destroyed flags and sends no OnDisable or OnDestroy, unlike Unity, which calls
        /// both on the behaviours it destroys.
        /// </summary>
        public static void DestroyImmediate(Object obj) => Registry.DestroyNow(obj);

        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            Object[] all = FindObjectsOfType(typeof(T));
            var r = new T[all.Length];
            for (int i = 0; i < all.Length; i++) r[i] = (T)all[i];
            return r;
        }
        public static Object FindObjectOfType(Type type)
        {
            Object[] all = FindObjectsOfType(type);
            return all.Length > 0 ? all[0] : null;
        }
        // Objects of active GameObjects only, in creation order.
        public static Object[] FindObjectsOfType(Type type)
        {
            var r = new List<Object>();
            if (type.IsAssignableFrom(typeof(GameObject)))
                foreach (var g in Registry.gameObjects) if (!g.destroyed && g.activeInHierarchy) r.Add(g);
            foreach (var c in Registry.components)
                if (!c.destroyed && type.IsInstanceOfType(c) && c.gameObject.activeInHierarchy) r.Add(c);
            return r.ToArray();
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeFlag = true;
        readonly Transform tr;
        /// <summary>
        /// Any string is accepted, unlike Unity, which throws when the tag is not defined.
        /// </summary>
        public string tag { get; set; } = "Untagged";

        public GameObject(string name)
        {
            this.name = name;
            tr = new Transform();
            Attach(tr);
            Registry.gameObjects.Add(this);
        }

        public Transform transform => tr;
        public GameObject gameObject => this;
        public bool activeSelf => activeFlag;
        public bool activeInHierarchy => !destroyed && activeFlag && (tr.parentT == null || tr.parentT.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (activeFlag == value) return;
            bool was = activeInHierarchy;
            activeFlag = value;
            if (was != activeInHierarchy) SyncTree(this);
        }

        // Brings every behaviour of the subtree in line with its active/enabled state (Awake, OnEnable).
        internal static void SyncTree(GameObject g)
        {
            foreach (var c in g.components.ToArray()) if (c is MonoBehaviour mb) mb.Sync();
            foreach (var child in g.tr.children.ToArray()) SyncTree(child.gameObject);
        }

        internal void Attach(Component c)
        {
            c.go = this;
            components.Add(c);
            Registry.components.Add(c);
            if (c is MonoBehaviour mb) Registry.behaviours.Add(mb);
            if (c is NavMeshAgent agent) Registry.agents.Add(agent);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(req.m_Type0) == null) AddComponent(req.m_Type0);
            var c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            if (c is MonoBehaviour mb) mb.Sync();
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (var c in components) if (c is T t) return t;
            return default;
        }
        public Component GetComponent(Type type)
        {
            foreach (var c in components) if (type.IsInstanceOfType(c)) return c;
            return null;
        }
        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive)
        {
            var all = GetComponentsInChildren<T>(includeInactive);
            return all.Length > 0 ? all[0] : default;
        }
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var r = new List<T>();
            Collect(this, includeInactive, r);
            return r.ToArray();
        }
        static void Collect<T>(GameObject g, bool includeInactive, List<T> r)
        {
            if (!includeInactive && !g.activeInHierarchy) return;
            foreach (var c in g.components) if (c is T t) r.Add(t);
            foreach (var child in g.tr.children) Collect(child.gameObject, includeInactive, r);
        }

        /// <summary>
        /// Matches the whole name only, unlike Unity, which reads a name containing '/' as a path
        /// through the hierarchy.
        /// </summary>
        public static GameObject Find(string name)
        {
            foreach (var g in Registry.gameObjects) if (!g.destroyed && g.name == name && g.activeInHierarchy) return g;
            return null;
        }
    }

    public class Component : Object
    {
        internal GameObject go;
        public GameObject gameObject => go;
        public Transform transform => go?.transform;
        internal override string GetName() => go != null ? go.name : base.GetName();
        internal override void SetName(string value) { if (go != null) go.name = value; else base.SetName(value); }
        public T GetComponent<T>() => go.GetComponent<T>();
        public Component GetComponent(Type type) => go.GetComponent(type);
        public T GetComponentInChildren<T>() => go.GetComponentInChildren<T>();
        public T GetComponentInChildren<T>(bool includeInactive) => go.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>() => go.GetComponentsInChildren<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive) => go.GetComponentsInChildren<T>(includeInactive);
    }

    public class Behaviour : Component
    {
        internal bool enabledFlag = true;
        public bool enabled
        {
            get => enabledFlag;
            set { if (enabledFlag == value) return; enabledFlag = value; if (this is MonoBehaviour mb) mb.Sync(); }
        }
        public bool isActiveAndEnabled => !destroyed && enabledFlag && go != null && go.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started, enabledState;

        // Awake once the object is first active in hierarchy (not during a scene load), then OnEnable as it becomes enabled.
        internal void Sync()
        {
            if (destroyed || go == null) return;
            bool active = go.activeInHierarchy;
            if (active && !awoken)
            {
                if (Registry.loading) return;
                awoken = true;
                Messages.Send(this, Messages.Awake);
                if (destroyed) return;
                active = go.activeInHierarchy;
            }
            bool want = active && enabledFlag;
            if (want == enabledState || (want && Registry.loading)) return;
            enabledState = want;
            // Turning off sends nothing and only clears enabledState, unlike Unity, which calls
            // OnDisable.
            if (want) Messages.Send(this, Messages.OnEnable);
        }

        public void Invoke(string methodName, float time) => FrameLoop.AddInvoke(this, methodName, time);
    }

    // Finds message methods by name (public or private, most-derived first), cached per type.
    internal static class Messages
    {
        public const int Awake = 0, OnEnable = 1, Start = 2, FixedUpdate = 3, Update = 4, LateUpdate = 5;
        static readonly string[] names = { "Awake", "OnEnable", "Start", "FixedUpdate", "Update", "LateUpdate" };
        static readonly Dictionary<Type, MethodInfo[]> cache = new Dictionary<Type, MethodInfo[]>();
        static readonly Dictionary<(Type, string), MethodInfo> byName = new Dictionary<(Type, string), MethodInfo>();

        public static MethodInfo Find(Type type, string name)
        {
            if (byName.TryGetValue((type, name), out var m)) return m;
            for (Type t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                m = t.GetMethod(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
            return byName[(type, name)] = m;
        }

        static MethodInfo[] For(Type type)
        {
            if (!cache.TryGetValue(type, out var ms))
            {
                ms = new MethodInfo[names.Length];
                for (int i = 0; i < names.Length; i++) ms[i] = Find(type, names[i]);
                cache[type] = ms;
            }
            return ms;
        }

        public static void Send(MonoBehaviour mb, int message) => Call(mb, For(mb.GetType())[message]);
        /// <summary>
        /// The return value is dropped, so an IEnumerator Start only builds its iterator and its
        /// body never runs, unlike Unity, which runs it as a coroutine.
        /// </summary>
        public static void Call(MonoBehaviour mb, MethodInfo m) => m?.Invoke(mb, BindingFlags.DoNotWrapExceptions, null, null, null);
    }

    // Every live object, in creation order.
    internal static class Registry
    {
        internal static readonly List<GameObject> gameObjects = new List<GameObject>();
        internal static readonly List<Component> components = new List<Component>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<NavMeshAgent> agents = new List<NavMeshAgent>();
        internal static bool loading;

        internal static void DestroyNow(Object o)
        {
            if (o == null) return;
            if (o is GameObject g) { DestroyTree(g); return; }
            if (o is Transform) { Debug.LogError("Can't destroy Transform component of '" + o.name + "'."); return; }
            if (o is Component c) c.go.components.Remove(c);
            o.destroyed = true;
        }

        static void DestroyTree(GameObject g)
        {
            var all = new List<GameObject>();
            Gather(g, all);
            g.transform.SetParentRaw(null);
            foreach (var x in all) { x.destroyed = true; foreach (var c in x.components) c.destroyed = true; }
        }

        static void Gather(GameObject g, List<GameObject> all)
        {
            all.Add(g);
            foreach (var child in g.transform.children) Gather(child.gameObject, all);
        }

        internal static void Prune()
        {
            gameObjects.RemoveAll(x => x.destroyed);
            components.RemoveAll(x => x.destroyed);
            behaviours.RemoveAll(x => x.destroyed);
            agents.RemoveAll(x => x.destroyed);
        }

        internal static void Clear()
        {
            foreach (var g in gameObjects) g.destroyed = true;
            foreach (var c in components) c.destroyed = true;
            gameObjects.Clear(); components.Clear(); behaviours.Clear(); agents.Clear();
            loading = false;
        }
    }

    // Instantiate: clones a hierarchy with Unity's serialization rules.
    internal static class Cloner
    {
        const BindingFlags Fields = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly;
        static readonly Assembly engine = typeof(Object).Assembly;

        internal static Object Instantiate(Object original, bool place, Vector3 position, Quaternion rotation)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            if (!(original is GameObject) && !(original is Component))
            {
                Object asset = original.CloneAsset();
                asset.name = original.name + "(Clone)";
                return asset;
            }
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<(Component, Component)>();
            GameObject root = CopyTree(source, map, pairs);
            foreach (var (src, dst) in pairs) CopyComponent(src, dst, map);
            root.name = source.name + "(Clone)";
            if (!place) { position = source.transform.position; rotation = source.transform.rotation; }
            root.transform.position = position;
            root.transform.rotation = rotation;
            if (!Registry.loading) GameObject.SyncTree(root);
            return map[original];
        }

        static GameObject CopyTree(GameObject src, Dictionary<Object, Object> map, List<(Component, Component)> pairs)
        {
            var g = new GameObject(src.name) { tag = src.tag };
            g.activeFlag = src.activeFlag;
            map[src] = g;
            map[src.transform] = g.transform;
            g.transform.CopyLocal(src.transform);
            foreach (var c in src.components)
            {
                if (c is Transform) continue;
                var d = (Component)Activator.CreateInstance(c.GetType(), true);
                g.Attach(d);
                map[c] = d;
                pairs.Add((c, d));
            }
            foreach (var child in src.transform.children) CopyTree(child.gameObject, map, pairs).transform.SetParentRaw(g.transform);
            return g;
        }

        static void CopyComponent(Component src, Component dst, Dictionary<Object, Object> map)
        {
            if (src is Behaviour b) ((Behaviour)dst).enabledFlag = b.enabledFlag;
            CopyFields(src, dst, src.GetType(), map, 0);
        }

        // Serialized fields: public, not readonly/[NonSerialized], of a serializable type.
        // Engine components copy all their state fields except [NonSerialized] ones.
        static void CopyFields(object src, object dst, Type type, Dictionary<Object, Object> map, int depth)
        {
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                bool builtin = t.Assembly == engine;
                foreach (var f in t.GetFields(Fields))
                {
                    if (f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute))) continue;
                    // Private fields are skipped even with [SerializeField], unlike Unity, which
                    // copies them.
                    if (!builtin && (!f.IsPublic || !Serializable(f.FieldType))) continue;
                    f.SetValue(dst, Copy(f.GetValue(src), f.FieldType, map, depth));
                }
            }
        }

        static bool PlainClass(Type t) =>
            t.IsClass && t.IsDefined(typeof(SerializableAttribute), false) && !t.IsArray && t != typeof(string) && !typeof(Object).IsAssignableFrom(t)
            && !typeof(Delegate).IsAssignableFrom(t) && t.Assembly != typeof(object).Assembly && !t.IsAbstract;

        static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);

        static bool Serializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsValueType) return t.Assembly == engine || t.IsDefined(typeof(SerializableAttribute), false);
            if (t.IsArray) return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
            if (IsList(t)) return Serializable(t.GetGenericArguments()[0]);
            return PlainClass(t);
        }

        static object Copy(object v, Type declared, Dictionary<Object, Object> map, int depth)
        {
            if (v == null)
            {
                // Unity's serializer never leaves a serialized array, list or plain class null.
                if (depth > 7) return null;
                if (declared.IsArray) return Array.CreateInstance(declared.GetElementType(), 0);
                if (IsList(declared) || PlainClass(declared)) return New(declared);
                return null;
            }
            if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
            Type t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string || v is Delegate) return v;
            if (t.IsValueType)
            {
                if (t.Assembly == engine) return v;
                object boxed = v;
                CopyFields(v, boxed, t, map, depth + 1);
                return boxed;
            }
            if (v is Array a)
            {
                Type et = t.GetElementType();
                var r = Array.CreateInstance(et, a.Length);
                for (int i = 0; i < a.Length; i++) r.SetValue(Copy(a.GetValue(i), et, map, depth + 1), i);
                return r;
            }
            if (IsList(t))
            {
                Type et = t.GetGenericArguments()[0];
                var src = (System.Collections.IList)v;
                var r = (System.Collections.IList)Activator.CreateInstance(t);
                foreach (var e in src) r.Add(Copy(e, et, map, depth + 1));
                return r;
            }
            if (PlainClass(t))
            {
                if (depth > 7) return null;
                object r = New(t);
                CopyFields(v, r, t, map, depth + 1);
                return r;
            }
            return v;
        }

        // Like Unity's serializer, a class without a parameterless constructor is made without one.
        static object New(Type t) =>
            t.GetConstructor(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(t, true)
                : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
    }
}
