/*
 * Holds the resource pools as logics of one module and keeps a shared root GameObject for them
 * that survives scene loads. The constructor reuses a scene object named Pool when one exists, and
 * otherwise creates it and hides it. Initialize registers each pool type, and GetPool returns the
 * registered instance for a type.
 */
using UnityEngine;
using System;

namespace Dalmevia
{
    /// <summary>
    /// 资源池管理类
    /// </summary>
    public class VPoolModule : VModule
    {
        public const string POOL_GAMEOBJECT_NAME = "Pool";
        //资源池组物体(场景中显示这个面板界面)
        private GameObject _poolGroupRoot;
        public VPoolModule()
        {
            _poolGroupRoot = GameObject.Find(POOL_GAMEOBJECT_NAME);
            // Only a newly created root is hidden from the Hierarchy; an existing one found by
            // name keeps its flags.
            if (_poolGroupRoot == null)
            {
                _poolGroupRoot = new GameObject(POOL_GAMEOBJECT_NAME);

                //NOTICE:如果要在Hierarchy在面板上查看，请注释掉下一行代码。
                _poolGroupRoot.hideFlags = HideFlags.HideInHierarchy;
            }
            GameObject.DontDestroyOnLoad(_poolGroupRoot);
        }
        public GameObject poolGroupRoot
        {
            get
            {
                return _poolGroupRoot;
            }
        }
        public override void Initialize()
        {
            base.Initialize();

            AddLogic<VMainfestPool>();
            AddLogic<VSheetDataPool>();
            AddLogic<VShaderPool>();

            AddLogic<VGameObjectPool>();
            AddLogic<VTexturePool>();
            AddLogic<VAudioPool>();
            AddLogic<VComponentPool>();
            AddLogic<VPanelPool>();
            AddLogic<VAtlasPool>();
            AddLogic<VPrefabPool>();
            AddLogic<VEffectPool>();
            AddLogic<VUIEffectPool>();
        }

        /// <summary>
        /// 获得资源池类型的对象
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public T GetPool<T>() where T :VNoneInstancePool, new()
        {
            return GetLogic<T>() ;
        }
        public VNoneInstancePool GetPool(Type t)
        {
            // Returns null if the logic found for t is not a VNoneInstancePool.
            return GetLogic(t) as VNoneInstancePool;
        }
    }
}
