/*
 * Describes one playable sound as an asset: a pool of clips chosen at random, a volume, looping, a
 * fixed or random pitch, pause behaviour and mixer output. AudioService reads these values when it
 * creates a voice. An older single-clip field is folded into the clip array whenever the asset is
 * enabled or validated.
 */
using UnityEngine;
using UnityEngine.Audio;

namespace Code.Audio
{
    [CreateAssetMenu(fileName = "AudioCue", menuName = "Game/Audio Cue")]
    public class AudioCue : ScriptableObject
    {
        /// <summary>
        /// This is the legacy single-clip slot. MigrateLegacyClip moves its value into _clips and
        /// then clears it.
        /// </summary>
        [SerializeField, HideInInspector] private AudioClip _clip;
        [SerializeField] private AudioClip[] _clips = new AudioClip[0];
        [SerializeField, TextArea(3, 8)] private string _description;
        [SerializeField, Range(0f, 1f)] private float _volume = 1f;
        [SerializeField] private bool _loop;
        [Header("Pitch")][SerializeField] private bool _randomizePitch;
        [SerializeField, Range(0.1f, 3f)] private float _pitch = 1f;
        [SerializeField] private Vector2 _pitchRange = new Vector2(0.95f, 1.05f);
        [Header("Optional")][Tooltip("For UI sounds that should remain audible while the game is paused.")]
        [SerializeField] private bool _ignoreGamePause;
        [SerializeField] private AudioMixerGroup _outputGroup;

        public string Description { get { return _description; } }
        public float Volume { get { return Mathf.Clamp01(_volume); } }
        public bool Loop { get { return _loop; } }
        public bool IgnoreGamePause { get { return _ignoreGamePause; } }
        public AudioMixerGroup OutputGroup { get { return _outputGroup; } }

        public AudioClip GetClip()
        {
            if (_clips == null) return null;
            int count = 0;
            foreach (var value in _clips) if (value != null) count++;
            if (count == 0) return null;
            // The index is chosen among non-null entries only. With clips {a, null, b}, count is
            // 2, and a wanted value of 1 returns b.
            int wanted = count == 1 ? 0 : Random.Range(0, count);
            foreach (var value in _clips)
                if (value != null && wanted-- == 0) return value;
            return null;
        }

        public float GetPitch()
        {
            if (!_randomizePitch) return Mathf.Clamp(_pitch, 0.1f, 3f);
            // The range ends may be entered in either order, and both are clamped to the same
            // 0.1–3 bounds as the fixed pitch.
            float min = Mathf.Clamp(Mathf.Min(_pitchRange.x, _pitchRange.y), 0.1f, 3f);
            float max = Mathf.Clamp(Mathf.Max(_pitchRange.x, _pitchRange.y), 0.1f, 3f);
            // A range entered as (1.05, 0.95) gives pitches between 0.95 and 1.05.
            return Random.Range(min, max);
        }

        private void OnEnable() { MigrateLegacyClip(); }
        private void OnValidate() {
            MigrateLegacyClip();
            float min = Mathf.Clamp(Mathf.Min(_pitchRange.x, _pitchRange.y), 0.1f, 3f);
            float max = Mathf.Clamp(Mathf.Max(_pitchRange.x, _pitchRange.y), 0.1f, 3f);
            _pitchRange = new Vector2(min, max);
        }

        private void MigrateLegacyClip()
        {
            if (_clip == null) return;
            if (_clips == null) _clips = new AudioClip[0];
            // Adding is skipped when the legacy clip is already in the array, so repeated
            // migration never duplicates it.
            if (System.Array.IndexOf(_clips, _clip) < 0)
            {
                System.Array.Resize(ref _clips, _clips.Length + 1);
                _clips[_clips.Length - 1] = _clip;
            }
            _clip = null;
        }
    }
}
