/*
 * Declares a VMultInstancePool whose base constructor receives the name UIEffect.
 */
using UnityEngine;

namespace Dalmevia
{
    public class VUIEffectPool : VMultInstancePool
    {
        public VUIEffectPool() : base("UIEffect")
        {
        }

    }
}
