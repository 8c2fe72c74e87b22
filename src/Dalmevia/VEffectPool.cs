using UnityEngine;

namespace Dalmevia
{
    /// <summary>
    /// Pool for effect prefabs, registered under the name "Effect". Each asset can have several instances.
    /// </summary>
    public class VEffectPool : VMultInstancePool
    {
        public VEffectPool() : base("Effect")
        {
        }
    }
}
