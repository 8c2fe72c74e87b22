/*
 * Runs a three-stage asset check as a game state: it downloads each project's version-info bundle,
 * then each accepted project's AssetBundleManifest, then every bundle in those manifests that
 * Unity's Caching does not yet hold at the manifest hash. Work items are CacheUnit objects. They
 * move from a waiting list into an in-flight list capped by the configured request count, and
 * DoUpdate polls them each frame, files their results and starts the next stage when both lists
 * drain. Subclasses choose only the asset root and the retry cap. The full-asset flag and the
 * version counters are static, so all subclasses share them.
 */
using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

namespace Dalmevia
{
#region 检测版本/缓存版本/加载资产基础中间状态
    /// <summary>
    /// 检测assets目录下所有需要的资产到macine缓存起来
    /// 检测检测包体安装资源到平台缓存路径
    /// </summary>
    public abstract class VAssetsCacheState : VGameState
    {
        /// <summary>
        /// 标识已经远程安装过完整的可用资源
        /// </summary>
        private static bool _fullRemoteAssets = false;

        /// <summary>
        /// 是否已经远程安装过完整的可用资源
        /// </summary>
        public static bool fullRemoteAssets
        {
            // The backing field is static, so every subclass shares it. DoEnter reloads it from
            // PlayerPrefs, and a completed full check can overwrite it.
            get { return _fullRemoteAssets; }
        }

        /// <summary>
        /// Stages run in declaration order. CacheVersionInfo sets the first one, and DoUpdate moves
        /// to CachingManifest and then CachingAssets as each stage drains. Complete is set only
        /// after the asset stage, and DoLeave waits for it.
        /// </summary>
        private enum ECheckState
        {
            CachingVersionInfo,
            CachingManifest,
            CachingAssets,
            Complete,
        }

        /// <summary>
        /// 缓存单元
        /// </summary>
        private class CacheUnit
        {
            /// <summary>
            /// Key under which the loaded result is filed in the per-project dictionaries.
            /// </summary>
            public EProject project;

            /// <summary>
            /// Name passed to LoadAsset when the content of the bundle is read.
            /// </summary>
            public string assetName;

            public string bundleName;

            public string url;

            /// <summary>
            /// Version hash passed to GetAssetBundle. Unity's cache serves the bundle only when it
            /// already stores a copy for this url and this hash.
            /// </summary>
            public Hash128 hash128;

            /// <summary>
            /// Null until DoCahe starts a request, and null again after Dispose. DoCahe relies on
            /// this to know that a retry needs a fresh request.
            /// </summary>
            public UnityWebRequest webRequest;
            /// <summary>
            /// 一个资源应该只能缓存若干次,因为不清楚原因可能会导致失败
            /// </summary>
            public int cacheCount = 0;

            /// <summary>
            /// 加载到的资源包
            /// </summary>
            private AssetBundle _bundle;

            public CacheUnit(EProject prj, string assetName, string bundleName, string url, Hash128 hash128 = default(Hash128))
            {
                this.project = prj;
                this.assetName = assetName;
                this.bundleName = bundleName;
                this.url = url;
                if(url.Contains("http"))
                {
                    url = Uri.EscapeUriString(url);
                }
                this.hash128 = hash128;
            }

            /// <summary>
            /// Starts a request only when none is active, so calls made while a download runs do
            /// nothing. Each started request counts toward cacheCount, which DoUpdate compares with
            /// the retry cap.
            /// </summary>
            public void DoCahe()
            {
                if(null == webRequest)
                {
                    cacheCount++;
                    
                    webRequest = UnityWebRequest.GetAssetBundle(this.url, hash128, 0u);
                    if(url.Contains("http"))
                    {
                        // UnityWebRequest.timeout is in seconds, so a remote download gives up
                        // after three seconds and then goes through the retry path. Local urls get
                        // no timeout.
                        webRequest.timeout = 3;
                    }
                    // Send starts the request asynchronously. DoUpdate later sees completion by
                    // polling isDone.
                    webRequest.Send();
                }
            }

            /// <summary>
            /// Download fraction of the current request from 0 to 1, or 0 before a request starts.
            /// DoUpdate sums these over the in-flight units.
            /// </summary>
            public float progress
            {
                get
                {
                    if (webRequest != null)
                    {
                        return webRequest.downloadProgress;
                    }
                    return 0;
                }
            }

