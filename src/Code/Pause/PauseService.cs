/*
 * Freezes and unfreezes gameplay by setting Time.timeScale to zero, pausing audio through
 * AudioService and raising PauseChanged with the new paused flag. Pause and Resume toggle a
 * reversible pause. EndSession sets a final paused state that blocks both of them afterwards. The
 * time scale in effect before the first freeze is saved once and put back by Resume or OnDestroy,
 * so repeated freezes do not overwrite it with zero. Construct must run before Pause, Resume or
 * EndSession, because they call the audio service directly.
 */
using System;
using Code.Audio;
using UnityEngine;
using Zenject;

namespace Code.Pause
{
    public class PauseService : MonoBehaviour
    {
        private float _previousTimeScale;
        private bool _hasStoredTimeScale;
        private AudioService _audioService;

        public bool IsPaused { get; private set; }
        public bool IsSessionEnded { get; private set; }

        /// <summary>Determines whether activating pause should load the pause menu.</summary>
        public bool ShowPauseMenu { get; private set; }

        public event Action<bool> PauseChanged;

        [Inject]
        public void Construct(AudioService audioService)
        {
            _audioService = audioService;
            // Pushes the current paused flag to audio so it starts in step with this service.
            _audioService.SetPaused(IsPaused);
        }

        /// <summary>Stops gameplay and optionally opens the pause menu.</summary>
        public void Pause(bool showMenu = true)
        {
            if (IsPaused || IsSessionEnded) return;

            StoreTimeScale();
            ShowPauseMenu = showMenu;
            IsPaused = true;
            Time.timeScale = 0f;
            _audioService.SetPaused(true);
            PauseChanged?.Invoke(true);
        }

        public void Resume()
        {
            if (!IsPaused || IsSessionEnded) return;

            IsPaused = false;
            ShowPauseMenu = false;
            RestoreTimeScale();
            _audioService.SetPaused(false);
            PauseChanged?.Invoke(false);
        }

        public void EndSession()
        {
            // Works whether or not a pause is active. StoreTimeScale keeps any value saved by an
            // earlier Pause, so the original scale is not replaced by zero. Resume is refused from
            // here on, so only OnDestroy restores the scale.
            if (IsSessionEnded) return;

            StoreTimeScale();
            IsSessionEnded = true;
            ShowPauseMenu = false;
            IsPaused = true;
            Time.timeScale = 0f;
            _audioService.SetPaused(true);
            PauseChanged?.Invoke(true);
        }

        private void StoreTimeScale()
        {
            // After Pause and then EndSession, this guard keeps the saved value as the scale from
            // before the pause, for example 1, not the 0 that Pause set.
            if (_hasStoredTimeScale) return;

            _previousTimeScale = Time.timeScale;
            _hasStoredTimeScale = true;
        }

        private void RestoreTimeScale()
        {
            if (!_hasStoredTimeScale) return;

            Time.timeScale = _previousTimeScale;
            _hasStoredTimeScale = false;
        }

        /// <summary>
        /// Undoes the freeze on destruction, even after EndSession, so the time scale and audio do
        /// not stay paused.
        /// </summary>
        private void OnDestroy()
        {
            if (IsPaused && _audioService != null)
                _audioService.SetPaused(false);
            RestoreTimeScale();
        }
    }
}
