/*
 * Arguments holding a completion callback and a progress sub-range, clamped so that 0 <= start <=
 * end <= 1.
 */
using UnityEngine;

namespace Dalmevia
{
    public class VGameStateArgs : VStateArgs
    {
        public float progressStart;
        public float progressEnd;
        public float progressTotal;
        public VGameStateArgs(System.Action<bool> complete_, float progressStart_ = 0, float progressEnd_ = 1) : base(complete_)
        {
            this.progressStart = Mathf.Clamp01(progressStart_);
            this.progressEnd = Mathf.Clamp(progressEnd_, this.progressStart, 1);
            // For example, start 0.3 and end 0.1 give end 0.3 and total 0, and a start of 1.2
            // becomes 1.
            this.progressTotal = this.progressEnd - this.progressStart;
        }
    }
}
