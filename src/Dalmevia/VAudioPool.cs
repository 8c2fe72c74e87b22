using UnityEngine;

namespace Dalmevia
{
    /// <summary>
    /// Pool for audio clips, registered under the name "Audio". Each clip has one shared copy.
    /// </summary>
    public class VAudioPool : VNoneInstancePool
    {
        public VAudioPool() : base("Audio")
        {
        }

        public AudioClip GetClip(string shortPath)
        {
            return GetAsset(shortPath) as AudioClip;
        }
    }
}
