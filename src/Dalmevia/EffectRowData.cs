/*
 * Serialisable effect row: resource path plus delay, last and origin times.
 */
namespace Dalmevia
{
    [System.Serializable]
    public class EffectRowData : VRowData
    {
        public string resPath;
        public float delayTime;
        public float lastTime;
        public float originTime;
    }
}
