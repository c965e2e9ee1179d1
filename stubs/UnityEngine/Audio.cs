// Stand-in for UnityEngine's AudioClip and AudioSource. Nothing is heard: a source plays for its
// clip's length, read from the WAV header, in unscaled time times its pitch.
using System;
using UnityEngine.Audio;

namespace UnityEngine
{
    public enum AudioDataLoadState
    {
        Unloaded,
        Loading,
        Loaded,
        Failed,
    }

    public sealed class AudioClip : Object
    {
        private AudioClip(float length) => this.length = length;

        public float length { get; }
        /// <summary>
        /// Always Loaded, and LoadAudioData always returns true, where Unity's state follows
        /// whether the sample data has been loaded.
        /// </summary>
        public AudioDataLoadState loadState => AudioDataLoadState.Loaded;

        public bool LoadAudioData() => true;

        /// <summary>
        /// The length is the data chunk's size over the format chunk's bytes per second.
        /// </summary>
        internal static AudioClip FromWav(byte[] data)
        {
            int byteRate = 0;
            int dataSize = 0;
            for (int offset = 12; offset + 8 <= data.Length;)
            {
                string id = System.Text.Encoding.ASCII.GetString(data, offset, 4);
                int size = BitConverter.ToInt32(data, offset + 4);
                if (id == "fmt ") byteRate = BitConverter.ToInt32(data, offset + 16);
                else if (id == "data") dataSize = size;
                offset += 8 + size + (size & 1);
            }
            return new AudioClip(byteRate > 0 ? (float)dataSize / byteRate : 0f);
        }
    }

    public sealed class AudioSource : Behaviour
    {
        [SerializeField] private AudioClip _clip;
        [SerializeField] private float _volume = 1f;
        [SerializeField] private float _pitch = 1f;
        [SerializeField] private bool _loop;
        [SerializeField] private bool _mute;
        /// <summary>
        /// Stored only: nothing here starts playback on Awake or enable, while Unity plays the clip
        /// then when this is set.
        /// </summary>
        [SerializeField] private bool _playOnAwake = true;
        [SerializeField] private float _spatialBlend;
        [SerializeField] private float _dopplerLevel = 1f;
        [SerializeField] private bool _ignoreListenerPause;
        [SerializeField] private AudioMixerGroup _outputAudioMixerGroup;
        private bool _playing;
        private bool _paused;
        private float _startedAt;
        private float _playedBefore;

        public AudioClip clip { get => _clip; set => _clip = value; }
        public float volume { get => _volume; set => _volume = Mathf.Clamp01(value); }
        public float pitch { get => _pitch; set => _pitch = value; }
        public bool loop { get => _loop; set => _loop = value; }
        public bool mute { get => _mute; set => _mute = value; }
        public bool playOnAwake { get => _playOnAwake; set => _playOnAwake = value; }
        public float spatialBlend { get => _spatialBlend; set => _spatialBlend = value; }
        public float dopplerLevel { get => _dopplerLevel; set => _dopplerLevel = value; }
        public bool ignoreListenerPause { get => _ignoreListenerPause; set => _ignoreListenerPause = value; }
        public AudioMixerGroup outputAudioMixerGroup { get => _outputAudioMixerGroup; set => _outputAudioMixerGroup = value; }

        public bool isPlaying => _playing && !_paused && _clip != null && (_loop || PlayedSeconds * _pitch < _clip.length);

        /// <summary>
        /// Paused since a Pause that no UnPause or Stop has followed.
        /// </summary>
        public bool isPaused => _playing && _paused;

        private float PlayedSeconds => _playedBefore + (_paused ? 0f : Time.unscaledTime - _startedAt);

        public void Play()
        {
            _playing = true;
            _paused = false;
            _playedBefore = 0f;
            _startedAt = Time.unscaledTime;
        }

        public void Pause()
        {
            if (!_playing || _paused) return;
            _playedBefore = PlayedSeconds;
            _paused = true;
        }

        public void UnPause()
        {
            if (!_paused) return;
            _paused = false;
            _startedAt = Time.unscaledTime;
        }

        public void Stop()
        {
            _playing = false;
            _paused = false;
        }
    }
}
