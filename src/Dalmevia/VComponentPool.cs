using UnityEngine;

namespace Dalmevia
{
    /// <summary>
    /// Pool for component prefabs, registered under the name "Component". Each asset can have several instances.
    /// </summary>
    public class VComponentPool : VMultInstancePool
    {
        public VComponentPool() : base("Component")
        {
        }
    }
}
