using System;
using UnityEngine;

namespace DG.Tweening
{
    public static class DOTweenAnimationExtensions
    {
        /// <summary>Also returns TRUE if the target is the exact <code>System.Type</code> in input (in addition
        /// to the normal behaviour of also checking for subclasses)</summary>
		public static bool IsSameOrSubclassOf<T>(this Component t)
        {
            // The is operator also matches interface types, and a null component yields false.
            return t is T;
        }
    }
}
