// A plain stand-in for the Unity engine, not Unity itself: the frame loop, messages, 2D contacts and
// scene loads that the game's scripts rely on. host/ calls Frame once a frame.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        /// <summary>
        /// Every frame here advances game time by this fixed step times Time.timeScale, where
        /// Unity's frame time varies with the frame rate.
        /// </summary>
        public const float frameTime = 0.02f;

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static string nextScene;
        static readonly HashSet<(CircleCollider2D, CircleCollider2D)> contacts = new HashSet<(CircleCollider2D, CircleCollider2D)>();

        /// <summary>
        /// Start for new behaviours, the host's input, Update, coroutines, physics, then the destroys
        /// and the scene load.
        /// </summary>
        public static void Frame(Action input = null)
        {
            Time.time += Time.deltaTime;
            MonoBehaviour[] behaviours = Object.FindObjectsOfType<MonoBehaviour>();
            foreach (MonoBehaviour behaviour in behaviours)
            {
                if (!behaviour.started && Running(behaviour.gameObject))
                {
                    behaviour.started = true;
                    Send(behaviour, "Start");
                }
            }
            input?.Invoke();
            foreach (MonoBehaviour behaviour in behaviours)
            {
                if (behaviour.started)
                    Send(behaviour, "Update");
            }
            foreach (Coroutine coroutine in coroutines.ToList())
            {
                // Only a destroyed owner ends a coroutine here; in Unity deactivating its
                // GameObject stops it too.
                if (coroutine.owner.destroyed)
                    coroutine.done = true;
                else if (!coroutine.done)
                    Step(coroutine, false);
            }
            coroutines.RemoveAll(c => c.done);
            // Bodies move and contacts are sent after Update and the coroutines here, where Unity
            // steps physics before Update.
            Physics();
            foreach (GameObject g in objects.ToList())
            {
                if (g.destroyAt <= Time.time)
                    Remove(g);
            }
            if (nextScene != null)
            {
                string scene = nextScene;
                nextScene = null;
                foreach (GameObject g in objects.ToList())
                {
                    if (g.transform.parent == null && !g.kept)
                        Remove(g);
                }
                SceneManager.sceneBuilders[scene]();
            }
        }

        /// <summary>
        /// Destroys every object and sets time, the mouse and the pending scene back to their start.
        /// </summary>
        public static void Reset()
        {
            foreach (GameObject g in objects)
                g.gone = true;
            objects.Clear();
            coroutines.Clear();
            contacts.Clear();
            nextScene = null;
            Time.time = 0f;
            Time.timeScale = 1f;
            Input.mousePosition = default;
        }

        internal static void Wake(GameObject g)
        {
            foreach (MonoBehaviour behaviour in g.components.OfType<MonoBehaviour>().ToList())
                Wake(behaviour);
            foreach (Transform child in g.transform)
            {
                if (child.gameObject.activeSelf)
                    Wake(child.gameObject);
            }
        }

        internal static void Wake(MonoBehaviour behaviour)
        {
            if (!behaviour.awake)
            {
                behaviour.awake = true;
                Send(behaviour, "Awake");
            }
            Send(behaviour, "OnEnable");
        }

        internal static void Step(Coroutine coroutine, bool now)
        {
            try
            {
                object waiting = coroutine.routine.Current;
                if (!now && (waiting is WaitForSeconds ? Time.time < coroutine.resumeAt : waiting is WaitUntil until && !until.predicate()))
                    return;
                if (!coroutine.routine.MoveNext())
                    coroutine.done = true;
                else if (coroutine.routine.Current is WaitForSeconds wait)
                    coroutine.resumeAt = Time.time + wait.seconds;
            }
            catch (Exception e)
            {
                coroutine.done = true;
                Log(e);
            }
        }

        static bool Running(GameObject g)
        {
            return !g.gone && g.activeInHierarchy && g.destroyAt > Time.time;
        }

        /// <summary>
        /// Calls the behaviour's method of that name, private ones too, if it has one.
        /// </summary>
        static void Send(MonoBehaviour behaviour, string message, params object[] args)
        {
            MethodInfo method = behaviour.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (method == null || !Running(behaviour.gameObject))
                return;
            try
            {
                method.Invoke(behaviour, args);
            }
            catch (TargetInvocationException e)
            {
                Log(e.InnerException);
            }
        }

        static void Log(Exception e)
        {
            Console.WriteLine(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
        }

        static void Remove(GameObject g)
        {
            foreach (Transform child in g.transform)
                Remove(child.gameObject);
            g.gone = true;
            g.transform.SetParent(null);
            objects.Remove(g);
        }

        /// <summary>
        /// Moves each body by its velocity, then sends one message a contact when two colliders begin
        /// to overlap: a trigger message if either is a trigger, else a collision message.
        /// </summary>
        static void Physics()
        {
            foreach (Rigidbody2D body in Object.FindObjectsOfType<Rigidbody2D>())
                body.transform.position += body.linearVelocity * Time.deltaTime;
            CircleCollider2D[] colliders = Object.FindObjectsOfType<CircleCollider2D>();
            for (int i = 0; i < colliders.Length; i++)
            {
                for (int j = i + 1; j < colliders.Length; j++)
                {
                    CircleCollider2D a = colliders[i], b = colliders[j];
                    // Any two overlapping circle colliders get messages here, with no Rigidbody2D
                    // needed, and solid bodies are never pushed apart or told when they part,
                    // unlike Unity, which needs a Rigidbody2D, separates solid colliders and sends
                    // exit messages.
                    if (Vector2.Distance(a.transform.position, b.transform.position) >= Reach(a) + Reach(b))
                        contacts.Remove((a, b));
                    else if (Running(a.gameObject) && Running(b.gameObject) && contacts.Add((a, b)))
                    {
                        Touch(a, b);
                        Touch(b, a);
                    }
                }
            }
            contacts.RemoveWhere(pair => pair.Item1.destroyed || pair.Item2.destroyed);
        }

        static float Reach(CircleCollider2D collider)
        {
            Vector3 scale = collider.transform.localScale;
            return collider.radius * Math.Max(Math.Abs(scale.x), Math.Abs(scale.y));
        }

        static void Touch(Collider2D self, Collider2D other)
        {
            bool trigger = self.isTrigger || other.isTrigger;
            foreach (MonoBehaviour behaviour in self.gameObject.components.OfType<MonoBehaviour>().ToList())
            {
                if (trigger)
                    Send(behaviour, "OnTriggerEnter2D", other);
                else
                    Send(behaviour, "OnCollisionEnter2D", new Collision2D { collider = other });
            }
        }
    }
}