            public bool isDone
            {
                get
                {
                    if (webRequest != null)
                    {
                        return webRequest.isDone;
                    }
                    return false;
                }
            }

            /// <summary>
            /// Takes the bundle from a finished request with no error once and keeps it, so later
            /// calls return the stored bundle. A failed request only logs and yields false, and
            /// DoUpdate then re-queues the unit.
            /// </summary>
            public bool HasBundle()
            {
                if (_bundle != null)
                {
                    return true;
                }
                if (null != webRequest && webRequest.isDone)
                {
                    if(string.IsNullOrEmpty(webRequest.error))
                    {
                        _bundle = DownloadHandlerAssetBundle.GetContent(webRequest);
                    }
                    else
                    {
                        Debug.LogError(GetType().ToString() + "> 加载资源 url " + this.url + " error " + webRequest.error);
                    }
                    
                }
                return _bundle != null;
            }

            /// <summary>
            /// Returns null when no bundle could be obtained or when the bundle holds no asset of
            /// that name and type.
            /// </summary>
            public T GetAsset<T>() where T : UnityEngine.Object
            {
                if (HasBundle())
                {
                    return _bundle.LoadAsset<T>(assetName);
                }
                return null;
            }

            /// <summary>
            /// Unload(false) keeps assets already loaded from the bundle alive. A request that
            /// ended in error is aborted before it is disposed. The reference is then cleared so
            /// DoCahe can start over.
            /// </summary>
            public void Dispose()
            {
                if (_bundle != null)
                {
                    _bundle.Unload(false);
                }
                _bundle = null;
                if (null != webRequest)
                {
                    if (string.IsNullOrEmpty(webRequest.error))
                    {
                        webRequest.Dispose();
                    }
                    else
                    {
                        webRequest.Abort();
                        webRequest.Dispose();
                    }
                }
                webRequest = null;
            }
        }
        
        /// <summary>
        /// 是否是完整的资源(理论是这个版本需要的是完整的资源)
        /// </summary>
        protected bool _isFullAsset = true;
        /// <summary>
        /// Counters kept across entries and stored in PlayerPrefs. Each stage increments its
        /// counter and builds its request hash from it.
        /// </summary>
        protected static uint _pre_version_info_version_code = 0;
        protected static uint _pre_manifest_version_code = 0;

        /// <summary>
        /// Units not yet started, taken from the front in the order they were queued.
        /// </summary>
        private List<CacheUnit> _waitingCacheList = new List<CacheUnit>();
        /// <summary>
        /// Units with an active request. Its size is capped by the configured www_max_num.
        /// </summary>
        private List<CacheUnit> _inCachingList = new List<CacheUnit>();
        /// <summary>
        /// Version info per project, filled by the first stage. CacheManifest reads it to decide
        /// which manifests to request.
        /// </summary>
        private Dictionary<EProject, VAssetsVersionInfo> _project2VersionInfoDict = new Dictionary<EProject, VAssetsVersionInfo>();
        /// <summary>
        /// Manifest per project, filled by the second stage. It can hold null when the asset could
        /// not be read, and CacheAssets walks it.
        /// </summary>
        private Dictionary<EProject, AssetBundleManifest> _project2MainfestDict = new Dictionary<EProject, AssetBundleManifest>();

        /// <summary>
        /// 是否检测到新的资源
        /// </summary>
        protected bool _hasNewAssetCache = false;

        /// <summary>
        /// 检测重试次数
        /// </summary>
        protected virtual int _retry_max_count
        {
            // Units whose cacheCount reaches this cap are dropped instead of being started again.
            get { return 3; }
        }

        private VTimer _reCacheTimer;

        private ECheckState _checkState = ECheckState.CachingVersionInfo;

        /// <summary>
        /// 资产资源的根路径
        /// </summary>
        protected virtual string _assets_root
        {
            get { return string.Empty; }
        }

        /// <summary>
        /// 强制使用全量资源
        /// </summary>
        protected virtual bool _force_full_asset
        {
            get { return false; }
        }

        /// <summary>
        /// Share of the whole check finished by earlier stages: 0 at the start, 0.1 after version
        /// info, 0.2 after the manifests and 1 at the end.
        /// </summary>
        private float _fixedProgress = 0;

        /// <summary>
        /// Number of units in the current stage, including re-queued retries. When it is zero,
        /// progress uses the fixed share alone.
        /// </summary>
        private float _currentCheckTotalProgress = 0;

