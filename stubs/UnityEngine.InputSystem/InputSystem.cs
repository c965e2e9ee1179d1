// Stand-in for UnityEngine.InputSystem's Keyboard and Mouse. The host program queues input between
// frames; a frame sends the queued text to onTextInput, and a queued key reads as pressed this
// frame for that one frame.
using System;
using System.Collections.Generic;

namespace UnityEngine.InputSystem
{
    public sealed class KeyControl
    {
        private bool _queued;

        public bool wasPressedThisFrame { get; private set; }

        public void QueuePress() => _queued = true;

        internal void Apply()
        {
            wasPressedThisFrame = _queued;
            _queued = false;
        }

        internal void Clear() => wasPressedThisFrame = false;
    }

    public sealed class Keyboard
    {
        private readonly Queue<char> _text = new Queue<char>();
        private readonly KeyControl[] _keys;

        /// <summary>
        /// Only these ten keys exist, against the Input System's full keyboard, and ApplyInput and
        /// ClearFrame reach just them.
        /// </summary>
        public Keyboard() =>
            _keys = new[] { digit1Key, digit2Key, digit3Key, numpad1Key, numpad2Key, numpad3Key, upArrowKey, downArrowKey, wKey, sKey };

        /// <summary>
        /// Always holds a keyboard here, where the Input System gives null when none is connected;
        /// Mouse.current is the same.
        /// </summary>
        public static Keyboard current { get; internal set; } = new Keyboard();

        public event Action<char> onTextInput;

        public KeyControl digit1Key { get; } = new KeyControl();
        public KeyControl digit2Key { get; } = new KeyControl();
        public KeyControl digit3Key { get; } = new KeyControl();
        public KeyControl numpad1Key { get; } = new KeyControl();
        public KeyControl numpad2Key { get; } = new KeyControl();
        public KeyControl numpad3Key { get; } = new KeyControl();
        public KeyControl upArrowKey { get; } = new KeyControl();
        public KeyControl downArrowKey { get; } = new KeyControl();
        public KeyControl wKey { get; } = new KeyControl();
        public KeyControl sKey { get; } = new KeyControl();

        public void QueueText(char character) => _text.Enqueue(character);

        internal void ApplyInput()
        {
            while (_text.Count > 0)
            {
                char character = _text.Dequeue();
                onTextInput?.Invoke(character);
            }
            foreach (KeyControl key in _keys) key.Apply();
        }

        internal void ClearFrame()
        {
            foreach (KeyControl key in _keys) key.Clear();
        }
    }

    public sealed class Vector2Control
    {
        private Vector2 _queued;
        private Vector2 _value;

        public Vector2 ReadValue() => _value;

        internal void Queue(Vector2 value) => _queued = value;

        internal void Apply()
        {
            _value = _queued;
            _queued = Vector2.zero;
        }

        internal void Clear() => _value = Vector2.zero;
    }

    public sealed class Mouse
    {
        public static Mouse current { get; internal set; } = new Mouse();

        public Vector2Control scroll { get; } = new Vector2Control();

        public void QueueScroll(Vector2 delta) => scroll.Queue(delta);

        internal void ApplyInput() => scroll.Apply();

        internal void ClearFrame() => scroll.Clear();
    }
}
