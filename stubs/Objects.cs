// Stand-in for the Unity engine, not the engine: scene objects, components and the MonoBehaviour
// life cycle, with only the members that the game's scripts and the example call. Nothing is
// rendered.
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

        public string name { get; set; }

        /// <summary>
        /// Copies a GameObject with copies of its components, field values included, and the
        /// original's active state. A copy of an active original is woken at once.
        /// </summary>
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            GameObject source = (GameObject)original;
            GameObject copy = new GameObject(source.name + "(Clone)");
            copy.SetActive(false);
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            foreach (Component component in source.components)
            {
                copy.Attach(component.Copy());
            }
            copy.SetActive(source.activeSelf);
            return copy;
        }

        /// <summary>
        /// Takes a GameObject out of the scene. Afterwards it compares equal to null, as in Unity.
        /// </summary>
        public static void Destroy(Object obj)
        {
            obj.destroyed = true;
            GameObject.scene.Remove(obj as GameObject);
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aGone = a is null || a.destroyed;
            bool bGone = b is null || b.destroyed;
            return aGone || bGone ? aGone && bGone : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public override bool Equals(object other) => base.Equals(other);

        public override int GetHashCode() => base.GetHashCode();
    }

    public class GameObject : Object
    {
        internal static readonly List<GameObject> scene = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();
        private bool active = true;

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform();
            scene.Add(this);
        }

        public Transform transform { get; }

        public bool activeSelf => active;

        /// <summary>
        /// Only active objects are found.
        /// </summary>
        public static GameObject Find(string name) => scene.FirstOrDefault(o => o.active && o.name == name);

        public void SetActive(bool value)
        {
            active = value;
            if (value)
            {
                foreach (MonoBehaviour behaviour in components.OfType<MonoBehaviour>().ToArray())
                {
                    behaviour.Wake();
                }
            }
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T();
            Attach(component);
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public Component GetComponent(Type type) => components.FirstOrDefault(type.IsInstanceOfType);

        internal void Attach(Component component)
        {
            component.owner = this;
            components.Add(component);
            if (active && component is MonoBehaviour behaviour)
            {
                behaviour.Wake();
            }
        }
    }

    public class Component : Object
    {
        internal GameObject owner;

        internal virtual Component Copy() => (Component)MemberwiseClone();
    }

    public class Transform : Component
    {
        public Vector3 position { get; set; }
        public Quaternion rotation { get; set; } = Quaternion.Euler(0, 0, 0);
    }

    /// <summary>
    /// Awake when added to an active object or when its object is first activated, Start once
    /// before the first Update, then Update, due InvokeRepeating calls, coroutine steps and OnGUI
    /// every frame while the object is active (see Engine.RunFrame).
    /// </summary>
    public class MonoBehaviour : Component
    {
        private const BindingFlags Any = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        private bool awoken;
        private bool started;
        private List<Repeat> repeats = new List<Repeat>();
        private List<Routine> routines = new List<Routine>();

        /// <summary>
        /// Runs the coroutine up to its first yield now; each later step waits for the next frame.
        /// </summary>
        public void StartCoroutine(string methodName)
        {
            IEnumerator steps = (IEnumerator)Call(methodName);
            if (steps.MoveNext())
            {
                routines.Add(new Routine { steps = steps, frame = Engine.frameCount });
            }
        }

        /// <summary>
        /// Calls the method after time seconds of game time, then every repeatRate seconds.
        /// </summary>
        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            repeats.Add(new Repeat { method = methodName, due = Time.clock + time, rate = repeatRate });
        }

        internal bool Alive => owner.activeSelf && !owner.destroyed;

        internal void Wake()
        {
            if (!awoken)
            {
                awoken = true;
                Call("Awake");
            }
        }

        internal void StartOnce()
        {
            if (!started)
            {
                started = true;
                Call("Start");
            }
        }

        internal void RunDueRepeats()
        {
            foreach (Repeat repeat in repeats.ToArray())
            {
                while (repeat.due <= Time.clock && Alive)
                {
                    Call(repeat.method);
                    repeat.due += repeat.rate;
                }
            }
        }

        internal void StepRoutines()
        {
            foreach (Routine routine in routines.ToArray())
            {
                if (routine.frame < Engine.frameCount && Alive)
                {
                    routine.frame = Engine.frameCount;
                    if (!routine.steps.MoveNext())
                    {
                        routines.Remove(routine);
                    }
                }
            }
        }

        internal object Call(string methodName, params object[] args)
        {
            MethodInfo method = GetType().GetMethod(methodName, Any);
            return method?.Invoke(this, BindingFlags.DoNotWrapExceptions, null, args, null);
        }

        internal override Component Copy()
        {
            MonoBehaviour copy = (MonoBehaviour)base.Copy();
            copy.awoken = false;
            copy.started = false;
            copy.repeats = new List<Repeat>();
            copy.routines = new List<Routine>();
            return copy;
        }

        private class Repeat
        {
            public string method;
            public double due;
            public float rate;
        }

        private class Routine
        {
            public IEnumerator steps;
            public int frame;
        }
    }
}
