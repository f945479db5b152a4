// Stand-in for the Unity engine's object model (Object, GameObject, Component, Behaviour, MonoBehaviour,
// Transform): only what the game's scripts call, plus new GameObject(name) and AddComponent for the host.
// Objects under an inactive parent (the host's prefabs) do not run; their clones do.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Unlike Unity, == is not overloaded here, so a destroyed object does not compare equal to
    /// null and its members stay usable.
    /// </summary>
    public class Object
    {
        public string name;
        internal bool destroyed;
        internal static readonly List<(Object obj, float time)> timedDestroys = new List<(Object obj, float time)>();

        /// <summary>
        /// With t of 0 the object is removed at once here, while Unity destroys it only after the
        /// current frame's Update loop.
        /// </summary>
        public static void Destroy(Object obj, float t = 0f)
        {
            if (obj == null) return;
            if (t > 0f) timedDestroys.Add((obj, Time.time + t));
            else obj.Remove();
        }

        internal virtual void Remove()
        {
            destroyed = true;
        }

        /// <summary>
        /// Clones the object with its components and child transforms. Fields of the clone's components
        /// that point into the original's hierarchy are pointed at the clone's counterpart, as Unity does.
        /// </summary>
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            var map = new Dictionary<Object, Object>();
            GameObject clone = original.Clone(map, null);
            clone.transform.position = position;
            clone.transform.rotation = rotation;
            foreach (Component copy in map.Values.OfType<Component>())
                for (Type t = copy.GetType(); t != typeof(Component); t = t.BaseType)
                    foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (field.GetValue(copy) is Object value && map.TryGetValue(value, out Object mapped))
                            field.SetValue(copy, mapped);
            return clone;
        }
    }

    public class GameObject : Object
    {
        internal static readonly List<GameObject> scene = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();
        public readonly Transform transform;

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            scene.Add(this);
        }

        public bool activeSelf { get; private set; } = true;

        internal bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            activeSelf = value;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        /// <summary>
        /// Unity's AddComponent also adds the components named by a RequireComponent attribute;
        /// here only T is added.
        /// </summary>
        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T { gameObject = this };
            components.Add(component);
            return component;
        }

        public static GameObject Find(string name) => scene.FirstOrDefault(go => go.name == name && go.activeInHierarchy);

        internal override void Remove()
        {
            base.Remove();
            scene.Remove(this);
            foreach (Transform child in transform.children)
                child.gameObject.Remove();
        }

        internal GameObject Clone(Dictionary<Object, Object> map, Transform parent)
        {
            GameObject clone = new GameObject(name) { activeSelf = activeSelf };
            map[this] = clone;
            map[transform] = clone.transform;
            clone.transform.parent = parent;
            clone.transform.position = transform.position;
            clone.transform.rotation = transform.rotation;
            foreach (Component component in components)
            {
                Component copy = component.Copy();
                copy.gameObject = clone;
                clone.components.Add(copy);
                map[component] = copy;
            }
            foreach (Transform child in transform.children)
                child.gameObject.Clone(map, clone.transform);
            return clone;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        internal virtual Component Copy() => (Component)MemberwiseClone();

        internal override void Remove()
        {
            base.Remove();
            gameObject.components.Remove(this);
        }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        internal override Component Copy()
        {
            MonoBehaviour copy = (MonoBehaviour)base.Copy();
            copy.started = false;
            return copy;
        }

        // Unity's messages (Start, Update, LateUpdate) are private methods found by name.
        internal void Send(string message)
        {
            GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes)?.Invoke(this, null);
        }
    }

    /// <summary>Position and a turn about the up axis; a child's position does not follow its parent.</summary>
    public class Transform : Component
    {
        public Vector3 position;
        public Quaternion rotation;
        Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 forward => rotation * Vector3.forward;

        public Transform parent
        {
            get { return parentTransform; }
            set
            {
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
            }
        }

        public Transform GetChild(int index) => children[index];

        public Vector3 InverseTransformDirection(Vector3 direction) => Quaternion.Euler(new Vector3(0, -rotation.yaw, 0)) * direction;

        /// <summary>
        /// xAngle and zAngle are ignored here, unlike Unity's Rotate, which turns about all three
        /// axes.
        /// </summary>
        public void Rotate(float xAngle, float yAngle, float zAngle)
        {
            rotation = Quaternion.Euler(new Vector3(0, rotation.yaw + yAngle, 0));
        }
    }
}
