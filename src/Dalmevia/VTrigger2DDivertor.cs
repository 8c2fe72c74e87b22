/*
 * Republishes the 2D trigger enter, stay and exit callbacks that Unity sends to this component as
 * C# events, each passing the other collider on, so code outside components can subscribe to them.
 */
using System;
using UnityEngine;

namespace Dalmevia
{
    /// <summary>
    /// 把 2D 触发消息转成事件, 让非 MonoBehaviour 的逻辑可以监听
    /// </summary>
    public class VTrigger2DDivertor : MonoBehaviour
    {
        public event Action<Collider2D> onTriggerEnter2D;
        public event Action<Collider2D> onTriggerStay2D;
        public event Action<Collider2D> onTriggerExit2D;

        private void OnTriggerEnter2D(Collider2D other)
        {
            // An event with no subscribers is null, and invoking it would throw, so each callback
            // checks first.
            if (onTriggerEnter2D != null)
            {
                onTriggerEnter2D(other);
            }
        }

        private void OnTriggerStay2D(Collider2D other)
        {
            if (onTriggerStay2D != null)
            {
                onTriggerStay2D(other);
            }
        }

        private void OnTriggerExit2D(Collider2D other)
        {
            if (onTriggerExit2D != null)
            {
                onTriggerExit2D(other);
            }
        }
    }
}
