// Stand-in for UnityEngine.Audio's AudioMixerGroup: an asset to route a source to. No mixing runs.
namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object
    {
    }
}
