/*
 * Serialisable fever level row: score range, skin type, drop count and time, accumulate-score,
 * interval-step and ball2 cooldown lists, and a gravity factor.
 */
using System.Collections.Generic;
using Dalmevia;

namespace Dalmevia
{
    [System.Serializable]
    public class Balls_bounce_fever_levelRowData : VRowData
    {
        public List<int> scoreRange;
        public int skinType;
        public int dropCount;
        public int dropTime;
        public List<int> accumulateScoreCount;
        public List<int> intervalStep;
        public List<int> ball2CoolDownTime;
        public float gravityFactor;
    }
}
