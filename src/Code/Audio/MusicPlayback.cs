/*
 * Plays a music cue while its object is enabled and stops it when the object is disabled. By
 * default it replaces the current music; with _restorePreviousMusic it pushes over it, so stopping
 * brings the previous track back.
 */
using UnityEngine;
using Zenject;

namespace Code.Audio
{
    public class MusicPlayback : MonoBehaviour
    {
        [SerializeField] private AudioCue _cue;
        [Tooltip("Temporarily replace the background track and resume it when this object is hidden.")][SerializeField] private bool _restorePreviousMusic;
        private AudioService _audio;
        private AudioHandle _handle;

        [Inject]
        public void Construct(AudioService audio)
        {
            _audio = audio;
            // This covers injection that arrives after OnEnable, and the validity check in Play
            // prevents a second start when both paths run.
            if (isActiveAndEnabled) Play();
        }

        private void OnEnable()
        {
            if (_audio != null) Play();
        }

        private void Play()
        {
            if (_handle != null && _handle.IsValid) return;
            _handle = _restorePreviousMusic ? _audio.PushMusic(_cue) : _audio.PlayMusic(_cue);
        }

        /// <summary>
        /// Stopping a pushed handle pops back to the previous track through AudioService.Stop.
        /// </summary>
        private void OnDisable() { if (_handle != null) _handle.Stop(); _handle = null; }
    }
}
