/*
 * Runs one batch of load requests through a per-frame state machine. The states are Adding,
 * Loading, optionally Initing, then Completed, after which the batch returns to Adding. StartLoad
 * calls the parse delegate and only then switches to Loading. Each DoUpdate averages the progress
 * of the registered VLoader requests. With needIniting that average fills only the lower half of
 * the range, and the DoAssetIniting and GetInitingProgress hooks fill the upper half. The public
 * progress scales the internal 0 to 1 value by the construction weight, so a containing loader can
 * sum several batches.
 */
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityEngine;
namespace Dalmevia
{
    /// <summary>
    /// 批量加载器
    /// </summary>
    public class VBatchLoader : VLogic
    {
        private EAssetLoaderState _currentState;
        private bool _needIniting;
        private Action _assetParseDelegate;
        /// <summary>
        /// Set in the Completed state and never cleared in this class; VMultBatchLoader reads it to
        /// move on to the next batch.
        /// </summary>
        private bool _loadComplete;
        private float _tempProgress;
        /// <summary>
        /// Keyed by bundle short path, so a second request for the same path is ignored.
        /// </summary>
        private Dictionary<string, VLoader> _allRequestList = new Dictionary<string, VLoader>();
        private float _requestProgress = 1.0f;

        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="requestProgress">加载进度所占总进度的权重</param>
        /// <param name="assetParseDelegate">加载之后运行的方法</param>
        /// <param name="needIniting">true为先解析资源，然后进行Inting解析，比如加载场景；false为只在加载完成后进行资源解析操作</param>
        public VBatchLoader(float requestProgress, Action assetParseDelegate,bool needIniting=false)
        {
            _requestProgress = requestProgress;
            _assetParseDelegate = assetParseDelegate;
            _needIniting = needIniting;
        }
        /// <summary>
        /// 加载器状态
        /// </summary>
        public EAssetLoaderState currentState
        {
            get
            {
                return _currentState;
            }
        }
        public Action assetParseDelegate
        {
            get
            {
                return _assetParseDelegate;
            }
        }
        /// <summary>
        /// 是否加载完成
        /// </summary>
        public bool loadComplete
        {
            get
            {
                return _loadComplete;
            }
        }
        /// <summary>
        /// 当前加载进度
        /// </summary>
        public virtual float progress
        {
            get
            {
                // Example: a weight of 0.3 with the requests averaging 0.5 and no initing reports
                // 0.5 × 0.3 = 0.15.
                return _tempProgress * _requestProgress;
            }
        }
        /// <summary>
        /// 添加加载请求
        /// </summary>
        /// <param name="info"></param>
        public void AddListenerTarget(VLoader info)
        {
            // In any state other than Adding the request is silently dropped.
            if(_currentState == EAssetLoaderState.Adding)
            {
                if(!_allRequestList.ContainsKey(info.bundleInfo.shortPath))
                {
                    _allRequestList.Add(info.bundleInfo.shortPath, info);
                }
            }
        }
        /// <summary>
        /// 开始加载
        /// </summary>
        public void StartLoad()
        {
            // The delegate runs before the switch to Loading, so AddListenerTarget calls made from
            // inside it still see the earlier state.
            if (assetParseDelegate != null)
            {
                assetParseDelegate();
            }
            _currentState = EAssetLoaderState.Loading;
        }
        /// <summary>
        /// 每帧轮询
        /// </summary>
        public override void DoUpdate()
        {
            switch (_currentState)
            {
                case EAssetLoaderState.Adding://不执行任何逻辑
                    break;
                case EAssetLoaderState.Loading://加载中,加载完成后判断是否需要Iniing
                    // With no registered requests the loading phase counts as finished at once.
                    if(_allRequestList.Count<=0)
                    {
                        _tempProgress = 1;
                    }
                    else
                    {
                        _tempProgress = 0.0f;
                        foreach (KeyValuePair<string, VLoader> kvp in _allRequestList)
                        {
                            _tempProgress += kvp.Value.progress;
                        }
                        // Example: two requests at 1.0 and 0.4 give an average of 0.7.
                        _tempProgress = _tempProgress / _allRequestList.Count;
                    }

                    if(_needIniting)
                    {
                        // Loading fills only the lower half. When every request reports 1, the
                        // halved average is exactly 0.5, which triggers DoAssetIniting once and
                        // moves to Initing.
                        _tempProgress *= 0.5f;

                        //规定加载完成后是Iniing完成度的0.5,刷新游戏物体的BundleLoader域为对应的AssetBundle和相关Shader和其他Asset的映射关系
                        if (_tempProgress == 0.5f)
                        {
                            DoAssetIniting();
                            _currentState = EAssetLoaderState.Initing;
                        }
                    }
                    else if (_tempProgress >= 1.0f)
                    {
                        _currentState = EAssetLoaderState.Completed;
                    }
                    break;
                case EAssetLoaderState.Initing://刷新完成后，设置加载完成
                    // Example: an initing progress of 0.6 gives 0.5 + 0.3 = 0.8. The base
                    // GetInitingProgress returns 1, so without an override this state completes on
                    // its first frame.
                    _tempProgress = 0.5f + GetInitingProgress()*0.5f;
                    if (_tempProgress >= 1.0f)
                    {
                        _currentState = EAssetLoaderState.Completed;
                    }
                    break;
                case EAssetLoaderState.Completed://加载完成时，清除请求的加载项
                    // loadComplete is raised before LoadComplete runs; the requests are then
                    // cleared and the state returns to Adding.
                    _loadComplete = true;
                    LoadComplete();
                    _allRequestList.Clear();
                    _currentState = EAssetLoaderState.Adding;
                    break;
            }
        }

        /// <summary>
        /// Called once, when needIniting is set and loading reaches the halfway mark.
        /// </summary>
        protected virtual void DoAssetIniting()
        {
            //do nothing
        }
        /// <summary>
        /// Expected in the range 0 to 1; Completed is reached only when the mapped value reaches 1.
        /// </summary>
        protected virtual float GetInitingProgress()
        {
            return 1;
        }
        protected virtual void LoadComplete()
        {
            //do nothing
        }
    }
}
