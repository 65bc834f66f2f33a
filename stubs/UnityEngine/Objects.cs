// A plain stand-in for the Unity engine, not Unity itself: objects, components and coroutines, only as
// far as the game's scripts and host/ use them. It draws nothing and plays no sound.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;

        internal virtual bool destroyed => false;

        // As in Unity, a destroyed object compares equal to null.
        public static bool operator ==(Object a, Object b) =>
            a is null || a.destroyed ? b is null || b.destroyed : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => base.Equals(other);
        public override int GetHashCode() => base.GetHashCode();

        /// <summary>
        /// The object goes at the end of the frame in which t seconds of game time have passed, and
        /// gets no message once that time has come.
        /// </summary>
        public static void Destroy(GameObject obj, float t = 0f)
        {
            // Only whole GameObjects can be destroyed here, where Unity's Destroy also takes a
            // component or an asset.
            obj.destroyAt = Math.Min(obj.destroyAt, Time.time + t);
        }

        public static void DontDestroyOnLoad(GameObject target)
        {
            target.kept = true;
        }

        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            // The rotation argument is ignored and copies have no rotation, unlike Unity, which
            // sets the copy's rotation to it.
            GameObject copy = Copy(original, null);
            copy.transform.position = position;
            return Enable(copy);
        }

        public static GameObject Instantiate(GameObject original, Transform parent)
        {
            return Enable(Copy(original, parent));
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return FindObjectsOfType<T>().FirstOrDefault();
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return Engine.objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<T>().ToArray();
        }

        static GameObject Enable(GameObject copy)
        {
            if (copy.activeInHierarchy)
                Engine.Wake(copy);
            return copy;
        }

        /// <summary>
        /// Copies the hierarchy; public fields are copied, and those that point into it point at the copy.
        /// </summary>
        static GameObject Copy(GameObject original, Transform parent)
        {
            Dictionary<Object, Object> copies = new Dictionary<Object, Object>();
            GameObject copy = Clone(original, parent, copies);
            copy.name += "(Clone)";
            foreach (KeyValuePair<Object, Object> pair in copies)
            {
                if (!(pair.Key is Component) || pair.Key is Transform)
                    continue;
                // Only public fields are copied here, where Unity copies every serialized field,
                // private ones marked SerializeField too.
                foreach (FieldInfo field in pair.Key.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
                {
                    object value = field.GetValue(pair.Key);
                    field.SetValue(pair.Value, value is Object o && copies.TryGetValue(o, out Object mapped) ? mapped : value);
                }
            }
            return copy;
        }

        static GameObject Clone(GameObject original, Transform parent, Dictionary<Object, Object> copies)
        {
            GameObject copy = new GameObject(original.name) { tag = original.tag, active = false };
            copy.transform.position = original.transform.position;
            copy.transform.localScale = original.transform.localScale;
            copy.transform.SetParent(parent);
            copies[original] = copy;
            copies[original.transform] = copy.transform;
            foreach (Component component in original.components)
            {
                Component added = (Component)Activator.CreateInstance(component.GetType());
                added.gameObject = copy;
                copy.components.Add(added);
                copies[component] = added;
            }
            foreach (Transform child in original.transform)
                Clone(child.gameObject, copy.transform, copies);
            copy.active = original.active;
            return copy;
        }
    }

    public class GameObject : Object
    {
        /// <summary>
        /// Any string is taken as a tag here, where Unity accepts only tags defined in the project.
        /// </summary>
        public string tag = "Untagged";
        internal bool active = true;
        internal bool kept;
        internal bool gone;
        internal float destroyAt = float.PositiveInfinity;
        internal readonly List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            Engine.objects.Add(this);
        }

        public Transform transform { get; }
        public bool activeSelf => active;
        internal bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        internal override bool destroyed => gone;

        public void SetActive(bool value)
        {
            bool was = activeInHierarchy;
            // Deactivating sends nothing here, where Unity sends OnDisable to the object's
            // behaviours.
            active = value;
            if (!was && activeInHierarchy)
                Engine.Wake(this);
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T { gameObject = this };
            components.Add(component);
            if (component is MonoBehaviour behaviour && activeInHierarchy)
                Engine.Wake(behaviour);
            return component;
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }

        /// <summary>
        /// This object, then its children depth first; inactive ones are passed over.
        /// </summary>
        public T GetComponentInChildren<T>()
        {
            if (!activeInHierarchy)
                return default;
            T found = GetComponent<T>();
            foreach (Transform child in transform)
                if (found == null)
                    found = child.gameObject.GetComponentInChildren<T>();
            return found;
        }

        public bool CompareTag(string tag)
        {
            return this.tag == tag;
        }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            return Engine.objects.Where(g => g.activeInHierarchy && g.tag == tag).ToArray();
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        internal override bool destroyed => gameObject.destroyed;

        public bool CompareTag(string tag)
        {
            return gameObject.CompareTag(tag);
        }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }
    }

    public class Transform : Component, IEnumerable
    {
        /// <summary>
        /// Only a world position is kept here: moving a parent leaves its children where they are,
        /// unlike Unity, whose children move with their parent.
        /// </summary>
        public Vector3 position;
        public Vector3 localScale = new Vector3(1f, 1f, 1f);
        readonly List<Transform> children = new List<Transform>();

        public Transform parent { get; private set; }

        public void SetParent(Transform newParent)
        {
            parent?.children.Remove(this);
            parent = newParent;
            parent?.children.Add(this);
        }

        public IEnumerator GetEnumerator()
        {
            return children.ToList().GetEnumerator();
        }
    }

    public class MonoBehaviour : Component
    {
        internal bool awake;
        internal bool started;

        /// <summary>
        /// Runs the routine to its first yield now; the engine goes on with it after each Update.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            Coroutine coroutine = new Coroutine { routine = routine, owner = this };
            Engine.Step(coroutine, true);
            Engine.coroutines.Add(coroutine);
            return coroutine;
        }

        public void StopCoroutine(Coroutine coroutine)
        {
            coroutine.done = true;
        }
    }

    public class Coroutine
    {
        internal IEnumerator routine;
        internal MonoBehaviour owner;
        internal float resumeAt;
        internal bool done;
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public class WaitUntil
    {
        internal readonly Func<bool> predicate;

        public WaitUntil(Func<bool> predicate)
        {
            this.predicate = predicate;
        }
    }
}
