/*
 * Acts as a token for one played sound. Every member forwards to the AudioService that created it,
 * which keys its voices by this object, and a handle with no service reports false and ignores
 * commands.
 */
namespace Code.Audio
{
    public sealed class AudioHandle
    {
        private readonly AudioService _service;
        public AudioHandle(AudioService service) { _service = service; }
        public bool IsValid { get { return _service != null && _service.IsValid(this); } }
        public bool IsPlaying { get { return _service != null && _service.IsPlaying(this); } }
        public bool IsPaused { get { return _service != null && _service.IsPaused(this); } }
        public void Pause() { if (_service != null) _service.Pause(this); }
        public void Resume() { if (_service != null) _service.Resume(this); }
        public void Stop() { if (_service != null) _service.Stop(this); }
    }
}
