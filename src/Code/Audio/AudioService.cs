/*
 * Plays AudioCue assets through pooled AudioSource child objects and returns an AudioHandle for
 * each voice. A voice is paused if it is manually paused, if it is suspended under pushed music,
 * or during a global pause its cue does not ignore. Music is a current handle plus a stack of
 * suspended handles: PushMusic suspends the current track, while PopMusic and stopping the current
 * track restore the newest one still alive. LateUpdate reaps voices whose clips failed to load or
 * finished playing and returns their sources to the pool. Volume is the product of cue, master and
 * a category level.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

namespace Code.Audio
{
    [DisallowMultipleComponent]
    public class AudioService : MonoBehaviour
    {
        [SerializeField, Range(0f, 1f)] private float _masterVolume = 1f;
        [SerializeField, Range(0f, 1f)] private float _soundVolume = 1f;
        [SerializeField, Range(0f, 1f)] private float _musicVolume = 1f;
        /// <summary>
        /// Maps each live handle to its voice. A handle that is absent from this map is treated as
        /// stopped by every query and command.
        /// </summary>
        private readonly Dictionary<AudioHandle, Voice> _voices = new();
        /// <summary>
        /// Caches loaded cues by path. A cached entry whose asset has since been destroyed is
        /// loaded again.
        /// </summary>
        private readonly Dictionary<string, AudioCue> _cues = new();
        private readonly Stack<AudioSource> _sourcePool = new();
        /// <summary>
        /// Holds music handles suspended by PushMusic, newest on top. A null entry records that no
        /// music was playing when the push happened.
        /// </summary>
        private readonly Stack<AudioHandle> _musicStack = new();
        private readonly List<AudioHandle> _finished = new();
        private AudioHandle _currentMusic;

        public bool IsGloballyPaused { get; private set; }
        public bool IsMuted { get; private set; }
        public int ActiveVoiceCount { get { return _voices.Count; } }
        public float SoundVolume { get { return _soundVolume; } }
        public float MusicVolume { get { return _musicVolume; } }
        /// <summary>
        /// Returns null once the current music voice has been released, for example after a
        /// non-looping track ends and is reaped.
        /// </summary>
        public AudioHandle CurrentMusic { get { return IsValid(_currentMusic) ? _currentMusic : null; } }

        public AudioCue GetCue(string path)
        {
            if (string.IsNullOrWhiteSpace(path))
            {
                Debug.LogError("Specify an audio cue path relative to Resources/Audio, without an extension.", this);
                return null;
            }
            AudioCue cached;
            if (_cues.TryGetValue(path, out cached) && cached != null) return cached;
            AudioCue cue = Resources.Load<AudioCue>("Audio/" + path);
            if (cue == null)
            {
                Debug.LogError("Audio cue not found: Resources/Audio/" + path, this);
                return null;
            }
            _cues[path] = cue;
            return cue;
        }

        public AudioHandle Play(string path)
        {
            AudioCue cue = GetCue(path);
            return cue != null ? Play(cue) : null;
        }

        public AudioHandle Play(AudioCue cue)
        {
            AudioClip clip;
            if (!Validate(cue, out clip)) return null;
            return CreateVoice(cue, clip);
        }

        public AudioHandle PlayMusic(string path)
        {
            AudioCue cue = GetCue(path);
            return cue != null ? PlayMusic(cue) : null;
        }

        public AudioHandle PlayMusic(AudioCue cue)
        {
            AudioClip clip;
            if (!Validate(cue, out clip)) return null;
            StopMusic();
            _currentMusic = CreateVoice(cue, clip);
            return _currentMusic;
        }

        public AudioHandle PushMusic(string path)
        {
            AudioCue cue = GetCue(path);
            return cue != null ? PushMusic(cue) : null;
        }

        public AudioHandle PushMusic(AudioCue cue)
        {
            AudioClip clip;
            if (!Validate(cue, out clip)) return null;
            Voice current;
            if (TryGetVoice(_currentMusic, out current))
            {
                current.Suspended = true;
                RefreshPause(current);
            }
            // _currentMusic is pushed even when it is null, so a later pop returns to silence
            // rather than to an older track.
            _musicStack.Push(_currentMusic);
            _currentMusic = CreateVoice(cue, clip);
            return _currentMusic;
        }

        public void PopMusic()
        {
            if (_musicStack.Count == 0) return;
            // The pushed track is released first. Entries whose voices are already gone are then
            // skipped until a live one or a null marker is found.
            ReleaseVoice(_currentMusic);
            _currentMusic = null;
            while (_musicStack.Count > 0)
            {
                AudioHandle handle = _musicStack.Pop();
                if (handle == null) return;
                Voice voice;
                if (TryGetVoice(handle, out voice))
                {
                    _currentMusic = handle;
                    voice.Suspended = false;
                    RefreshPause(voice);
                    return;
                }
            }
        }

        public void PauseMusic() { Pause(_currentMusic); }
        public void ResumeMusic() { Resume(_currentMusic); }

        public void StopMusic()
        {
            ReleaseVoice(_currentMusic);
            _currentMusic = null;
            // Stopping music also releases every suspended track, so none of them can come back
            // later.
            foreach (AudioHandle handle in _musicStack) ReleaseVoice(handle);
            _musicStack.Clear();
        }

        public bool IsValid(AudioHandle handle) { Voice voice; return TryGetVoice(handle, out voice) && voice.Source != null; }
        public bool IsPlaying(AudioHandle handle) { Voice voice; return TryGetVoice(handle, out voice) && voice.Source != null && voice.Source.isPlaying; }
        public bool IsPaused(AudioHandle handle) { Voice voice; return TryGetVoice(handle, out voice) && voice.Paused; }

        public void Pause(AudioHandle handle)
        {
            Voice voice;
            if (!TryGetVoice(handle, out voice)) return;
            voice.ManuallyPaused = true;
            RefreshPause(voice);
        }

        public void Resume(AudioHandle handle)
        {
            Voice voice;
            if (!TryGetVoice(handle, out voice)) return;
            voice.ManuallyPaused = false;
            RefreshPause(voice);
        }

        public void Stop(AudioHandle handle)
        {
            // Stopping the top pushed track restores the track beneath it instead of leaving
            // silence.
            if (handle != null && handle == _currentMusic && _musicStack.Count > 0)
            {
                PopMusic();
                return;
            }
            ReleaseVoice(handle);
            if (handle == _currentMusic) _currentMusic = null;
        }

        public void SetPaused(bool paused)
        {
            IsGloballyPaused = paused;
            // Each voice is re-evaluated, so cues marked to ignore game pause keep playing through
            // a global pause.
            foreach (Voice voice in _voices.Values) RefreshPause(voice);
        }

        public void SetMasterVolume(float volume) { _masterVolume = Mathf.Clamp01(volume); RefreshVolumes(); }
        public void SetSoundVolume(float volume) { _soundVolume = Mathf.Clamp01(volume); RefreshVolumes(); }
        public void SetMusicVolume(float volume) { _musicVolume = Mathf.Clamp01(volume); RefreshVolumes(); }
        public void SetMuted(bool muted) { IsMuted = muted; RefreshVolumes(); }

        public void StopAll()
        {
            StopMusic();
            _finished.Clear();
            // The keys are copied first because ReleaseVoice removes entries from _voices, which
            // cannot change while it is being enumerated.
            _finished.AddRange(_voices.Keys);
            foreach (AudioHandle handle in _finished) ReleaseVoice(handle);
            _finished.Clear();
        }

        private AudioHandle CreateVoice(AudioCue cue, AudioClip clip)
        {
            AudioSource source;
            if (_sourcePool.Count > 0)
            {
                source = _sourcePool.Pop();
            }
            else
            {
                GameObject voiceObject = new GameObject("AudioVoice");
                voiceObject.transform.SetParent(transform, false);
                source = voiceObject.AddComponent<AudioSource>();
                source.playOnAwake = false;
                source.spatialBlend = 0f;
                source.dopplerLevel = 0f;
            }
            source.name = cue.name;
            source.gameObject.SetActive(true);
            source.clip = clip;
            source.loop = cue.Loop;
            source.pitch = cue.GetPitch();
            source.outputAudioMixerGroup = cue.OutputGroup;
            source.ignoreListenerPause = cue.IgnoreGamePause;
            if (clip.loadState == AudioDataLoadState.Unloaded) clip.LoadAudioData();
            AudioHandle handle = new AudioHandle(this);
            // CleanupAfter gives the source 0.1 s of unscaled time to start playing before
            // LateUpdate may treat a silent source as finished.
            Voice voice = new Voice { Source = source, Cue = cue, CleanupAfter = Time.unscaledTime + 0.1f };
            _voices.Add(handle, voice);
            RefreshVolume(voice);
            source.Play();
            // The pause state is applied after Play, so a cue started during a global pause is
            // paused at once. Paused starts false, so Pause is called only when one of the
            // conditions holds.
            RefreshPause(voice);
            return handle;
        }

        private bool Validate(AudioCue cue, out AudioClip clip)
        {
            clip = null;
            if (cue == null)
            {
                Debug.LogError("Audio cue is not assigned.", this);
                return false;
            }
            clip = cue.GetClip();
            if (clip != null) return true;
            Debug.LogError("Audio cue '" + cue.name + "' has no AudioClips assigned.", cue);
            return false;
        }

        private bool TryGetVoice(AudioHandle handle, out Voice voice)
        {
            voice = null;
            return handle != null && _voices.TryGetValue(handle, out voice);
        }

        private void RefreshPause(Voice voice)
        {
            bool paused = voice.ManuallyPaused || voice.Suspended || (IsGloballyPaused && !voice.Cue.IgnoreGamePause);
            // Skipping unchanged states avoids repeated Pause and UnPause calls. A voice whose
            // source has been destroyed keeps its old Paused flag.
            if (voice.Paused == paused || voice.Source == null) return;
            voice.Paused = paused;
            if (paused) voice.Source.Pause();
            else voice.Source.UnPause();
        }

        private void RefreshVolumes()
        {
            foreach (Voice voice in _voices.Values) RefreshVolume(voice);
        }

        private void RefreshVolume(Voice voice)
        {
            // The category is chosen by looping, not by whether PlayMusic was used, so a looping
            // cue sent through Play follows the music level. For example, cue 0.8 × master 0.5 ×
            // music 0.5 gives 0.2.
            float category = voice.Source.loop ? _musicVolume : _soundVolume;
            voice.Source.volume = voice.Cue.Volume * _masterVolume * category;
            voice.Source.mute = IsMuted;
        }

        private void ReleaseVoice(AudioHandle handle)
        {
            Voice voice;
            if (!TryGetVoice(handle, out voice)) return;
            // The entry is removed before the source check, so a handle whose source was destroyed
            // still becomes invalid.
            _voices.Remove(handle);
            if (voice.Source == null) return;
            voice.Source.Stop();
            voice.Source.clip = null;
            voice.Source.outputAudioMixerGroup = null;
            voice.Source.loop = false;
            voice.Source.pitch = 1f;
            // The source is deactivated and pooled; CreateVoice pops it and overwrites its
            // settings.
            voice.Source.gameObject.SetActive(false);
            _sourcePool.Push(voice.Source);
        }

        private void LateUpdate()
        {
            _finished.Clear();
            foreach (KeyValuePair<AudioHandle, Voice> pair in _voices)
            {
                Voice voice = pair.Value;
                if (voice.Source == null)
                {
                    _finished.Add(pair.Key);
                    continue;
                }
                // Paused voices are never reaped, since a paused source reports that it is not
                // playing.
                if (voice.Paused) continue;
                if (voice.Source.clip.loadState == AudioDataLoadState.Failed)
                {
                    Debug.LogError("Failed to load audio clip for '" + voice.Cue.name + "'.", voice.Cue);
                    _finished.Add(pair.Key);
                }
                else if (Time.unscaledTime >= voice.CleanupAfter &&
                         voice.Source.clip.loadState == AudioDataLoadState.Loaded && !voice.Source.isPlaying)
                {
                    _finished.Add(pair.Key);
                }
            }
            // Reaping goes through Stop rather than ReleaseVoice, so a finished pushed music track
            // pops back to the previous one.
            foreach (AudioHandle handle in _finished) Stop(handle);
            _finished.Clear();
        }

        private void OnDestroy()
        {
            // This only clears the bookkeeping; the pooled AudioSource objects are not destroyed
            // here.
            _voices.Clear();
            _musicStack.Clear();
            _sourcePool.Clear();
            _cues.Clear();
        }

        /// <summary>
        /// Paused mirrors the last state applied to Source, so RefreshPause can tell when a change
        /// is needed.
        /// </summary>
        private class Voice
        {
            public AudioSource Source;
            public AudioCue Cue;
            public bool ManuallyPaused;
            public bool Suspended;
            public bool Paused;
            public float CleanupAfter;
        }
    }
}
