// Stand-in for Unity's player loop: the part of the engine that runs the game's scripts. It keeps
// the objects, sends the MonoBehaviour messages, runs coroutines, destroys at the end of a frame
// and loads the scenes that the host program registers by name.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.InputSystem;

namespace UnityEngine
{
    public static class Engine
    {
        public const float FrameLength = 1f / 60f;

        internal static readonly List<GameObject> Roots = new List<GameObject>();
        private static readonly List<MonoBehaviour> Behaviours = new List<MonoBehaviour>();
        private static readonly List<Object> PendingDestroys = new List<Object>();
        private static readonly List<Coroutine> Coroutines = new List<Coroutine>();
        private static readonly Dictionary<string, Action> Scenes = new Dictionary<string, Action>();
        private static readonly Dictionary<(Type, string), MethodInfo> Messages = new Dictionary<(Type, string), MethodInfo>();
        private static string _pendingScene;
        private static AsyncOperation _pendingLoad;

        public static bool QuitRequested { get; internal set; }
        public static bool IsLoadingScene => _pendingScene != null;
        public static IReadOnlyList<GameObject> RootObjects => Roots;

        public static void RegisterScene(string name, Action build) => Scenes[name] = build;

        /// <summary>
        /// One frame: pending scene load, input, Start, Update, coroutines, LateUpdate, deferred
        /// destroys, then this frame's key and wheel state is cleared.
        /// </summary>
        public static void Frame()
        {
            Time.BeginFrame();
            LoadPendingScene();
            Keyboard.current.ApplyInput();
            Mouse.current.ApplyInput();
            MonoBehaviour[] behaviours = Behaviours.ToArray();
            foreach (MonoBehaviour behaviour in behaviours)
            {
                if (!behaviour.IsLive || behaviour.Started) continue;
                behaviour.Started = true;
                Send(behaviour, "Start");
            }
            foreach (MonoBehaviour behaviour in behaviours)
                if (behaviour.IsLive && behaviour.Started) Send(behaviour, "Update");
            RunCoroutines();
            // Behaviours created since the snapshot have not started, so they get no LateUpdate yet.
            foreach (MonoBehaviour behaviour in behaviours)
                if (behaviour.IsLive && behaviour.Started) Send(behaviour, "LateUpdate");
            Object[] destroys = PendingDestroys.ToArray();
            PendingDestroys.Clear();
            foreach (Object target in destroys) DestroyNow(target);
            Keyboard.current.ClearFrame();
            Mouse.current.ClearFrame();
        }

        /// <summary>
        /// Destroys every object and forgets the scenes, time and input, so that a new game starts
        /// from nothing.
        /// </summary>
        public static void Reset()
        {
            foreach (GameObject root in Roots.ToArray()) DestroyNow(root);
            Roots.Clear();
            Behaviours.Clear();
            PendingDestroys.Clear();
            Coroutines.Clear();
            Scenes.Clear();
            _pendingScene = null;
            _pendingLoad = null;
            QuitRequested = false;
            Time.Reset();
            Keyboard.current = new Keyboard();
            Mouse.current = new Mouse();
        }

        internal static AsyncOperation RequestScene(string name)
        {
            _pendingScene = name;
            _pendingLoad = new AsyncOperation();
            return _pendingLoad;
        }

        private static void LoadPendingScene()
        {
            if (_pendingScene == null) return;
            string name = _pendingScene;
            AsyncOperation operation = _pendingLoad;
            _pendingScene = null;
            _pendingLoad = null;
            foreach (GameObject root in Roots.ToArray())
                if (!root.KeptOnLoad) DestroyNow(root);
            if (Scenes.TryGetValue(name, out Action build)) build();
            else Debug.LogError("Scene '" + name + "' is not registered.");
            operation.Complete();
        }

        internal static void Register(Component component)
        {
            if (component is MonoBehaviour behaviour) Behaviours.Add(behaviour);
        }

        internal static void ActivationChanged(GameObject gameObject, bool wasActive)
        {
            bool isActive = gameObject.activeInHierarchy;
            if (isActive && !wasActive) Activate(gameObject);
            else if (wasActive && !isActive) Deactivate(gameObject);
        }

        /// <summary>
        /// Awake once, then OnEnable for each enabled behaviour, component by component, then the
        /// active children. Safe to repeat: what already ran is not run again.
        /// </summary>
        internal static void Activate(GameObject gameObject)
        {
            foreach (Component component in gameObject.Components.ToArray())
            {
                if (!gameObject.activeInHierarchy) return;
                Wake(component);
            }
            foreach (Transform child in gameObject.transform.Children.ToArray())
                if (child.gameObject.activeInHierarchy) Activate(child.gameObject);
        }