        /// <summary>
        /// Units of the current stage that have finished. Each failed attempt also counts.
        /// </summary>
        private float _currentCheckLoadedProgress = 0;

        /// <summary>
        /// Sum of the download fractions of the in-flight units, recomputed on each DoUpdate.
        /// </summary>
        private float _currentCheckInLoadingProgress = 0;

        private string _currentCheckStateDes = "开始验证资源信息……";

        /// <summary>
        /// 当前检测资源过程描述
        /// </summary>
        public string currentCheckStateDes
        {
            get { return _currentCheckStateDes; }
        }

        /// <summary>
        /// UTC time of entry, used only for the elapsed-time log at completion.
        /// </summary>
        private DateTime _enterStartDTime;

        public VAssetsCacheState(VGameMachine machine) : base(machine)
        {
        }
        /// <summary>
        /// 为了检测和安装资源,比总进度高,此值为了特殊处理可能会绕过EStatePhase的规则
        /// </summary>
        public override float progress
        {
            get
            {
                // The fraction is left out when no units are counted, which also avoids dividing
                // by zero.
                if(_currentCheckTotalProgress != 0)
                {
                    switch(_checkState)
                    {
                        case ECheckState.CachingVersionInfo:
                        case ECheckState.CachingManifest:
            // The version-info and manifest stages each add up to 0.1 on top of the fixed share.
            // For example, in the manifest stage with a fixed share of 0.1, one unit loaded, one
            // at 0.5 and three in total, the share is 0.1 + 0.1 × 1.5/3 = 0.15. That share is then
            // scaled into the range given by the state args.
            return progressStart + progressTotal * (_fixedProgress + 0.1f*((_currentCheckLoadedProgress + _currentCheckInLoadingProgress) / _currentCheckTotalProgress));
                        case ECheckState.CachingAssets:
            // The asset stage fills the remaining 0.8. For example, 3 of 10 loaded plus 0.5 in
            // flight gives 0.2 + 0.8 × 3.5/10 = 0.48, and with progressStart 0 and progressTotal
            // 1, progress reads 0.48.
            return progressStart + progressTotal * (_fixedProgress + 0.8f*((_currentCheckLoadedProgress + _currentCheckInLoadingProgress) / _currentCheckTotalProgress));
                    }
                }
                return progressStart + progressTotal * _fixedProgress;
            }
        }

        /// <summary>
        /// Scratch fields that DoUpdate reuses while it processes units.
        /// </summary>
        private VAssetsVersionInfo _tempVersionInfo;
        private AssetBundleManifest _tempMainfest;
        private CacheUnit _tempCacheUnit;

