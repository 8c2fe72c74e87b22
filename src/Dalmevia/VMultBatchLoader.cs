/*
 * Chains VBatchLoader instances and runs them one at a time, in the order they were added, from
 * DoUpdate. Subclasses add batches with AddLoader while the state is Waiting, and Enter then
 * switches to Loading. Each frame the current batch is updated. When it reports loadComplete, the
 * next unfinished batch starts in the same frame. The weighted progress of all batches is summed,
 * and a sum of 1 or more moves the loader to Complete. Complete calls LoadComplete, drops every
 * batch and returns to Waiting, so each run needs its batches added again.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Dalmevia
{
    public class VMultBatchLoader : VLogic
    {
        private EWMultBatchLoaderState _currentState;
        //存放加载器集合
        private List<VBatchLoader> _allBatchLoader = new List<VBatchLoader>();
        private VBatchLoader _currentBatch;
        //加载进度
        private float _progress;
        public VMultBatchLoader()
        {
        }
        /// <summary>
        /// 当前加载状态
        /// </summary>
        public EWMultBatchLoaderState currentState
        {
            get
            {
                return _currentState;
            }
        }
        /// <summary>
        /// 当前加载进度
        /// </summary>
        public float progress
        {
            get
            {
                return _progress;
            }
        }
        /// <summary>
        /// 添加批量加载需求
        /// </summary>
        /// <param name="loader"></param>
        protected void AddLoader(VBatchLoader loader)
        {
            if(loader==null)
            {
                return;
            }
            if(_allBatchLoader.Contains(loader))
            {
                return;
            }
            // Outside Waiting the batch is rejected with an error. Inside it, a batch whose
            // delegate equals one already added is rejected as a duplicate; delegates are equal
            // when they share target and method.
            if (_currentState == EWMultBatchLoaderState.Waiting)
            {
                float requestProgress = 0;
                foreach (VBatchLoader one in _allBatchLoader)
                {
                    if (loader.assetParseDelegate == one.assetParseDelegate)
                    {
                        Debug.LogError("重复的加载需求!");
                        return;
                    }
                    requestProgress += one.progress;
                }

                if (requestProgress + loader.progress > 1)
                {
                    Debug.LogError("总进度大于1,当前不可追加下载任务!");
                    return;
                }
                _allBatchLoader.Add(loader);
            }
            else
            {
                Debug.LogError(_currentState.ToString() + " 状态下不能再追加加载请求," + loader);
            }
        }
        /// <summary>
        /// 给当前批量加载器添加监听对象
        /// </summary>
        /// <param name="unit"></param>
        public void AddListenerTarget(VLoader unit)
        {
            // Requests go to the running batch; with no running batch they are dropped.
            if(_currentBatch!=null)
            {
                _currentBatch.AddListenerTarget(unit);
            }
        }
        /// <summary>
        /// 加载器开始工作
        /// </summary>
        /// <returns></returns>
        public virtual bool Enter(string sceneBundlePath_ = "", VScene enterScene_ = null, params object[] args_)
        {
            // Enter succeeds only from Waiting; a second call while loading returns false.
            if (_currentState == EWMultBatchLoaderState.Waiting)
            {
                _currentState = EWMultBatchLoaderState.Loading;
                return true;
            }
            return false;
        }
        /// <summary>
        /// 加载完成
        /// </summary>
        protected virtual void LoadComplete()
        {
            //do nothing
        }
        /// <summary>
        /// 每帧轮询
        /// </summary>
        public override void DoUpdate()
        {
            switch(_currentState)
            {
                case EWMultBatchLoaderState.Loading:
                    if(_currentBatch!=null)
                    {
                        // A finished batch is released here, and the loop below starts its
                        // successor in the same frame. The successor's own DoUpdate runs from the
                        // next frame.
                        if (_currentBatch.loadComplete)
                        {
                            _currentBatch = null;
                        }
                        else
                        {
                            _currentBatch.DoUpdate();
                        }
                    }
                    _progress = 0.0f;
                    for (int i = 0, len = _allBatchLoader.Count; i < len; ++i)
                    {
                        // Only the first unfinished batch is started, so batches run strictly in
                        // list order.
                        if(_currentBatch==null && !_allBatchLoader[i].loadComplete)
                        {
                            _currentBatch = _allBatchLoader[i];
                            _currentBatch.StartLoad();
                        }
                        _progress += _allBatchLoader[i].progress;
                    }
                    // Example: weights 0.25 and 0.75, with the first batch done and the second
                    // halfway, give 0.25 + 0.375 = 0.625, so loading continues.
                    if (_progress >= 1f)
                    {
                        _currentState = EWMultBatchLoaderState.Complete;
                    }
                    // The computed sum only decides the transition. The value exposed through
                    // progress stays 0.99 until the Complete state sets it to 1.
                    _progress = 0.99f;
                    break;
                case EWMultBatchLoaderState.Complete:
                    // progress stays at 1 after the return to Waiting until the next Loading
                    // frame; VSceneLoadModule checks that value to treat the current loader as
                    // finished.
                    _progress = 1.0f;
                    LoadComplete();
                    _allBatchLoader.Clear();
                    _currentState = EWMultBatchLoaderState.Waiting;
                    break;
            }
        }
    }
}
