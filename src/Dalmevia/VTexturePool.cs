/*
 * Declares a VNoneInstancePool whose base constructor receives the name Texture.
 */
using UnityEngine;

namespace Dalmevia
{
    public class VTexturePool : VNoneInstancePool
    {
        public VTexturePool() : base("Texture")
        {
        }
    }
}
