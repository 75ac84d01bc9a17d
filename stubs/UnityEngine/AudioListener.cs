// Stands in for UnityEngine.AudioListener: a marker component; there is no sound device.
namespace UnityEngine
{
    public sealed class AudioListener : Behaviour
    {
    }
}
