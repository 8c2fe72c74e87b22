/*
 * Base class for per-frame logic objects: each hook is an empty virtual for subclasses to
 * override, and DoDestroy sets the destroyed flag once, logging an error on any repeated call.
 */
using UnityEngine;

namespace Dalmevia
{
    /// <summary>
    /// VLogic lifecycle:
    /// DoUpdate --> DoFixedUpdate --> DoLateUpdate --> DoOnGUI --> DoDestroy
    /// </summary>
    public abstract class VLogic
    {
        private bool _isDestroyed = false;
        protected VLogic()
        {

        }

        /// <summary>
        /// Read-only; only DoDestroy sets it.
        /// </summary>
        public bool isDestroyed { get { return _isDestroyed; } }

        public virtual void DoUpdate()
        {
        }

        public virtual void DoFixedUpdate()
        {
        }

        public virtual void DoLateUpdate()
        {
        }

        public virtual void DoOnGUI()
        {
        }

        /// <summary>
        /// Overrides must call the base for isDestroyed to become true.
        /// </summary>
        public virtual void DoDestroy()
        {
            if (!_isDestroyed)
            {
                _isDestroyed = true;
            }
            else
            {
                Debug.LogError("WLogic 已经销毁过~");
            }
        }
    }
}
