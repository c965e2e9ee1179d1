/*
 * Tracks a motivation value from 0 to 100 that grows while the typing window is open, drains while
 * it is closed, and gains a bonus for each correct symbol rewarded. The value sets the display
 * text's visibility, mapped from the minimum visibility at 0 up to 100 at full. Reaching 0 marks
 * it depleted and ends the session, as does completing typing; after either, the value stops
 * changing. An extra per-second loss set from outside is subtracted from both growth and drain.
 */
using System;
using Code.Pause;
using Code.TypingLogic;
using Code.Audio;
using UnityEngine;

namespace Code.Motivation
{
    public class MotivationService : MonoBehaviour
    {
        [Header("Motivation")]
        [SerializeField, Range(1, 100)] private float _startValue = 100;
        [SerializeField, Min(0)] private float _gainPerSecond = 2;
        [SerializeField, Min(0)] private float _gainPerCorrectSymbol = 0.1f;
        [SerializeField, Min(0)] private float _lossPerSecond = 1;

        [Header("References")]
        [SerializeField] private TypingMiniGameWindow _typingWindow;
        [SerializeField] private DisplayText _displayText;
        [SerializeField] private PauseService _pauseService;

        [Header("Text visibility")]
        [SerializeField, Range(0, 100)] private float _minimumVisibility = 20;

        public float Value { get; private set; }
        public float NormalizedValue => Value / 100;
        public bool IsDepleted { get; private set; }
        public bool IsTypingCompleted { get; private set; }
        public float AdditionalLossPerSecond { get; private set; }

        /// <summary>
        /// -1 is never a computed visibility, so the first refresh always sends a value.
        /// </summary>
        private int _lastVisibility = -1;
        
        public event Action<float> ValueChanged;
        public event Action Depleted;
        public event Action TypingCompleted;

        private void Awake()
        {
            // Clamped to 1..100, so the service never starts depleted.
            Value = Mathf.Clamp(_startValue, 1, 100);
            RefreshVisibility();
        }

        private void Update()
        {
            if(IsDepleted || IsTypingCompleted || _pauseService.IsPaused) return;

            float delta = _typingWindow.IsOpen ? _gainPerSecond : -_lossPerSecond;
            // Example: window open, gain 2, extra loss 0.5, 0.1 s frame gives +(2 - 0.5) * 0.1 =
            // 0.15; window closed with loss 1 gives -(1 + 0.5) * 0.1 = -0.15.
            SetValue(Value + (delta - AdditionalLossPerSecond) * Time.deltaTime);
            RefreshVisibility();
        }

        public void RewardCorrectSymbol()
        {
            if(IsDepleted || IsTypingCompleted || _pauseService.IsPaused || !_typingWindow.IsOpen) return;

            SetValue(Value + Mathf.Max(0, _gainPerCorrectSymbol));
        }

        public void CompleteTyping()
        {
            if(IsTypingCompleted || IsDepleted) return;

            IsTypingCompleted = true;
            // The session is ended before TypingCompleted is raised, so listeners run after
            // EndSession.
            _pauseService.EndSession();
            TypingCompleted?.Invoke();
        }

        public void SetAdditionalLoss(float lossPerSecond)
        {
            AdditionalLossPerSecond = Mathf.Max(0, lossPerSecond);
        }

        private void SetValue(float value)
        {
            float clamped = Mathf.Clamp(value, 0, 100);
            // Values that clamp to the current one, such as staying at 100, skip the refresh and
            // events.
            if(clamped == Value) return;

            Value = clamped;
            RefreshVisibility();
            // Depletion is set before ValueChanged is raised, and Depleted fires once because
            // Update and rewards stop after it.
            if(Value <= 0)
            {
                IsDepleted = true;
                _pauseService.EndSession();
            }

            ValueChanged?.Invoke(Value);
            if(IsDepleted) Depleted?.Invoke();
        }


        private void RefreshVisibility()
        {
            // Example: minimum visibility 20 and value 50 give Lerp(20, 100, 0.5) = 60; value 0
            // gives 20.
            int visibility = Mathf.RoundToInt(Mathf.Lerp(_minimumVisibility, 100, NormalizedValue));
            if(_lastVisibility == visibility) return;

            _lastVisibility = visibility;
            _displayText.SetVisibility(visibility);
        }
    }
}
