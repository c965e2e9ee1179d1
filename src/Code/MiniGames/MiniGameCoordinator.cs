/*
 * Keeps at most one mini-game window open, opening windows on request and scheduling a forced open
 * that replaces the current window after a delay counted only while unpaused. Windows call Open,
 * CloseCurrent and CompleteCurrent; the coordinator shows or hides them, raises WindowOpened and
 * WindowCompleted, and switches their input according to pause and any pending forced open. An
 * input blocker is active while a window is open, a forced open is pending or the game is paused;
 * the transition blocker only while a forced open is pending.
 */
using System;
using Code.Pause;
using UnityEngine;

namespace Code.MiniGames
{
    public class MiniGameCoordinator : MonoBehaviour
    {
        [SerializeField] private GameObject _inputBlocker;
        [SerializeField] private GameObject _transitionBlocker;
        [SerializeField] private PauseService _pauseService;

        private MiniGameWindow _currentWindow;
        private MiniGameWindow _forcedWindow;
        /// <summary>
        /// Seconds left before the forced window opens; decreased in Update only while unpaused.
        /// </summary>
        private float _forcedOpenRemaining;
        
        public bool HasOpenWindow => _currentWindow != null;
        public MiniGameWindow CurrentWindow => _currentWindow;
        public bool IsOpeningForcedWindow => _forcedWindow != null;
        public event Action<MiniGameWindow> WindowOpened;
        public event Action<MiniGameWindow> WindowCompleted;
        public bool CanInteractWithApartment => !HasOpenWindow && !IsOpeningForcedWindow && !_pauseService.IsPaused;

        private void OnEnable()
        {
            _pauseService.PauseChanged += OnPauseChanged;
            // Applies the pause state at once so a state set before enabling is reflected.
            OnPauseChanged(_pauseService.IsPaused);
        }

        public void Open(MiniGameWindow window)
        {
            if(_pauseService.IsPaused || window == null || !window.isActiveAndEnabled || HasOpenWindow || IsOpeningForcedWindow) return;

            _currentWindow = window;
            RefreshInputBlocker();
            _currentWindow.Show();
            // Show runs the window's OnBeforeShow, which may change the current window; the event
            // fires only if this window is still current.
            if(_currentWindow == window) WindowOpened?.Invoke(window);
        }

        public bool OpenForced(MiniGameWindow window, float delay)
        {
            // Refused once the session has ended, while another forced open is pending, or for the
            // window already open; allowed while paused and while another window is open.
            if(_pauseService.IsSessionEnded || IsOpeningForcedWindow || window == null || !window.isActiveAndEnabled || window == _currentWindow) return false;

            _forcedWindow = window;
            _forcedOpenRemaining = Mathf.Max(0, delay);
            // The open window stays visible but takes no input during the countdown.
            if(_currentWindow != null) _currentWindow.SetInputEnabled(false);
            RefreshInputBlocker();
            return true;
        }

        public void CancelForcedOpen()
        {
            _forcedWindow = null;
            _forcedOpenRemaining = 0;
            if(_currentWindow != null) _currentWindow.SetInputEnabled(!_pauseService.IsPaused);
            RefreshInputBlocker();
        }

        private void Update()
        {
            if(!IsOpeningForcedWindow) return;
            if(_pauseService.IsSessionEnded)
            {
                // An ended session drops the pending forced open and gives the current window its
                // input back.
                CancelForcedOpen();
                return;
            }
            if(_pauseService.IsPaused) return;
            _forcedOpenRemaining -= Time.deltaTime;
            if(_forcedOpenRemaining > 0) return;

            // _forcedWindow is cleared before Open, since Open rejects any call while a forced
            // open is pending.
            MiniGameWindow window = _forcedWindow;
            _forcedWindow = null;
            CloseCurrent();
            Open(window);
        }

        public void CloseCurrent()
        {
           if(_currentWindow != null) _currentWindow.Hide();
           _currentWindow = null;
            RefreshInputBlocker();
        }

        public void CompleteCurrent(MiniGameWindow window)
        {
            if(_currentWindow == null || _currentWindow != window) return;

            CloseCurrent();
            WindowCompleted?.Invoke(window);
        }

        private void OnDisable()
        {
            if(_pauseService != null) _pauseService.PauseChanged -= OnPauseChanged;
            // Clears a pending forced open and hides the open window so nothing stays shown after
            // disabling.
            CancelForcedOpen();
            CloseCurrent();
        }

        private void OnPauseChanged(bool isPaused)
        {
            // Input stays off while paused or while a forced open is pending.
            if(_currentWindow != null) _currentWindow.SetInputEnabled(!isPaused && !IsOpeningForcedWindow);
            RefreshInputBlocker();
        }

        private void RefreshInputBlocker()
        {
            if(_inputBlocker != null) _inputBlocker.SetActive(HasOpenWindow || IsOpeningForcedWindow || _pauseService.IsPaused);
            if(_transitionBlocker != null) _transitionBlocker.SetActive(IsOpeningForcedWindow);
        }
    }
}
