/*
 * Declares a VMultInstancePool whose base constructor receives the name Prefab.
 */
using UnityEngine;
namespace Dalmevia
{
    public class VPrefabPool : VMultInstancePool
    {
        public VPrefabPool():base("Prefab")
        {
        }

    }
}
