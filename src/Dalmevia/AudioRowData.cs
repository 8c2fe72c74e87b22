/*
 * Serialisable audio row in the Dalmevia namespace: sound type with string parameters, delay and
 * fade times, volume, loop count, interval, random value and resource path.
 */
using System.Collections.Generic;

namespace Dalmevia
{
    [System.Serializable]
    public class AudioRowData : VRowData
    {
        public byte soundType;
        public List<string> typeParams;
        public float delayTime;
        public float fadeInTime;
        public float fadeOutTime;
        public float volume;
        public int loopCount;
        public float interval;
        public int random;
        public string path;
    }
}
