/*
 * Loads a model asynchronously from a pool and parents it under this object's own game object.
 * LoadGameObject only records the path and raises a request flag. The next DoUpdate sends one
 * GetInstance call to the pool. OnGameObjectLoadComplete then either attaches the returned
 * instance or hands it back to the pool. onAsyncGameObjectUpdate fires when a model is removed and
 * again when a new one is attached. DoDestroy drops the listeners before it returns the model to
 * the pool.
 */
using System;
using UnityEngine;
using UnityEngine.Networking;

namespace Dalmevia
{
    /// <summary>
    /// 异步游戏对象
    /// </summary>
    public abstract class VAsyncGameObject : VSyncGamObject
    {
        //异步获取相关的路径、对象
        private string _asyncBundlePath;
        /// <summary>
        /// The loaded model instance. It is set by OnGameObjectLoadComplete and cleared by
        /// CleanGameObject; while it is non-null, later completions for any path are returned to
        /// the pool.
        /// </summary>
        private GameObject _asyncGameObject;
        /// <summary>
        /// The same pool both loads and takes back the models; the pool override below exposes it
        /// in place of the base class pool.
        /// </summary>
        private VMultInstancePool _asyncAssetPool;

        //异步加载请求标记
        private bool _requestAsyncLoad;

        /// <summary>
        /// 异步游戏对象更新事件
        /// </summary>
        public event Action<VAsyncGameObject> onAsyncGameObjectUpdate;

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="asyncAssetPool_">内存池</param>
        /// <param name="specifyParentGameObject">绑定的父对象</param>
        public VAsyncGameObject(VMultInstancePool asyncAssetPool_, GameObject specifyParentGameObject = null) : base(specifyParentGameObject)
        {
            _asyncAssetPool = asyncAssetPool_;

            // A null pool is only logged; construction still finishes.
            if (_asyncAssetPool == null)
            {
                Debug.LogError("内存池为空,无法执行加载……");
            }
        }

        /// <summary>
        /// 获取异步加载的对象
        /// </summary>
        public GameObject asyncGameObject
        {
            get { return _asyncGameObject; }
        }

        public override VMultInstancePool pool
        {
            get { return _asyncAssetPool; }
        }

        /// <summary>
        /// 加载对象
        /// </summary>
        /// <param name="shortPath">资源短路径,如:GameObject/xx</param>
        /// <param name="forceUpdate">强制刷新</param>
        protected void LoadGameObject(string shortPath, bool forceUpdate = false)
        {
            // A repeat call with the current path does nothing unless forceUpdate is set; e.g. two
            // calls with "GameObject/a" queue one request.
            if (_asyncBundlePath != shortPath || forceUpdate)
            {
                if (asyncGameObject != null)
                {
                    // CleanGameObject also empties _asyncBundlePath. With forceUpdate and an empty
                    // shortPath, the model is therefore removed and nothing is reloaded. With no
                    // model present, the same call reloads the last recorded path.
                    CleanGameObject();

                    if (onAsyncGameObjectUpdate != null)
                        onAsyncGameObjectUpdate(this);
                }

                if (!string.IsNullOrEmpty(shortPath))
                {
                    //记录资源路径
                    _asyncBundlePath = shortPath;
                }

                if (!string.IsNullOrEmpty(_asyncBundlePath))
                {
                    // The load is deferred to DoUpdate, so several calls in one frame result in
                    // one GetInstance for the last path.
                    _requestAsyncLoad = true;
                }
            }
        }

        /// <summary>
        /// 异步游戏对象加载,需要关联回调_asyncAssetPool.GetInstance的回调
        /// </summary>
        /// <param name="shortPath"></param>
        /// <param name="instance"></param>
        private void OnGameObjectLoadComplete(string shortPath, GameObject instance, params object[] args)
        {

            // A load that ends after destruction, after the path has changed, or after an earlier
            // request for the same path already set the model, is handed straight back to the
            // pool so the pooled instance is not lost.
            if (!isDestroyed && shortPath == _asyncBundlePath && _asyncGameObject == null)
            {
                _asyncGameObject = instance;

                // A null instance is stored but gets no setup and raises no event.
                if (_asyncGameObject != null)
                {
                    InitGameObject();

                    if (onAsyncGameObjectUpdate != null)
                        onAsyncGameObjectUpdate(this);
                }
            }
            else
            {
                _asyncAssetPool.RetrieveInstance(instance);
            }
        }

        /// <summary>
        /// 清理异步游戏对象的引用,需要回收到内存池
        /// </summary>
        protected virtual void CleanGameObject()
        {
            // Emptying the path lets a later call with the same path load again.
            _asyncAssetPool.RetrieveInstance(_asyncGameObject);
            _asyncGameObject = null;
            _asyncBundlePath = string.Empty;
        }

        /// <summary>
        /// 初始化游戏对象
        /// </summary>
        protected virtual void InitGameObject()
        {
            // The model takes the host's layer and sits at the host's local origin with no
            // rotation and unit scale.
            VTools.SetLayer(_asyncGameObject, gameobject.layer, true);
            _asyncGameObject.transform.SetParent(transform);
            _asyncGameObject.transform.localPosition = Vector3.zero;
            _asyncGameObject.transform.localEulerAngles = Vector3.zero;
            _asyncGameObject.transform.localScale = Vector3.one;
        }

        /// <summary>
        /// 每帧更新
        /// </summary>
        public override void DoUpdate()
        {
            base.DoUpdate();

            //检查异步加载请求
            if (_requestAsyncLoad)
            {
                // The completion checks the path current when it runs, not this one, so a path
                // changed in between sends the instance back.
                _asyncAssetPool.GetInstance(_asyncBundlePath, OnGameObjectLoadComplete);
                _requestAsyncLoad = false;
            }
        }

        /// <summary>
        /// 销毁对象
        /// </summary>
        public override void DoDestroy()
        {
            // Listeners are dropped first, so CleanGameObject during destruction notifies no one.
            onAsyncGameObjectUpdate = null;

            if (asyncGameObject != null)
            {
                CleanGameObject();
            }

            // The base class releases the host game object only after the model has been returned.
            base.DoDestroy();
        }
    }
}//Dalmevia