        public override bool DoEnter(VState preState, VStateArgs stateArgs)
        {
            if (base.DoEnter(preState, stateArgs))
            {
                // Reloads the shared flag, so this check knows whether an earlier run recorded a
                // full remote download before it decides whether to overwrite that record.
                _fullRemoteAssets = PlayerPrefs.GetInt(EPlayerPrefs.Valid_full_asset_from_remote.ToString(), 0) > 0;
                _fixedProgress = 0;

                _isFullAsset = true;

                _hasNewAssetCache = false;
                // 再次进入时清掉上一次的结果
                _project2VersionInfoDict.Clear();
                _project2MainfestDict.Clear();
                // Only queues the first stage. Its requests start on the next DoUpdate.
                CacheVersionInfo();
                this._enterStartDTime = DateTime.UtcNow;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Each frame moves queued units into the in-flight list, collects the finished ones, and
        /// switches stage once both lists are empty.
        /// </summary>
        public override void DoUpdate()
        {
            base.DoUpdate();

            // 添加缓存到缓存队列
            while (_waitingCacheList.Count != 0 && _inCachingList.Count < VEntry.instance.config.www_max_num)
            {
                // Taken from the front, so units start in the order they were queued.
                _tempCacheUnit = _waitingCacheList[0];

                // Units that have used up their attempts are dropped without a request, and the
                // stage can still finish without them.
                if(_tempCacheUnit.cacheCount < _retry_max_count)
                {
                    _tempCacheUnit.DoCahe();
                    if (V.GameConfig<VConfig>().show_log)
                    {
                        Debug.Log(GetType().ToString() + "> 开始缓存资源 " + _tempCacheUnit.url
                            + " hash128 " + _tempCacheUnit.hash128
                            + " 是否需要网络下载 " + (!Caching.IsVersionCached(_tempCacheUnit.url, _tempCacheUnit.hash128)));
                    }
                        
                    _inCachingList.Add(_tempCacheUnit);
                }
                else
                {
                    // 计算为不是全量的资源
                    _isFullAsset = false;
                    if (V.GameConfig<VConfig>().show_log)
                    {
                        Debug.LogWarning(GetType().ToString() + " " + _tempCacheUnit.url + " 一直缓存失败,放弃……");
                    }
                }
                // Removed in both branches, so the loop ends once the waiting list is empty or the
                // in-flight cap is reached.
                _waitingCacheList.RemoveAt(0);
            }

            // 统计正在下载的进度
            _currentCheckInLoadingProgress = 0;
            // The index and count are adjusted on each removal, so the unit that moves into the
            // freed slot is not skipped.
            for (int i = 0, count = _inCachingList.Count; i < count; i++)
            {
                _tempCacheUnit = _inCachingList[i];
                if (_tempCacheUnit.isDone)
                {
                    if(_tempCacheUnit.HasBundle())
                    {
                        // The current stage decides where the loaded asset is filed. In the asset
                        // stage nothing is read, because storing the bundle in the cache is the
                        // whole goal.
                        switch (_checkState)
                        {
                            case ECheckState.CachingVersionInfo:
                                _tempVersionInfo = _tempCacheUnit.GetAsset<VAssetsVersionInfo>();
                                if (null == _tempVersionInfo)
                                {
                                    Debug.LogError(GetType().ToString() + "> " + _tempCacheUnit.project + " 的VersionInfo bundle 加载不到 VersionInfo……");
                                }
                                else if (V.GameConfig<VConfig>().show_log)
                                {
                                    Debug.Log(GetType().ToString() + "> " + _tempCacheUnit.project + " 的VersionInfo version code " + _tempVersionInfo.supportMinVersionCode);
                                }
                                // Filed under the project key whether or not the asset was found.
                                // CacheManifest uses the presence of the key to decide whether to
                                // request the manifest for that project.
                                _project2VersionInfoDict.Add(_tempCacheUnit.project, _tempVersionInfo);
                                break;
                            case ECheckState.CachingManifest:
                                _tempMainfest = _tempCacheUnit.GetAsset<AssetBundleManifest>();
                                if (null == _tempMainfest)
                                {
                                    Debug.LogError(GetType().ToString() + "> " + _tempCacheUnit.project + " 加载不到 AssetBundleManifest……");
                                }
                                // A null manifest is stored as well. CacheAssets logs it and skips
                                // that project.
                                _project2MainfestDict.Add(_tempCacheUnit.project, _tempMainfest);
                                break;
                            case ECheckState.CachingAssets:
                                break;
                        }
                    }
                    else
                    {
                        // A finished request with no bundle goes back to the end of the waiting
                        // list, and the stage total grows by one. For example, with 4 units and
                        // one failure, the count stands at 4 loaded of 5 until the retry finishes.
                        Debug.LogError(GetType().ToString() + "> 重新加载 " + _tempCacheUnit.bundleName);
                        _waitingCacheList.Add(_tempCacheUnit);
                        _currentCheckTotalProgress++;
                    }
                    // Dispose has to come after re-queuing. It clears webRequest, which lets
                    // DoCahe issue a new request for the re-queued unit.
                    _tempCacheUnit.Dispose();
                    _inCachingList.RemoveAt(i);
                    i--;
                    count--;
                    _currentCheckLoadedProgress++;
                }
                else
                {
                    // Only unfinished requests add fractional progress. Finished ones are counted
                    // in the loaded total instead.
                    _currentCheckInLoadingProgress += _tempCacheUnit.progress;
                }
            }


            // 检测下写阶段是否结束了
            if (_inCachingList.Count == 0 && _waitingCacheList.Count == 0)
            {
                // Each stage change queues the next batch. If that batch is empty, the next
                // DoUpdate finds both lists empty again and moves on at once, so an asset set that
                // is already cached passes through in a few frames.
                switch (_checkState)
                {
                    case ECheckState.CachingVersionInfo:
                        _fixedProgress = 0.1f;
                        CacheManifest();
                        break;
                    case ECheckState.CachingManifest:
                        _fixedProgress = 0.2f;
                        CacheAssets();
                        break;
                    case ECheckState.CachingAssets:
                        _fixedProgress = 1;
                        // The result is recorded only when no unit was dropped and no project was
                        // rejected.
                        if (_isFullAsset)
                        {
                            // A root that contains http is treated as a remote source.
                            bool isRemote = _assets_root.Contains("http");
                            // A local check does not overwrite an earlier full remote record. With
                            // the stored flag at 1 and a local root, isRemote is false and
                            // _fullRemoteAssets is true, so nothing is written.
                            if (isRemote || !_fullRemoteAssets)
                            {
                                PlayerPrefs.SetInt(EPlayerPrefs.Valid_full_asset_from_remote.ToString(), isRemote ? 1 : 0);
                                // Stores this run's manifest counter as the one the game uses.
                                // Save then flushes it together with the counters set earlier in
                                // the run.
                                PlayerPrefs.SetInt(EPlayerPrefs.Valid_full_manifest_version_code.ToString(), (int)_pre_manifest_version_code);
                                PlayerPrefs.Save();

                                _fullRemoteAssets = isRemote;
                                if (V.GameConfig<VConfig>().show_log)
                                {
                                    Debug.Log(GetType().ToString() + "> 保存游戏使用的 Manifest version code " + (int)_pre_manifest_version_code);
                                }
                            }
                        }
                        else
                        {
                            Debug.LogWarning(GetType().ToString() + "> " + _assets_root + " 没有缓存到完整的可用资源系统……");
                        }
                        _checkState = ECheckState.Complete;
                        // Marks the state complete. The Complete check state set just above is
                        // what lets DoLeave succeed.
                        _phase = EStatePhase.Complete;
                        Debug.Log(GetType().ToString() + " 消耗时间:" + (DateTime.UtcNow - this._enterStartDTime).TotalMilliseconds + " 毫秒!");
                        break;
                }
            }
        }

        public override bool DoLeave(VState nextState)
        {
            // Leaving is refused until the asset stage has finished, so a transition requested in
            // the middle of the check does not cut it off.
            if (_checkState != ECheckState.Complete)
            {
                return false;
            }
            return base.DoLeave(nextState);
        }

        /// <summary>
        /// 缓存资源集合的版本描述
        /// </summary>
        private void CacheVersionInfo()
        {
            // The persisted counter is incremented on every entry and used as the request hash.
            // Because Unity's cache is keyed by url and hash, a copy cached under an earlier
            // counter is not reused, and the version info is fetched again.
            _pre_version_info_version_code = (uint)PlayerPrefs.GetInt(EPlayerPrefs.Pre_version_info_version_code.ToString(), 0);
            _pre_version_info_version_code++;
            PlayerPrefs.SetInt(EPlayerPrefs.Pre_version_info_version_code.ToString(), (int)_pre_version_info_version_code);

            _currentCheckStateDes = "Cache VersionInfo……";
            _currentCheckTotalProgress = 0;
            _currentCheckLoadedProgress = 0;
            _currentCheckInLoadingProgress = 0;
            //cache VersionInfo path
            CacheUnit temp;
            // One unit per project in VMainfestPool, and all of them share the hash built from the
            // counter.
            foreach (var kv in VMainfestPool.project2versionInfoPath)
            {
                // The asset name is the file name from the path, with the bundle suffix removed
                // and without its extension.
                temp = new CacheUnit(kv.Key, Path.GetFileNameWithoutExtension(kv.Value.Replace(VDefine.BUNDLE_SUFFIX, string.Empty)), VDefine.version_info_asset_bundle_name, _assets_root + kv.Value, new Hash128(_pre_version_info_version_code, 0, 0, 0));
                _waitingCacheList.Add(temp);
            }
            // The total is set after queuing, so progress sees the full count for this stage.
            _currentCheckTotalProgress = _waitingCacheList.Count;
            _checkState = ECheckState.CachingVersionInfo;
        }

        /// <summary>
        /// 缓存各工程的Manifest
        /// </summary>
        private void CacheManifest()
        {
            // Uses the same counter scheme as CacheVersionInfo under its own key. When a full
            // check completes, this value is saved as the manifest version the game uses.
            _pre_manifest_version_code = (uint)PlayerPrefs.GetInt(EPlayerPrefs.Pre_manifest_version_code.ToString(), 0);

            _pre_manifest_version_code++;
            PlayerPrefs.SetInt(EPlayerPrefs.Pre_manifest_version_code.ToString(), (int)_pre_manifest_version_code);
            _currentCheckStateDes = "正在读取Mainfest……";
            _currentCheckTotalProgress = 0;
            _currentCheckLoadedProgress = 0;
            _currentCheckInLoadingProgress = 0;
            CacheUnit temp;
            foreach (var kv in VMainfestPool.project2manifestPath)
            {
                // A project without version info is logged and skipped. This does not clear
                // _isFullAsset.
                if (_project2VersionInfoDict.ContainsKey(kv.Key))
                {
                    // Uses the comparison operators of VAssetsVersionInfo. Assets newer than the
                    // installed game are rejected, and when a minimum is configured, assets older
                    // than it are rejected too. Either rejection clears _isFullAsset.
                    if(_project2VersionInfoDict[kv.Key] > VEntry.instance.gameVersionInfo)
                    {
                        _isFullAsset = false;
                        Debug.LogError(GetType().ToString() + "> 资源 " + kv.Key.ToString() + " 工程的资源版本大于当前安装包版本,无法使用!");
                        continue;
                    }
                    else if(null != VEntry.instance.config.requestMinAssetVersionInfo)// app最低版本支持为空代表资源版本不需要必须大于最低版本
                    {
                        // 版本过低(强更了无法使用)
                        if(_project2VersionInfoDict[kv.Key] < VEntry.instance.config.requestMinAssetVersionInfo)
                        {
                            _isFullAsset = false;
                            Debug.LogError(GetType().ToString() + "> 资源 " + kv.Key.ToString() + " 工程的资源版本小于当前安装包版本需求的最低资版本,无法使用!");
                            continue;
                        }
                    }

                    // The asset read from each manifest bundle is named AssetBundleManifest. The
                    // bundle name holds the path prefix of the project.
                    temp = new CacheUnit(kv.Key, "AssetBundleManifest", VTools.GetAssetPathPrefix(kv.Key), _assets_root + kv.Value, new Hash128(_pre_manifest_version_code, 0, 0, 0));
                    _waitingCacheList.Add(temp);
                }
                else
                {
                    Debug.LogError(GetType().ToString() + "> 缺少 " + kv.Key.ToString() + " 工程的VersionInfo……");
                }

            }
            _currentCheckTotalProgress = _waitingCacheList.Count;
            _checkState = ECheckState.CachingManifest;
        }

        /// <summary>
        /// 解析全量依赖资源bundle
        /// </summary>
        private void CacheAssets()
        {
            // Only bundles missing from Unity's cache at the manifest hash are queued, so a later
            // run with unchanged manifests queues nothing and completes at once.
            _currentCheckStateDes = "正在缓存资源……";
            _currentCheckTotalProgress = 0;
            _currentCheckLoadedProgress = 0;
            _currentCheckInLoadingProgress = 0;
            CacheUnit temp;
            Hash128 hash128;
            string url;
            foreach (var kv in _project2MainfestDict)
            {
                if (null != kv.Value)
                {
                    // Every bundle listed in the manifest is considered.
                    var bundleArr = kv.Value.GetAllAssetBundles();

                    // 检测是否需要缓存
                    foreach (var bundle in bundleArr)
                    {
                        hash128 = kv.Value.GetAssetBundleHash(bundle);
                        // The url is the root, then the project prefix, then a slash and the
                        // bundle name. It is escaped so it matches the url the unit later
                        // requests.
                        url = _assets_root + VTools.GetAssetPathPrefix(kv.Key) + "/" + bundle;
                        url = Uri.EscapeUriString(url);
                        if (!Caching.IsVersionCached(url, hash128))
                        {
                            // Records that at least one bundle was missing from the cache in this
                            // run.
                            _hasNewAssetCache = true;
                            if (V.GameConfig<VConfig>().show_log)
                            {
                                Debug.Log(GetType().ToString() + "> 需要缓存资源,url " + url + " hash128 " + hash128);
                            }
                            temp = new CacheUnit(kv.Key, Path.GetFileNameWithoutExtension(bundle.Replace(VDefine.BUNDLE_SUFFIX, string.Empty)), bundle, url, hash128);
                            _waitingCacheList.Add(temp);
                        }
                    }
                }
                else
                {
                    Debug.LogError(GetType().ToString() + "> 缺少 " + kv.Key.ToString() + " 工程的AssetBundleManifest……");
                }
            }
            _currentCheckTotalProgress = _waitingCacheList.Count;
            _checkState = ECheckState.CachingAssets;
        }
    }
    #endregion
}
