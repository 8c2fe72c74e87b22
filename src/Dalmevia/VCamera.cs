/*
 * Abstract wrapper around a Unity Camera. It either adopts the given camera and its GameObject or
 * adds a new Camera component to the base's gameobject. DoDestroy removes that component with
 * DestroyImmediate only when specifyGameObject is null, and only once.
 */
using UnityEngine;

namespace Dalmevia
{
    public abstract class VCamera : VSyncGamObject
    {
        private Camera _camera;

        public VCamera(Camera cam = null) : base(cam != null ? cam.gameObject : null)
        {
            if (cam != null)
                _camera = cam;
            else
                _camera = gameobject.AddComponent<Camera>();
        }

        public Camera camera
        {
            get { return _camera; }
        }
        public override void DoDestroy()
        {
            if (!isDestroyed)
            {
                if(specifyGameObject == null)
                    Object.DestroyImmediate(_camera);
                _camera = null;
            }
            base.DoDestroy();
        }
    }
}
