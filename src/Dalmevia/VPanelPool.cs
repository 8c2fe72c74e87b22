/*
 * Declares a VMultInstancePool whose base constructor receives the name Panel.
 */
using UnityEngine;

namespace Dalmevia
{
    public class VPanelPool : VMultInstancePool
    {
        public VPanelPool():base("Panel")
        {
        }
    }
}
