/*
 * A batch loader whose second half loads a Unity scene. It always runs with needIniting and starts
 * LoadSceneAsync when the asset requests finish. The batch counts as complete once the active
 * scene's name matches the requested one.
 */
using System;
using UnityEngine.SceneManagement;
using UnityEngine;

namespace Dalmevia
{
    public class VSceneBatchLoader : VBatchLoader
    {
        private float _initingProgress;
        private AsyncOperation _asyncOperationn;
        private string _sceneName;
        public VSceneBatchLoader(string sceneName, float requestProgress, Action assetParseDelegate) : base(requestProgress, assetParseDelegate, true)
        {
            _sceneName = sceneName;
        }
        /// <summary>
        /// base.DoUpdate runs before the scene check. The frame that sets _initingProgress to 1 is
        /// therefore followed by a later frame that moves the batch to Completed.
        /// </summary>
        public override void DoUpdate()
        {
            base.DoUpdate();

            if (_asyncOperationn != null)
            {
                if (SceneManager.GetActiveScene().name == _sceneName)
                {
                    _asyncOperationn = null;
                    _initingProgress = 1.0f;
                }
            }
        }
        protected override void DoAssetIniting()
        {
            base.DoAssetIniting();
            _asyncOperationn = SceneManager.LoadSceneAsync(_sceneName);
        }
        protected override float GetInitingProgress()
        {
            if (_asyncOperationn != null)
            {
                // Capped below 1 so async progress alone cannot finish the batch: an async
                // progress of 1.0 gives 0.99, for an overall 0.5 + 0.495 = 0.995.
                _initingProgress = _asyncOperationn.progress * 0.99f;
            }
            return _initingProgress;
        }
        protected override void LoadComplete()
        {
            base.LoadComplete();
            _asyncOperationn = null;
            _sceneName = string.Empty;
            _initingProgress = 0;
        }
    }
}
