// Stand-in for UnityEngine's Object, GameObject, Component, Behaviour, MonoBehaviour and
// ScriptableObject: the object model the game's scripts live in. The lifecycle that drives them
// runs in Engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Object
    {
        private string _name = string.Empty;
        internal bool IsDestroyed;

        public virtual string name { get => _name; set => _name = value; }

        /// <summary>
        /// A destroyed object compares equal to null, as it does in Unity.
        /// </summary>
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.IsDestroyed;
            bool bNull = b is null || b.IsDestroyed;
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public static implicit operator bool(Object target) => !(target is null) && !target.IsDestroyed;

        public override bool Equals(object other) => ReferenceEquals(this, other);

        public override int GetHashCode() => RuntimeHelpers.GetHashCode(this);

        public static T Instantiate<T>(T original) where T : Object => (T)Cloner.Clone(original, null);

        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Cloner.Clone(original, parent);

        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object =>
            (T)Cloner.Clone(original, parent);

        public static void Destroy(Object target) => Engine.QueueDestroy(target);

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject gameObject = target is Component component ? component.gameObject : target as GameObject;
            if (!(gameObject is null)) gameObject.KeptOnLoad = true;
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> Components = new List<Component>();
        internal bool KeptOnLoad;
        private bool _activeSelf = true;

        public GameObject(string name)
        {
            this.name = name;
            var rectTransform = new RectTransform();
            rectTransform.Attach(this);
            Components.Add(rectTransform);
            Engine.Roots.Add(this);
        }

        public Transform transform => (Transform)Components[0];
        public bool activeSelf => _activeSelf;

        public bool activeInHierarchy =>
            !IsDestroyed && _activeSelf && (transform.Parent is null || transform.Parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (_activeSelf == value || IsDestroyed) return;
            bool before = activeInHierarchy;
            _activeSelf = value;
            Engine.ActivationChanged(this, before);
        }

        /// <summary>
        /// Sets the flag alone, for a copy that is not in the hierarchy yet.
        /// </summary>
        internal void SetActiveSelfSilently(bool value) => _activeSelf = value;

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            Component component = CreateComponent(type);
            if (activeInHierarchy) Engine.Wake(component);
            return component;
        }

        internal Component CreateComponent(Type type)
        {
            var component = (Component)Activator.CreateInstance(type, true);
            component.Attach(this);
            Components.Add(component);
            Engine.Register(component);
            return component;
        }

        public T GetComponent<T>()
        {
            foreach (Component component in Components)
                if (component is T typed) return typed;
            return default;
        }

        public bool TryGetComponent<T>(out T component)
        {
            component = GetComponent<T>();
            return component != null;
        }

        public T[] GetComponents<T>()
        {
            var found = new List<T>();
            foreach (Component component in Components)
                if (component is T typed) found.Add(typed);
            return found.ToArray();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var found = new List<T>();
            Collect(this, includeInactive, found);
            return found.ToArray();
        }

        private static void Collect<T>(GameObject gameObject, bool includeInactive, List<T> found)
        {
            if (!includeInactive && !gameObject.activeInHierarchy) return;
            foreach (Component component in gameObject.Components)
                if (component is T typed) found.Add(typed);
            foreach (Transform child in gameObject.transform.Children)
                Collect(child.gameObject, includeInactive, found);
        }
    }

    public class Component : Object
    {
        private GameObject _gameObject;

        internal void Attach(GameObject gameObject) => _gameObject = gameObject;

        public GameObject gameObject => _gameObject;
        public Transform transform => _gameObject.transform;

        public override string name
        {
            get => _gameObject is null ? base.name : _gameObject.name;
            set { if (_gameObject is null) base.name = value; else _gameObject.name = value; }
        }

        public T GetComponent<T>() => _gameObject.GetComponent<T>();
    }

    public class Behaviour : Component
    {
        [SerializeField] private bool _enabled = true;

        /// <summary>
        /// True from OnEnable to OnDisable.
        /// </summary>
        internal bool IsLive;

        public bool enabled
        {
            get => _enabled;
            set
            {
                if (_enabled == value) return;
                _enabled = value;
                Engine.EnabledChanged(this);
            }
        }

        public bool isActiveAndEnabled => IsLive;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool Awoken;
        internal bool Started;

        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null) routine.Done = true;
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            var instance = (T)Activator.CreateInstance(typeof(T), true);
            Engine.Send(instance, "OnEnable");
            return instance;
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float Seconds;

        public WaitForSeconds(float seconds) => Seconds = seconds;
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour Owner;
        internal IEnumerator Routine;
        internal int ResumeFrame;
        internal double ResumeTime;
        internal bool Done;
    }
}
