/*
 * Base for loaders that switch scenes. Enter chooses its batches by comparing the active scene's
 * name with the file name of the requested path. Once the base Enter has switched to Loading, it
 * asks the scene module to leave the old scene and records the new scene and its path.
 * LoadSceneAssets and LoadOtherAssets are the delegates those batches call when VMultBatchLoader
 * starts them.
 */
using System;
using System.IO;
using UnityEngine.SceneManagement;
using UnityEngine;
using System.Collections.Generic;

namespace Dalmevia
{
    /// <summary>
    /// 场景加载器
    /// </summary>
    public abstract class VSceneLoader : VMultBatchLoader
    {
        protected VScene _scene;
        private string _sceneBundlePath;

        private AsyncOperation _asyncOperation;
        protected VSceneLoader()
        {
        }
        public VScene scene
        {
            get
            {
                return _scene;
            }
        }
        public string sceneBundlePath
        {
            get
            {
                return _sceneBundlePath;
            }
        }
        public override bool Enter(string sceneBundlePath_ = "", VScene enterScene_ = null, params object[] args_)
        {
            if (string.IsNullOrEmpty(sceneBundlePath_))
            {
                Debug.LogError("进入 " + GetType() + " 必须指定场景资源地址……");
            }
            else
            {
                string curSceneName = SceneManager.GetActiveScene().name;
                // Example: Levels/Town.unity becomes Levels/Town after the replace, and the file
                // name Town is compared with the active scene name.
                string nextSceneName = Path.GetFileNameWithoutExtension(sceneBundlePath_.Replace(".unity", string.Empty));
                if (curSceneName != nextSceneName)
                {
                    // A different scene gives 0.75 of the progress to bundles plus the async scene
                    // load and 0.25 to other assets. The same scene gets a single batch of weight
                    // 1 with no scene load.
                    AddLoader(new VSceneBatchLoader(nextSceneName,0.75f,LoadSceneAssets));
                    AddLoader(new VBatchLoader(0.25f, LoadOtherAssets));
                }
                else
                {
                    AddLoader(new VBatchLoader(1f, LoadOtherAssets));
                }
                if (base.Enter(sceneBundlePath_, enterScene_, args_))
                {
                    V.SceneMudule<VSceneModule>().LeaveScene(enterScene_, this, args_);
                    _scene = enterScene_;
                    // Assigned after Enter, but LoadSceneAssets reads it only when its batch
                    // starts on a later DoUpdate, so the path is in place by then.
                    _sceneBundlePath = sceneBundlePath_;
                    return true;
                }
            }
            return false;
        }

        protected void LoadSceneAssets()
        {
            List<VBundleInfo> list = VTools.GetAssetDependInfoList(_sceneBundlePath);
            // Dependency bundles are requested from the last entry to the first.
            for (int i = list.Count - 1; i >= 0; --i)
            {
                V.LoadModule().LoadBundle(list[i], null, true);
            }
        }
        protected virtual void LoadOtherAssets()
        {
            //预留
        }
    }
}