        internal static void Wake(Component component)
        {
            if (component.IsDestroyed) return;
            if (component is MonoBehaviour behaviour && !behaviour.Awoken)
            {
                behaviour.Awoken = true;
                Send(behaviour, "Awake");
            }
            if (component is Behaviour enabled && enabled.enabled && !enabled.IsLive && component.gameObject.activeInHierarchy)
            {
                enabled.IsLive = true;
                Send(enabled, "OnEnable");
            }
        }

        internal static void Deactivate(GameObject gameObject)
        {
            foreach (Component component in gameObject.Components.ToArray())
                Disable(component);
            foreach (Coroutine coroutine in Coroutines)
                if (ReferenceEquals(coroutine.Owner.gameObject, gameObject)) coroutine.Done = true;
            foreach (Transform child in gameObject.transform.Children.ToArray())
                Deactivate(child.gameObject);
        }

        private static void Disable(Component component)
        {
            if (!(component is Behaviour behaviour) || !behaviour.IsLive) return;
            behaviour.IsLive = false;
            Send(behaviour, "OnDisable");
        }

        internal static void EnabledChanged(Behaviour behaviour)
        {
            if (behaviour.IsDestroyed || !behaviour.gameObject.activeInHierarchy) return;
            if (behaviour is MonoBehaviour mono && !mono.Awoken) return;
            if (behaviour.enabled) Wake(behaviour);
            else Disable(behaviour);
        }

        internal static void QueueDestroy(Object target)
        {
            if (target == null || PendingDestroys.Contains(target)) return;
            PendingDestroys.Add(target);
        }

        private static void DestroyNow(Object target)
        {
            if (target == null) return;
            if (target is GameObject gameObject)
            {
                if (gameObject.activeInHierarchy) Deactivate(gameObject);
                var tree = new List<GameObject>();
                CollectTree(gameObject, tree);
                foreach (GameObject member in tree)
                    foreach (Component component in member.Components.ToArray())
                        if (component is MonoBehaviour behaviour && behaviour.Awoken) Send(behaviour, "OnDestroy");
                gameObject.transform.Link(null);
                Roots.Remove(gameObject);
                foreach (GameObject member in tree)
                {
                    member.IsDestroyed = true;
                    foreach (Component component in member.Components) Forget(component);
                }
            }
            else if (target is Component component)
            {
                Disable(component);
                if (component is MonoBehaviour behaviour && behaviour.Awoken) Send(behaviour, "OnDestroy");
                component.gameObject.Components.Remove(component);
                Forget(component);
            }
            else target.IsDestroyed = true;
        }

        private static void Forget(Component component)
        {
            component.IsDestroyed = true;
            if (component is MonoBehaviour behaviour)
            {
                Behaviours.Remove(behaviour);
                foreach (Coroutine coroutine in Coroutines)
                    if (ReferenceEquals(coroutine.Owner, behaviour)) coroutine.Done = true;
            }
        }

        private static void CollectTree(GameObject gameObject, List<GameObject> tree)
        {
            tree.Add(gameObject);
            foreach (Transform child in gameObject.transform.Children) CollectTree(child.gameObject, tree);
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var coroutine = new Coroutine { Owner = owner, Routine = routine };
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                coroutine.Done = true;
                return coroutine;
            }
            Coroutines.Add(coroutine);
            Step(coroutine);
            return coroutine;
        }

        /// <summary>
        /// Runs the routine to its next yield. Null waits a frame; WaitForSeconds waits that long
        /// in scaled time, and never less than a frame.
        /// </summary>
        private static void Step(Coroutine coroutine)
        {
            if (!coroutine.Routine.MoveNext())
            {
                coroutine.Done = true;
                return;
            }
            coroutine.ResumeFrame = Time.FrameCount + 1;
            coroutine.ResumeTime = coroutine.Routine.Current is WaitForSeconds wait ? Time.ScaledTime + wait.Seconds : 0;
        }

        private static void RunCoroutines()
        {
            foreach (Coroutine coroutine in Coroutines.ToArray())
            {
                if (coroutine.Done || Time.FrameCount < coroutine.ResumeFrame || Time.ScaledTime < coroutine.ResumeTime) continue;
                if (!coroutine.Owner.gameObject.activeInHierarchy) coroutine.Done = true;
                else Step(coroutine);
            }
            Coroutines.RemoveAll(coroutine => coroutine.Done);
        }

        /// <summary>
        /// Calls the named message on the target if its class, or a base class, declares it,
        /// private ones too.
        /// </summary>
        internal static void Send(object target, string message)
        {
            Type type = target.GetType();
            if (!Messages.TryGetValue((type, message), out MethodInfo method))
            {
                for (Type declaring = type; declaring != null && method == null; declaring = declaring.BaseType)
                    method = declaring.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                Messages[(type, message)] = method;
            }
            if (method == null) return;
            // As in Unity, an exception in a message is logged and the frame goes on.
            try { method.Invoke(target, null); }
            catch (TargetInvocationException exception) { Debug.LogException(exception.InnerException); }
        }
    }
}
