// Stand-in for the Unity engine's object model: Object, GameObject, Component, Behaviour,
// MonoBehaviour and Instantiate/Destroy, with Unity's lifecycle rules (see Engine.cs for the frame).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute
    {
    }

    public class Object
    {
        private string objectName = string.Empty;
        internal bool destroyed;

        public virtual string name
        {
            get { return objectName; }
            set { objectName = value; }
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aGone = a is null || a.destroyed, bGone = b is null || b.destroyed;
            if (aGone || bGone)
                return aGone && bGone;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public override bool Equals(object o) { return o is Object other ? this == other : o == null && destroyed; }
        public override int GetHashCode() { return base.GetHashCode(); }
        public override string ToString() { return name + " (" + GetType().Name + ")"; }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return Copy(original, parent, null);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            return Copy(original, parent, Tuple.Create(position, rotation));
        }

        public static void Destroy(Object o)
        {
            if (!(o is null))
                Engine.destroyQueue.Add(o);
        }

        public static void DestroyImmediate(Object o)
        {
            if (o is GameObject go)
                go.DestroyTree();
            else if (o is Component c && !(c is Transform))
            {
                c.destroyed = true;
                c.gameObject.components.Remove(c);
            }
            else if (!(o is null))
                o.destroyed = true;
        }

        /// <summary>
        /// Copies a GameObject (or a component's GameObject) with its children and components;
        /// references into the original hierarchy point into the copy.
        /// </summary>
        static T Copy<T>(T original, Transform parent, Tuple<Vector3, Quaternion> pose) where T : Object
        {
            GameObject source = original as GameObject ?? (original as Component).gameObject;
            Scene scene = parent != null ? parent.gameObject.scene : Engine.building ?? SceneManagement.SceneManager.activeScene;
            var map = new Dictionary<Object, Object>();
            GameObject copy = CopyTree(source, scene, map);
            copy.name = source.name + "(Clone)";
            foreach (var pair in map.ToList())
            {
                if (pair.Key is Component from && !(from is Transform))
                    CopyFields(from, (Component)pair.Value, map);
            }
            copy.transform.SetParent(parent, false);
            if (pose != null)
            {
                copy.transform.position = pose.Item1;
                copy.transform.rotation = pose.Item2;
            }
            Engine.AwakeTree(copy);
            return original is GameObject ? copy as T : map[original] as T;
        }

        static GameObject CopyTree(GameObject source, Scene scene, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name, scene, source.transform is RectTransform);
            copy.activeSelfField = source.activeSelfField;
            copy.tag = source.tag;
            copy.transform.CopyPose(source.transform);
            map[source] = copy;
            map[source.transform] = copy.transform;
            foreach (Component c in source.components)
            {
                if (c is Transform)
                    continue;
                Component made = copy.Attach((Component)Activator.CreateInstance(c.GetType(), true));
                map[c] = made;
            }
            foreach (Transform child in source.transform.children)
            {
                GameObject childCopy = CopyTree(child.gameObject, scene, map);
                childCopy.transform.SetParent(copy.transform, false);
            }
            return copy;
        }

        static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            bool engineType = from.GetType().Assembly == typeof(Object).Assembly;
            for (Type t = from.GetType(); t != typeof(Component); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    bool serialized = f.IsPublic || f.IsDefined(typeof(SerializeField), false);
                    bool engineField = f.DeclaringType.Assembly == typeof(Object).Assembly;
                    if ((serialized || engineType || engineField) && t != typeof(MonoBehaviour))
                        f.SetValue(to, CopyValue(f.GetValue(from), map));
                }
            }
        }

        static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            if (value is Object o)
                return map.TryGetValue(o, out Object mapped) ? mapped : o;
            if (value is Array array)
            {
                var copy = (Array)array.Clone();
                for (int i = 0; i < copy.Length; i++)
                    copy.SetValue(CopyValue(copy.GetValue(i), map), i);
                return copy;
            }
            if (value is IList list && value.GetType().IsGenericType)
            {
                var copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list)
                    copy.Add(CopyValue(item, map));
                return copy;
            }
            if (value is Events.UnityEventBase e)
                return e.Copy();
            return value;
        }
    }

    public class Component : Object
    {
        internal GameObject owner;

        public GameObject gameObject { get { return owner; } }
        public Transform transform { get { return owner.transform; } }

        public override string name
        {
            get { return owner.name; }
            set { owner.name = value; }
        }

        public bool CompareTag(string t) { return owner.tag == t; }
        public T GetComponent<T>() { return owner.GetComponent<T>(); }
        public T[] GetComponents<T>() { return owner.GetComponents<T>(); }
        public T GetComponentInChildren<T>() { return owner.GetComponentInChildren<T>(); }
        public T[] GetComponentsInChildren<T>() { return owner.GetComponentsInChildren<T>(); }
    }

    public class Behaviour : Component
    {
        private bool enabledField = true;

        public bool enabled
        {
            get { return enabledField; }
            // Setting this only stores the flag in this stub, while Unity also calls the script's
            // OnEnable or OnDisable when the flag changes on an active object.
            set { enabledField = value; }
        }

        public bool isActiveAndEnabled { get { return enabledField && gameObject.activeInHierarchy; } }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return Engine.StartCoroutine(this, routine);
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfField = true;
        internal Scene scene;

        public Transform transform { get; }
        /// <summary>
        /// Any string can be stored here, while Unity throws when a tag that is not defined in the
        /// project is assigned.
        /// </summary>
        public string tag = "Untagged";

        public GameObject(string name, params Type[] componentTypes)
            : this(name, Engine.building, componentTypes.Contains(typeof(RectTransform)))
        {
            foreach (Type t in componentTypes)
            {
                if (t != typeof(Transform) && t != typeof(RectTransform))
                    AddComponent(t);
            }
        }

        internal GameObject(string name, Scene scene, bool rect)
        {
            this.name = name;
            this.scene = scene;
            transform = Attach(rect ? new RectTransform() : new Transform());
            if (scene != null)
                Engine.objects.Add(this);
        }

        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return activeSelfField; } }

        public bool activeInHierarchy
        {
            get { return !destroyed && activeSelfField && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            activeSelfField = value;
            // Deactivating only clears the flag in this stub, while Unity also calls OnDisable on
            // the enabled scripts of the object and its children.
            if (value)
                Engine.AwakeTree(this);
        }

        internal T Attach<T>(T c) where T : Component
        {
            c.owner = this;
            components.Add(c);
            if (scene != null)
                Engine.components.Add(c);
            return c;
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type t)
        {
            var c = Attach((Component)Activator.CreateInstance(t, true));
            Engine.AwakeTree(this);
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
            {
                if (c is T found)
                    return found;
            }
            return default(T);
        }

        public T[] GetComponents<T>() { return components.OfType<T>().ToArray(); }

        public T GetComponentInChildren<T>()
        {
            return GetComponentsInChildren<T>().FirstOrDefault();
        }

        /// <summary>The object itself, then its active children depth first.</summary>
        public T[] GetComponentsInChildren<T>()
        {
            var found = new List<T>();
            Collect(this, found);
            return found.ToArray();
        }

        static void Collect<T>(GameObject go, List<T> found)
        {
            found.AddRange(go.components.OfType<T>());
            foreach (Transform child in go.transform.children)
            {
                if (child.gameObject.activeSelf)
                    Collect(child.gameObject, found);
            }
        }

        internal void DestroyTree()
        {
            if (destroyed)
                return;
            foreach (Transform child in transform.children.ToList())
                child.gameObject.DestroyTree();
            transform.SetParent(null, true);
            destroyed = true;
            foreach (Component c in components)
                c.destroyed = true;
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }
}
