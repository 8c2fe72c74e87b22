/*
 * Owns the loader logics and forwards DoUpdate, DoLateUpdate and DoOnGUI to the current loader
 * only. Initialize registers the launch loader and the single-scene loader. EnterLoading makes a
 * loader current only when its Enter succeeds; otherwise the previous current loader stays in
 * place.
 */
using System;
using UnityEngine.SceneManagement;
using UnityEngine;

namespace Dalmevia
{
    /// <summary>
    /// 场景加载模块接口类
    /// </summary>
    public class VSceneLoadModule : VModule
    {
        private VMultBatchLoader _currentLoader;
        public VSceneLoadModule()
        {
        }

        /// <summary>
        /// 当前激活的加载器
        /// </summary>
        public VMultBatchLoader currentLoader
        {
            get
            {
                return _currentLoader;
            }
        }
        /// <summary>
        /// 模块初始化方法
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            //添加场景加载类逻辑处理对象
            AddLogic<VLaunchLoader>();
            //默认添加场景的加载器为没有任何特性的场景加载器
            AddLogic<VSingleSceneLoader>();
        }
        public T GetLoader<T>() where T : VMultBatchLoader ,new()
        {
            return GetLogic<T>();
        }
        public VMultBatchLoader GetLoader(System.Type t)
        {
            return GetLogic(t) as VMultBatchLoader;
        }

        /// <summary>
        /// Returns true without re-entering if this loader is already current and still loading.
        /// </summary>
        public bool EnterLoading<T>(string sceneBundlePath_ = "",VScene enterScene_ =null, params object[] args_) where T:VMultBatchLoader ,new()
        {
            T logic = V.SceneLoader<T>();
            // A different loader, or the current one once it reports progress 1, goes through
            // Enter; if Enter fails, false is returned.
            if (logic != _currentLoader || logic.progress == 1)
            {
                if (logic.Enter(sceneBundlePath_,enterScene_,args_))
                {
                    _currentLoader = logic;
                    return true;
                }
            }
            else
            {
                return true;
            }
            return false;
        }
        public bool EnterLoading(VMultBatchLoader loader, string sceneBundlePath_ = "", VScene enterScene_ = null, params object[] args_)
        {
            if(loader==null)
            {
                return false;
            }
            // Rejects a loader object that is not the instance V.SceneLoader returns for its type,
            // so only that instance can become current.
            if(V.SceneLoader(loader.GetType())!=loader)
            {
                return false;
            }
            // Same rule as the generic overload: a new loader or a finished current one is
            // entered, and a running current loader returns true untouched.
            if (loader != _currentLoader || loader.progress==1)
            {
                if (loader.Enter(sceneBundlePath_,enterScene_,args_))
                {
                    _currentLoader = loader;
                    return true;
                }
            }
            else
            {
                return true;
            }
            return false;
        }
        public override void DoUpdate()
        {
            if (_currentLoader != null)
            {
                _currentLoader.DoUpdate();
            }
        }
        public override void DoLateUpdate()
        {
            if (_currentLoader != null)
            {
                _currentLoader.DoLateUpdate();
            }
        }
        public override void DoOnGUI()
        {
            if (_currentLoader != null)
            {
                _currentLoader.DoOnGUI();
            }
        }
    }
}
