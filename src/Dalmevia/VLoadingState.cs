/*
 * Loading state of the game machine: entry requires LoadingStateArgs with a loader. The first
 * update hands the loader, the scene bundle path and the scene to the scene load module, and later
 * updates wait for the loader's progress to reach 1. On completion it enters the target scene when
 * one was given and the loader is a VSceneLoader, then clears the dependency bundle list of the
 * load module. Unused assets are released on entry and on leave.
 */
using System;
using UnityEngine;
using UnityEngine.Networking;

namespace Dalmevia
{
    public sealed class LoadingStateArgs : VGameStateArgs
    {
        public LoadingStateArgs(VMultBatchLoader loader_, VScene scene_, string sceneBundlePath_, System.Action<bool> cb = null, float progressStart = 0, float progressEnd = 1, params object[] args_) : base(cb, 0, 1)
        {
            this.loader = loader_;
            this.scene = scene_;
            this.sceneBundlePath = sceneBundlePath_;
            this.args = args_;
        }

        public LoadingStateArgs(VMultBatchLoader loader_, VScene scene_, string sceneBundlePath_) : base(null, 0, 1)
        {
            this.loader = loader_;
            this.scene = scene_;
            this.sceneBundlePath = sceneBundlePath_;
        }

        /// <summary>
        /// Loader-only form: scene and sceneBundlePath stay null, so completion enters no scene.
        /// </summary>
        public LoadingStateArgs(VMultBatchLoader loader_, System.Action<bool> cb = null, float progressStart = 0, float progressEnd = 1) : base(cb, progressStart, progressEnd)
        {
            this.loader = loader_;
        }

        /// <summary>
        /// 加载资源的容器的自定义参数，主要用于加载场景map等
        /// </summary>
        public VMultBatchLoader loader;

        /// <summary>
        /// 切换的目标场景，直接加载资源自动销毁所有UI并进入加载态时，此参数为空
        /// </summary>
        public VScene scene;

        /// <summary>
        /// 加载场景的包体相对路径，有值时进行场景包的加载
        /// </summary>
        public string sceneBundlePath;
    }

    public class VLoadingState : VGameState
    {
        private LoadingStateArgs _loadingStateArgs;

        /// <summary>
        /// Stays false until the first Doing update has asked the module to start loading, so that
        /// request is made once per entry.
        /// </summary>
        private bool _startloader;
        public VLoadingState(VGameMachine machine) : base(machine)
        {
        }

        public override float progress
        {
            get
            {
                if(null != _loadingStateArgs && null != _loadingStateArgs.loader)
                {
                    return _loadingStateArgs.loader.progress;
                }
                return base.progress;
            }
        }

        public override bool DoEnter(VState preState, VStateArgs stateArgs)
        {
            bool isValid = true;
            var tempStateArgs = stateArgs as LoadingStateArgs;
            // Entry needs LoadingStateArgs with a loader that is not null. Otherwise failure is
            // reported through DoComplete and entry is refused.
            if (null == tempStateArgs || tempStateArgs.loader == null)
            {
                Debug.LogError("Loading状态参数异常，无法进入Loading!");
                isValid = false;
            }

            if (isValid)
            {
                if (base.DoEnter(preState, stateArgs))
                {
                    _loadingStateArgs = tempStateArgs;
                    // Releases assets that are no longer referenced before the new load begins.
                    Resources.UnloadUnusedAssets();
                    _startloader = false;
                    return true;
                }
                return false;
            }
            DoComplete(stateArgs, false);
            return false;
        }

        public override void DoUpdate()
        {
            base.DoUpdate();

            // Work happens only while the phase is Doing; Break or Complete stops it.
            if (_phase == EStatePhase.Doing)
            {
                if (!_startloader)
                {
                    _startloader = true;
                    // A false return sets Break, which ends the Doing work on later updates.
                    if (!V.SceneLoaderModule<VSceneLoadModule>().EnterLoading(_loadingStateArgs.loader, _loadingStateArgs.sceneBundlePath, _loadingStateArgs.scene, _loadingStateArgs.args))
                    {
                        Debug.LogError("进入 " + _loadingStateArgs.loader.GetType() + " 失败……");
                        _phase = EStatePhase.Break;
                    }
                }
                else if (_loadingStateArgs.loader.progress == 1)
                {
                    // Progress must equal 1 exactly. The phase is set to complete before the scene
                    // is entered.
                    _phase = EStatePhase.Complete;
                    if (null != _loadingStateArgs.scene)
                    {
                        if (_loadingStateArgs.loader is VSceneLoader)
                        {
                            V.SceneMudule<VSceneModule>().EnterScene(_loadingStateArgs.scene, _loadingStateArgs.loader as VSceneLoader, _loadingStateArgs.args);
                        }
                        else
                        {
                            Debug.LogError("只有使用WSceneLoader加载的资源才可以进入WScene……");
                        }
                    }
                    // Runs after any scene entry, whether or not a scene was given.
                    V.LoadModule().ClearDependBundleList();
                }
            }
        }

        public override bool DoLeave(VState nextState)
        {
            // Leaving waits until the loader finishes, unless starting the load failed.
            if (null != _loadingStateArgs && _loadingStateArgs.loader.progress != 1 && _phase != EStatePhase.Break)
            {
                return false;
            }

            if (base.DoLeave(nextState))
            {
                // Reset so that a later entry starts the loader again.
                _startloader = false;
                Resources.UnloadUnusedAssets();
                return true;
            }
            return false;
        }
    }
}
