/*
 * Binds a scene object to a Unity GameObject from one of three sources: a given object, an
 * instance of a path from a given pool, or a blank instance from VGameObjectPool. Pool-created
 * objects get the type's name, sit at the origin and use the default layer. DoDestroy returns an
 * object only to the pool it came from and never returns a given object.
 */
using UnityEngine;

namespace Dalmevia
{
    /// <summary>
    /// 非异步游戏对象
    /// </summary>
    public abstract class VSyncGamObject : VGameObject
    {
        /// <summary>
        /// 包装的异步对象内存池
        /// </summary>
        private VMultInstancePool _syncPool;
        /// <summary>
        /// 包装的异步对象资源路径
        /// </summary>
        private string _syncBundlePath;

        /// <summary>
        /// 指定的游戏对象
        /// </summary>
        private GameObject _specifyGameObject;

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="syncBundlePath_">对象路径,如以内存池方式挂接,则为内存池内资源路径,如是以游戏对象挂接,则赋值为string.Empty</param>
        /// <param name="syncPool_">使用指定池子获取游戏对象,如为null,挂接指定路径时使用VGameObjectPool</param>
        public VSyncGamObject(string syncBundlePath_= "", VMultInstancePool syncPool_ = null)
        {
            // Pool and path pick the source. No pool and no path gives a blank instance; a path
            // with no pool, or a pool with no path, only logs an error; a pool and a path give a
            // pool instance.
            _syncPool = syncPool_;
            _syncBundlePath = syncBundlePath_;

            if (_syncPool == null)
            {
                if(!string.IsNullOrEmpty( _syncBundlePath))
                {
                    Debug.LogError(_syncBundlePath + " 需要指定获取对象的内存池……");
                }
                else
                {
                    _gameobject = V.Pool<VGameObjectPool>().GetInstance();
                }
            }
            else
            {
                if (string.IsNullOrEmpty(_syncBundlePath))
                {
                    Debug.LogError("需要指定从 " + _syncPool + " 内存池,获取资源的地址……");
                }
                else
                {
                    _gameobject = _syncPool.GetInstance(_syncBundlePath);
                }
            }

            // Both error cases reach this log with _gameobject still null.
            if (_gameobject != null)
            {
                // name is virtual, so a derived override runs here before the derived constructor
                // body.
                _gameobject.name = name;
                _gameobject.transform.position = Vector3.zero;
                _gameobject.transform.eulerAngles = Vector3.zero;
                _gameobject.transform.localScale = Vector3.one;
                VTools.SetLayer(_gameobject, VDefine.Layer_Default, true);
            }
            else
            {
                Debug.LogError("需要使用 " + _syncPool + " 预加载 " + _syncBundlePath);
            }
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="specifyGameObject">绑定的游戏对象,为null则从VGameObjectPool获取</param>
        public VSyncGamObject(GameObject specifyGameObject = null)
        {
            // This constructor leaves the pool and path unset. DoDestroy therefore returns a blank
            // instance from it to VGameObjectPool.
            _specifyGameObject = specifyGameObject;
            
            if(_specifyGameObject != null)
            {
                _gameobject = _specifyGameObject;
            }
            else
            {

                _gameobject = V.Pool<VGameObjectPool>().GetInstance();
                _gameobject.name = name;
                _gameobject.transform.position = Vector3.zero;
                _gameobject.transform.eulerAngles = Vector3.zero;
                _gameobject.transform.localScale = Vector3.one;
                VTools.SetLayer(_gameobject, VDefine.Layer_Default, true);
            }
        }

        /// <summary>
        /// 获取内存池
        /// </summary>
        public virtual VMultInstancePool pool
        {
            get
            {
                return _syncPool;
            }
        }

        /// <summary>
        /// 获取绑定的游戏对象
        /// </summary>
        public GameObject specifyGameObject
        {
            get { return _specifyGameObject; }
        }

        /// <summary>
        /// 销毁
        /// </summary>
        public override void DoDestroy()
        {
            if (!isDestroyed)
            {
                // A given object is never returned to a pool; only the reference to it is dropped.
                if (_specifyGameObject == null)
                {
                    if (_syncPool == null)
                    {
                        // These checks repeat the constructor's cases, so an object goes back only
                        // to the pool that created it.
                        if (string.IsNullOrEmpty(_syncBundlePath))
                        {
                            V.Pool<VGameObjectPool>().RetrieveInstance(_gameobject);
                        }
                    }
                    else
                    {
                        if (!string.IsNullOrEmpty(_syncBundlePath))
                        {
                            _syncPool.RetrieveInstance(_gameobject);
                        }
                    }
                }

                _specifyGameObject = null;
                _gameobject = null;
            }

            base.DoDestroy();
        }
    }
}//Dalmevia
