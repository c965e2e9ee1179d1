// Stand-in for UnityEngine's Time, Debug, Application, AsyncOperation, the plain assets and
// components the game references (Sprite, TextAsset, Animator, CanvasGroup, Canvas) and the
// attributes it uses. Nothing is drawn.
using System;

namespace UnityEngine
{
    public static class Time
    {
        private static double _scaledTime;

        public static float timeScale { get; set; } = 1f;

        /// <summary>
        /// Fixed for the frame: 1/60 s times the time scale when the frame began.
        /// </summary>
        public static float deltaTime { get; private set; }
        public static float unscaledTime => FrameCount * Engine.FrameLength;
        internal static int FrameCount { get; private set; }
        internal static double ScaledTime => _scaledTime;

        internal static void BeginFrame()
        {
            FrameCount++;
            deltaTime = Engine.FrameLength * timeScale;
            _scaledTime += deltaTime;
        }

        internal static void Reset()
        {
            FrameCount = 0;
            _scaledTime = 0;
            deltaTime = 0f;
            timeScale = 1f;
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);

        public static void LogError(object message) => Console.WriteLine("Error: " + message);

        public static void LogError(object message, Object context) => LogError(message);

        public static void LogException(Exception exception) => Console.WriteLine("Exception: " + exception);
    }

    public enum RuntimePlatform
    {
        WindowsPlayer,
        OSXPlayer,
        LinuxPlayer,
        WebGLPlayer,
    }

    public static class Application
    {
        public static bool isFocused => true;
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;

        /// <summary>
        /// Ends the host's loop after the current command.
        /// </summary>
        public static void Quit() => Engine.QuitRequested = true;
    }

    public class AsyncOperation
    {
        public event Action<AsyncOperation> completed;

        internal void Complete() => completed?.Invoke(this);
    }

    public sealed class TextAsset : Object
    {
        public TextAsset(string text) => this.text = text;

        public string text { get; }
    }

    public sealed class Sprite : Object
    {
    }

    public class RuntimeAnimatorController : Object
    {
    }

    /// <summary>
    /// Holds its controller and speed. There are no clips to play, so Play and Update only keep
    /// their call's state.
    /// </summary>
    public sealed class Animator : Behaviour
    {
        [SerializeField] private RuntimeAnimatorController _runtimeAnimatorController;
        [SerializeField] private float _speed = 1f;

        public RuntimeAnimatorController runtimeAnimatorController
        {
            get => _runtimeAnimatorController;
            set => _runtimeAnimatorController = value;
        }

        public float speed { get => _speed; set => _speed = value; }

        public void Play(int stateNameHash, int layer, float normalizedTime)
        {
        }

        public void Update(float deltaTime)
        {
        }
    }

    public sealed class CanvasGroup : Behaviour
    {
        [SerializeField] private float _alpha = 1f;

        public float alpha { get => _alpha; set => _alpha = Mathf.Clamp01(value); }
    }

    public static class Canvas
    {
        /// <summary>
        /// Nothing is laid out here, so there is nothing to update.
        /// </summary>
        public static void ForceUpdateCanvases()
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class TooltipAttribute : Attribute
    {
        public TooltipAttribute(string tooltip)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class TextAreaAttribute : Attribute
    {
        public TextAreaAttribute(int minLines, int maxLines)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RangeAttribute : Attribute
    {
        public RangeAttribute(float min, float max)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class MinAttribute : Attribute
    {
        public MinAttribute(float min)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CreateAssetMenuAttribute : Attribute
    {
        public string fileName { get; set; }
        public string menuName { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public RequireComponent(Type requiredComponent)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class DisallowMultipleComponent : Attribute
    {
    }
}
