// Stand-in for Zenject: a DiContainer with bindings, constructor and [Inject] method injection,
// MonoInstaller, IInitializable, and the ProjectContext and SceneContext that install and inject.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Zenject
{
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Constructor)]
    public sealed class InjectAttribute : Attribute
    {
    }

    public interface IInitializable
    {
        void Initialize();
    }

    public sealed class ZenjectException : Exception
    {
        public ZenjectException(string message) : base(message)
        {
        }
    }

    public sealed class Binding
    {
        internal readonly List<Type> Contracts = new List<Type>();
        internal Type Concrete;
        internal object Instance;
        internal bool HasInstance;
        internal bool OnNewGameObject;
        internal string GameObjectName;
        internal Transform Parent;
        internal bool Single;
        internal bool Lazy = true;
        internal object[] Arguments = Array.Empty<object>();

        public Binding ToSelf() => this;

        public Binding FromInstance(object instance)
        {
            Instance = instance;
            HasInstance = true;
            return this;
        }

        public Binding FromNewComponentOnNewGameObject()
        {
            OnNewGameObject = true;
            return this;
        }

        public Binding WithGameObjectName(string name)
        {
            GameObjectName = name;
            return this;
        }

        public Binding UnderTransform(Transform parent)
        {
            Parent = parent;
            return this;
        }

        public Binding AsSingle()
        {
            Single = true;
            return this;
        }

        public Binding NonLazy()
        {
            Lazy = false;
            return this;
        }

        /// <summary>
        /// Each argument fills the first constructor parameter of its type.
        /// </summary>
        public Binding WithArguments(params object[] arguments)
        {
            Arguments = arguments;
            return this;
        }
    }

    public class DiContainer
    {
        private readonly DiContainer _parent;
        private readonly List<Binding> _bindings = new List<Binding>();
        private readonly HashSet<object> _injected = new HashSet<object>(ReferenceEqualityComparer.Instance);

        public DiContainer(DiContainer parent = null) => _parent = parent;

        public Binding Bind<T>() => Add(new Binding { Concrete = typeof(T), Contracts = { typeof(T) } });

        public Binding BindInterfacesTo<T>()
        {
            var binding = new Binding { Concrete = typeof(T) };
            binding.Contracts.AddRange(typeof(T).GetInterfaces());
            return Add(binding);
        }

        private Binding Add(Binding binding)
        {
            _bindings.Add(binding);
            return binding;
        }

        public T Resolve<T>() => (T)Resolve(typeof(T));

        public object Resolve(Type contract)
        {
            for (DiContainer container = this; container != null; container = container._parent)
                foreach (Binding binding in container._bindings)
                    if (binding.Contracts.Contains(contract)) return container.Provide(binding);
            throw new ZenjectException("Unable to resolve '" + contract.Name + "'.");
        }

        public List<T> ResolveAll<T>() =>
            _bindings.Where(binding => binding.Contracts.Contains(typeof(T))).Select(binding => (T)Provide(binding)).ToList();

        /// <summary>
        /// Calls the object's [Inject] methods, base classes first, once for each object.
        /// </summary>
        public void Inject(object target)
        {
            if (!_injected.Add(target)) return;
            var types = new List<Type>();
            for (Type type = target.GetType(); type != null; type = type.BaseType) types.Insert(0, type);
            foreach (Type type in types)
                foreach (MethodInfo method in type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (method.IsDefined(typeof(InjectAttribute), false))
                        method.Invoke(target, method.GetParameters().Select(parameter => Resolve(parameter.ParameterType)).ToArray());
        }

        internal void CreateNonLazy()
        {
            foreach (Binding binding in _bindings.ToArray())
                if (!binding.Lazy) Provide(binding);
        }

        private object Provide(Binding binding)
        {
            if (binding.HasInstance) return binding.Instance;
            object instance = binding.OnNewGameObject ? CreateComponent(binding) : Construct(binding);
            if (binding.Single) binding.FromInstance(instance);
            return instance;
        }

        private Component CreateComponent(Binding binding)
        {
            var gameObject = new GameObject(binding.GameObjectName ?? binding.Concrete.Name);
            gameObject.SetActive(false);
            gameObject.transform.SetParent(binding.Parent, false);
            Component component = gameObject.AddComponent(binding.Concrete);
            Inject(component);
            gameObject.SetActive(true);
            return component;
        }

        private object Construct(Binding binding)
        {
            ConstructorInfo constructor = binding.Concrete.GetConstructors().OrderByDescending(candidate => candidate.GetParameters().Length).First();
            var arguments = new List<object>(binding.Arguments);
            object[] values = constructor.GetParameters().Select(parameter =>
            {
                object argument = arguments.FirstOrDefault(candidate => parameter.ParameterType.IsInstanceOfType(candidate));
                if (argument == null) return Resolve(parameter.ParameterType);
                arguments.Remove(argument);
                return argument;
            }).ToArray();
            object instance = constructor.Invoke(values);
            Inject(instance);
            return instance;
        }
    }

    public class MonoInstaller : MonoBehaviour
    {
        public DiContainer Container { get; internal set; }

        public virtual void InstallBindings()
        {
        }

        /// <summary>
        /// Injects the installers, runs their bindings, then creates the NonLazy ones.
        /// </summary>
        internal static void InstallAll(DiContainer container, IEnumerable<MonoInstaller> installers)
        {
            foreach (MonoInstaller installer in installers)
            {
                installer.Container = container;
                container.Inject(installer);
            }
            foreach (MonoInstaller installer in installers) installer.InstallBindings();
            container.CreateNonLazy();
        }
    }

    /// <summary>
    /// Kept by DontDestroyOnLoad; its container is every scene container's parent.
    /// </summary>
    public class ProjectContext : MonoBehaviour
    {
        [SerializeField] private List<MonoInstaller> _installers = new List<MonoInstaller>();

        public static ProjectContext Instance { get; private set; }
        public DiContainer Container { get; private set; }
        public List<MonoInstaller> Installers => _installers;

        private void Awake()
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
            Container = new DiContainer();
            MonoInstaller.InstallAll(Container, _installers);
        }

        private void OnDestroy()
        {
            if (ReferenceEquals(Instance, this)) Instance = null;
        }
    }

    /// <summary>
    /// Its Awake, which runs first in its scene, installs the bindings and injects every
    /// MonoBehaviour of the scene, inactive ones too; its Start initializes each IInitializable.
    /// </summary>
    public class SceneContext : MonoBehaviour
    {
        [SerializeField] private List<MonoInstaller> _installers = new List<MonoInstaller>();

        public DiContainer Container { get; private set; }
        public List<MonoInstaller> Installers => _installers;

        private void Awake()
        {
            Container = new DiContainer(ProjectContext.Instance != null ? ProjectContext.Instance.Container : null);
            MonoInstaller.InstallAll(Container, _installers);
            foreach (GameObject root in Engine.Roots.ToArray())
                if (!root.KeptOnLoad)
                    foreach (MonoBehaviour behaviour in root.GetComponentsInChildren<MonoBehaviour>(true))
                        Container.Inject(behaviour);
        }

        private void Start()
        {
            foreach (IInitializable initializable in Container.ResolveAll<IInitializable>()) initializable.Initialize();
        }
    }
}
