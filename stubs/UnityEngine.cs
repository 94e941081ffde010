// Stand-in for the Unity engine, namespace UnityEngine: not Unity, only the members that the game's
// scripts and the console player call. Frames of simulated time run the scripts' messages and
// coroutines, scene loads go to the player's builders, and a destroyed object equals null.
// Nothing is drawn and no sound plays.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;

        // Destroys at the end of the frame; a GameObject takes its components and children with it.
        public static void Destroy(Object obj)
        {
            Engine.toDestroy.Add(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject gameObject = target as GameObject ?? ((Component)target).gameObject;
            gameObject.keep = true;
        }

        // Components of type T on active objects, in the order the objects were made.
        public static T[] FindObjectsOfType<T>() where T : Component
        {
            List<T> found = new List<T>();
            foreach (GameObject gameObject in GameObject.all)
            {
                if (gameObject.activeInHierarchy)
                {
                    foreach (Component component in gameObject.components)
                    {
                        if (component is T match)
                        {
                            found.Add(match);
                        }
                    }
                }
            }
            return found.ToArray();
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = ReferenceEquals(a, null) || a.destroyed;
            bool bNull = ReferenceEquals(b, null) || b.destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public override bool Equals(object other)
        {
            return other is Object o && this == o;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }

    public class GameObject : Object
    {
        internal static List<GameObject> all = new List<GameObject>();
        internal List<Component> components = new List<Component>();
        internal bool keep;
        private bool activeSelf = true;

        public string name;
        public GameObject parent;

        /// <summary>
        /// The second parameter sets the parent here; in Unity it is a list of component types, and
        /// the parent is set through the Transform.
        /// </summary>
        public GameObject(string name, GameObject parent = null)
        {
            this.name = name;
            this.parent = parent;
            all.Add(this);
        }

        public GameObject gameObject => this;

        public bool activeInHierarchy => activeSelf && (ReferenceEquals(parent, null) || parent.activeInHierarchy);

        public void SetActive(bool value)
        {
            // No OnEnable or OnDisable message is sent here, unlike Unity; a newly active object's
            // Awake waits for the next frame.
            activeSelf = value;
        }

        public T GetComponent<T>() where T : Component
        {
            foreach (Component component in components)
            {
                if (component is T match)
                {
                    return match;
                }
            }
            return null;
        }

        // Depth first: this object, then each child in turn.
        public T GetComponentInChildren<T>() where T : Component
        {
            T found = GetComponent<T>();
            // Inactive children are searched too here, unlike Unity, which skips them unless
            // includeInactive is true.
            foreach (GameObject child in all.ToArray())
            {
                if (found is null && ReferenceEquals(child.parent, this))
                {
                    found = child.GetComponentInChildren<T>();
                }
            }
            return found;
        }

        // Awake waits for the next frame, so the builder can join the fields first, as a scene load does.
        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T();
            component.gameObject = this;
            components.Add(component);
            return component;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public T GetComponent<T>() where T : Component
        {
            return gameObject.GetComponent<T>();
        }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal List<Routine> routines = new List<Routine>();
        internal bool awoken;
        internal bool started;

        // Runs to the first yield at once.
        public void StartCoroutine(IEnumerator routine)
        {
            Routine running = new Routine(routine);
            if (running.Step())
            {
                routines.Add(running);
            }
        }

        public void StopAllCoroutines()
        {
            routines.Clear();
        }
    }

    internal class Routine
    {
        private IEnumerator body;
        private int frame;
        private double time;

        public Routine(IEnumerator body)
        {
            this.body = body;
        }

        public bool Ready
        {
            get
            {
                object wait = body.Current;
                if (frame >= Engine.frame)
                {
                    return false;
                }
                if (wait is WaitForSeconds seconds)
                {
                    return Engine.time - time >= seconds.seconds - 1e-6;
                }
                return !(wait is WaitUntil until) || until.predicate();
            }
        }

        public bool Step()
        {
            frame = Engine.frame;
            time = Engine.time;
            return body.MoveNext();
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }

    public class WaitForSeconds
    {
        internal float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public class WaitUntil
    {
        internal Func<bool> predicate;

        public WaitUntil(Func<bool> predicate)
        {
            this.predicate = predicate;
        }
    }

    // A blank placeholder: it has a length and no sound.
    public class AudioClip : Object
    {
        public float length;

        /// <summary>
        /// Unity's AudioClip has no public constructor and is made with AudioClip.Create; here the
        /// length is simply given.
        /// </summary>
        public AudioClip(float length)
        {
            this.length = length;
        }
    }

    public class AudioSource : Behaviour
    {
        private double playingUntil;

        public bool isPlaying => Engine.time < playingUntil;

        public void PlayOneShot(AudioClip clip)
        {
            playingUntil = Math.Max(playingUntil, Engine.time + clip.length);
        }
    }

    public class TextAsset : Object
    {
        public string text { get; }

        public TextAsset(string text)
        {
            this.text = text;
        }
    }

    public class Animator : Behaviour
    {
        public string state;

        public void Play(string stateName)
        {
            state = stateName;
        }
    }

    public class CanvasGroup : Component
    {
        public float alpha = 1;
    }

    public enum KeyCode
    {
        Space
    }

    public static class Input
    {
        public static bool GetKeyDown(KeyCode key)
        {
            return Engine.down.Contains(key);
        }
    }

    // Logs go to standard error, as a player's log does, not to the screen.
    public static class Debug
    {
        public static void Log(object message)
        {
            Console.Error.WriteLine(message);
        }

        public static void LogError(object message)
        {
            Console.Error.WriteLine("Error: " + message);
        }
    }

    // The host's side, which Unity's player loop would be: the console player and the tests run
    // frames of 1/60 s of game time here.
    public static class Engine
    {
        internal static int frame;
        /// <summary>
        /// Game time is fixed to the frame count here, unlike Unity, where frame time varies: frame
        /// 180 is exactly 3 s.
        /// </summary>
        internal static double time => frame / 60.0;
        internal static List<Object> toDestroy = new List<Object>();
        internal static HashSet<KeyCode> down = new HashSet<KeyCode>();
        private static HashSet<KeyCode> pressed = new HashSet<KeyCode>();
        private static Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();

        // The key reads as down in the next frame only.
        public static void Press(KeyCode key)
        {
            pressed.Add(key);
        }

        public static void Run(double seconds)
        {
            for (int i = 0; i < Math.Round(seconds * 60); i++)
            {
                Frame();
            }
        }

        // Removes every object, kept ones too, so that a new game starts from nothing.
        public static void Clear()
        {
            foreach (GameObject gameObject in GameObject.all.ToArray())
            {
                Remove(gameObject);
            }
            toDestroy.Clear();
            pressed.Clear();
            SceneManagement.SceneManager.pending = null;
        }

        private static void Frame()
        {
            frame++;
            down = pressed;
            pressed = new HashSet<KeyCode>();
            foreach (MonoBehaviour behaviour in Behaviours())
            {
                if (!behaviour.awoken && behaviour.gameObject.activeInHierarchy)
                {
                    behaviour.awoken = true;
                    Send(behaviour, "Awake");
                }
            }
            foreach (MonoBehaviour behaviour in Behaviours())
            {
                if (behaviour.awoken && !behaviour.started && Running(behaviour))
                {
                    behaviour.started = true;
                    Send(behaviour, "Start");
                }
            }
            foreach (MonoBehaviour behaviour in Behaviours())
            {
                if (behaviour.started && Running(behaviour))
                {
                    Send(behaviour, "Update");
                }
            }
            foreach (MonoBehaviour behaviour in Behaviours())
            {
                foreach (Routine routine in behaviour.routines.ToArray())
                {
                    // A routine on an inactive object is only paused here and resumes once the
                    // object is active again; Unity stops an object's coroutines when it is
                    // deactivated.
                    if (behaviour.gameObject.activeInHierarchy && behaviour.routines.Contains(routine) && routine.Ready && !routine.Step())
                    {
                        behaviour.routines.Remove(routine);
                    }
                }
            }
            foreach (MonoBehaviour behaviour in Behaviours())
            {
                if (behaviour.started && Running(behaviour))
                {
                    // OnGUI runs once per frame here; Unity calls it at least twice per frame, for
                    // layout and repaint events.
                    Send(behaviour, "OnGUI");
                }
            }
            down = new HashSet<KeyCode>();
            EndOfFrame();
        }

        private static void EndOfFrame()
        {
            foreach (Object obj in toDestroy.ToArray())
            {
                Remove(obj);
            }
            toDestroy.Clear();

            string scene = SceneManagement.SceneManager.pending;
            if (scene == null)
            {
                return;
            }
            SceneManagement.SceneManager.pending = null;
            foreach (GameObject gameObject in GameObject.all.ToArray())
            {
                GameObject root = gameObject;
                while (!ReferenceEquals(root.parent, null))
                {
                    root = root.parent;
                }
                if (!root.keep)
                {
                    Remove(gameObject);
                }
            }
            SceneManagement.SceneManager.builder(scene);
        }

        private static void Remove(Object obj)
        {
            obj.destroyed = true;
            if (obj is Component component)
            {
                component.gameObject.components.Remove(component);
                return;
            }
            GameObject gameObject = (GameObject)obj;
            GameObject.all.Remove(gameObject);
            foreach (Component part in gameObject.components)
            {
                part.destroyed = true;
            }
            foreach (GameObject child in GameObject.all.ToArray())
            {
                if (ReferenceEquals(child.parent, gameObject))
                {
                    Remove(child);
                }
            }
        }

        private static List<MonoBehaviour> Behaviours()
        {
            List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
            foreach (GameObject gameObject in GameObject.all)
            {
                foreach (Component component in gameObject.components)
                {
                    if (component is MonoBehaviour behaviour)
                    {
                        behaviours.Add(behaviour);
                    }
                }
            }
            return behaviours;
        }

        private static bool Running(MonoBehaviour behaviour)
        {
            return behaviour.enabled && behaviour.gameObject.activeInHierarchy;
        }

        // Messages are found by name, private ones too, as Unity finds them.
        private static void Send(MonoBehaviour behaviour, string message)
        {
            (Type, string) key = (behaviour.GetType(), message);
            if (!messages.TryGetValue(key, out MethodInfo method))
            {
                method = behaviour.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
                messages[key] = method;
            }
            method?.Invoke(behaviour, null);
        }
    }
}
