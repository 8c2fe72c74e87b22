/*
 * Queues asset bundle load requests and advances each one through a per-frame state machine.
 * LoadBundle builds a VLoader and marks it completed at once when the path is not a valid asset,
 * has already failed three times, has already produced no bundle, or is already held by a cached
 * or depend loader. Otherwise it goes into the pending list, or into the wait list when the same
 * bundle is already pending or loading. Every second frame, DoUpdate moves loadable pending
 * loaders into the in-loading list, steps them through download, bundle and asset phases, then
 * registers, calls back, serves waiters and unloads. Depend bundles are released after a VTimer
 * set with 1 expires while everything is idle.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine.Networking;
using System;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Dalmevia
{
    /// <summary>
    /// 资源加载的模块
    /// </summary>
    public class VLoadModule : VModule
    {
        /// <summary>
        /// Null while no release of depend bundles is pending; DoUpdate creates it when idle and
        /// resets it to null when it expires.
        /// </summary>
        private VTimer _waitClearDependTimer;
        /// <summary>
        /// Shared cursor for the in-loading loop in DoUpdate; it keeps the last loader visited
        /// after the loop ends.
        /// </summary>
        VLoader updateLoader;
        List<VLoader> _inLoadingLoaderQueue = new List<VLoader>();//加载中的资源队列
        List<VLoader> _needLoadingLoaderQueue = new List<VLoader>();//等待加载的资源队列
        List<VLoader> _waitBundleLoaderUnits = new List<VLoader>();//等待依赖资源的队列
        /// <summary>
        /// Short paths that failed to download three times; later LoadBundle calls for them
        /// complete immediately with no bundle.
        /// </summary>
        List<string> _netErrorAssetPathList = new List<string>();
        /// <summary>
        /// Short paths whose download finished but yielded a null AssetBundle; later requests for
        /// them also complete without loading.
        /// </summary>
        List<string> _canLoadBundlePathList = new List<string>();
        /// <summary>
        /// Loaders kept alive as dependencies until ClearDependBundleList unloads them all.
        /// </summary>
        Dictionary<string, VLoader> _path2DependBundle = new Dictionary<string, VLoader>();
        /// <summary>
        /// Loaders kept until UnLoadCacheBundle is called for their path; ClearDependBundleList
        /// does not touch them.
        /// </summary>
        Dictionary<string, VLoader> _path2CacheBundle = new Dictionary<string, VLoader>();
        /// <summary>
        /// 加载资源，支持网络资源或本地资源
        /// </summary>
        /// <param name="bundleInfo">资源路径</param>
        /// <param name="loadCallBack">加载完成回调，返回资源路径和加载出的对象，对象可能为空</param>
        /// <param name="asDepend">是否是依赖的资源</param>
        /// <param name="requestAsset">是否请求资源，如果为 false 则相当于只是缓存资源</param>
        /// <param name="cacheBundle">是否缓存资源</param>
        public void LoadBundle(VBundleInfo bundleInfo, Action<string, Object> loadCallBack, bool asDepend = false, bool requestAsset = true, bool cacheBundle = false)
        {
            //有些依赖资源的加载过程中不需要缓存依赖资源，但是依赖的资源本身是需要缓存的
            if (!cacheBundle && bundleInfo.shortPath.Contains(VDefine.SHADER_SUFFIX))
            {
                // Any path containing the shader suffix is forced into the cache, so shaders
                // survive the periodic depend-bundle release.
                cacheBundle = true;
            }

            var loader = new VLoader();

            //加载的逻辑
            if (VAssetsCacheState.fullRemoteAssets)
            {
                // With fully remote assets the server root is used, which makes the "http" timeout
                // check in DoUpdate apply.
                loader.fullPath = VEntry.instance.config.server_asset_root_path + bundleInfo.shortPath;
            }
            else
            {
                loader.fullPath = VEntry.instance.config.pack_asset_root_path + bundleInfo.shortPath;
            }
            // The escaped form is what the web request receives; fullPath itself is only used in
            // the error log.
            loader.urlFullPath = Uri.EscapeUriString(loader.fullPath);
            loader.bundleInfo = bundleInfo;
            loader.loadBack = loadCallBack;
            loader.progress = 0;
            loader.failCount = 0;
            loader.asDepend = asDepend;
            loader.requestAsset = requestAsset;
            loader.cacheBundle = cacheBundle;

            //如果不是资源类型则直接完成
            if (!V.Pool<VMainfestPool>().IsValidShortPath(bundleInfo.shortPath))
            {
                // A completed loader still goes through the pending queue, so its callback fires
                // from DoUpdate, here with a null object.
                loader.loadState = EBundleLoaderPhase.LOAD_COMPLETED;
            }
            //分析是否要加载，如果资源已经判断出是网络错误的，则不再加载
            else if (_netErrorAssetPathList.Contains(bundleInfo.shortPath))
            {
                loader.loadState = EBundleLoaderPhase.LOAD_COMPLETED;
            }
            //分析是否要加载，如果是判断出不需要加载的bundle，则跳过
            else if (_canLoadBundlePathList.Contains(bundleInfo.shortPath))
            {
                loader.loadState = EBundleLoaderPhase.LOAD_COMPLETED;
            }

            //当不是加载完成的状态下，在原来已加载的资源队列里面寻找并替换加载
            if (loader.loadState != EBundleLoaderPhase.LOAD_COMPLETED)
            {
                //如果是请求资源，然后是间接的bundle，并且已经缓存下来了，则免加载替换
                var cacheLoader = GetCacheBundle(loader.bundleInfo.shortPath);
                // With requestAsset, either a loaded object or a bundle is enough to reuse the
                // entry; without it, only a bundle counts.
                if (cacheLoader != null)
                {
                    if ((requestAsset && (cacheLoader.unityObject != null || cacheLoader.bundle != null))
                        || ((!requestAsset && cacheLoader.bundle != null)))
                    {
                        loader.loadState = EBundleLoaderPhase.LOAD_COMPLETED;
                        // Marking it as cached means completion finds the existing cache entry and
                        // neither registers this loader nor unloads the shared bundle.
                        loader.cacheBundle = true;
                        loader.bundle = cacheLoader.bundle;
                        loader.unityObject = cacheLoader.unityObject;
                        // Runs on the reused bundle and object before queuing, so no download
                        // happens for this loader.
                        loader.LoadBundleAsset();
                    }
                }
            }

            //当不是加载完成的状态下，在原来已加载的资源队列里面寻找并替换加载
            if (loader.loadState != EBundleLoaderPhase.LOAD_COMPLETED)
            {
                //这个依赖缓存如果有的话则判断出一定是间接的bundle
                var dependLoader = GetDependBundle(loader.bundleInfo.shortPath);
                // Same reuse rule as the cache check, applied to loaders held only as
                // dependencies.
                if (dependLoader != null)
                {
                    if ((requestAsset && (dependLoader.unityObject != null || dependLoader.bundle != null))
                        || ((!requestAsset && dependLoader.bundle != null)))
                    {
                        loader.loadState = EBundleLoaderPhase.LOAD_COMPLETED;
                        loader.asDepend = true;//这里会从依赖转到缓存，所以需要设置为依赖为真，不然就从缓存中删除不掉
                        loader.bundle = dependLoader.bundle;
                        loader.unityObject = dependLoader.unityObject;
                        loader.LoadBundleAsset();
                        // Promoting the depend entry into the cache stops ClearDependBundleList
                        // from unloading a bundle the caller asked to keep; the key is the stored
                        // loader's path, which can differ from the requested one for shaders.
                        if (cacheBundle)
                        {
                            _path2DependBundle.Remove(dependLoader.bundleInfo.shortPath);
                            _path2CacheBundle.Add(dependLoader.bundleInfo.shortPath, dependLoader);
                        }
                    }
                }
            }

            //进入加载队列
            if (loader.loadState == EBundleLoaderPhase.LOAD_COMPLETED || !IsSameAssetInLoading(bundleInfo.shortPath))
            {
                // Completed loaders, and the first request for a bundle, go to the pending list
                // and are picked up by DoUpdate.
                _needLoadingLoaderQueue.Add(loader);
            }
            else
            {
                // A duplicate of a bundle already pending or loading waits here and is served by
                // CheckWaitList when the first one completes.
                _waitBundleLoaderUnits.Add(loader);
            }

            //将新加载请求的loader或者是 已经是loaderstate completed 的loader加入 场景加载者的数据结构里，等待其完毕
            if (V.SceneLoaderModule<VSceneLoadModule>().currentLoader != null)
            {
                // Lets the current scene loader wait on this request too, including requests that
                // are already completed.
                V.SceneLoaderModule<VSceneLoadModule>().currentLoader.AddListenerTarget(loader);
            }
        }

        /// <summary>
        /// Runs only on even frames, which halves how often loaders advance: each phase change
        /// takes at least two frames.
        /// </summary>
        public override void DoUpdate()
        {
            //约束加载协程的时间
            if (Time.frameCount % 2 == 0)
            {
                // No new loaders are admitted while the in-loading list is at config.www_max_num.
                if (_inLoadingLoaderQueue.Count < VEntry.instance.config.www_max_num)
                {
                    for (int i = 0, count = _needLoadingLoaderQueue.Count; i < count; i++)
                    {
                        // Loaders whose bundleInfo.canLoad is false stay pending in their original
                        // order and are checked again later.
                        if (_needLoadingLoaderQueue[i].bundleInfo.canLoad)
                        {
                            _inLoadingLoaderQueue.Add(_needLoadingLoaderQueue[i]);
                            _needLoadingLoaderQueue.RemoveAt(i);
                            // Stepping i and count back after RemoveAt keeps the loop on the
                            // element that shifted into slot i.
                            i--;
                            count--;
                            if (_inLoadingLoaderQueue.Count >= VEntry.instance.config.www_max_num)
                            {
                                break;
                            }
                        }
                    }
                }

                for (int i = 0, count = _inLoadingLoaderQueue.Count; i < count; i++)
                {
                    updateLoader = _inLoadingLoaderQueue[i];

                    //发送加载请求
                    if (updateLoader != null)
                    {
                        switch (updateLoader.loadState)
                        {
                            case EBundleLoaderPhase.READY:
                                // The bundle hash is passed for version caching, and a CRC of 0
                                // means no CRC check is made.
                                updateLoader.www = UnityWebRequest.GetAssetBundle(updateLoader.urlFullPath, updateLoader.bundleInfo.hash128, 0);

                                //本地加载的就无所谓timeout设置
                                if (updateLoader.urlFullPath.Contains("http"))
                                {
                                    // Only URLs containing "http" get a 3-second timeout; file
                                    // paths keep the default.
                                    updateLoader.www.timeout = 3;
                                }
                                updateLoader.www.Send();

                                updateLoader.downloadStartTime = Time.time;
                                updateLoader.loadState = EBundleLoaderPhase.LOADING;
                                break;
                            case EBundleLoaderPhase.LOADING:
                                // For example, a download progress of 0.5 shows as 0.45, and the
                                // final 0.1 is set only at completion.
                                updateLoader.progress = Mathf.Clamp01(updateLoader.www.downloadProgress) * 0.9f;//留一点值给实例化化的过程，否则加载进度到1的时候这边提示已经完成了，但是实际加载还没完成
                                if (updateLoader.www.isDone)
                                {
                                    if (string.IsNullOrEmpty(updateLoader.www.error))
                                    {
                                        updateLoader.loadState = EBundleLoaderPhase.LOAD_BUNDLE;
                                    }
                                    else
                                    {
                                        updateLoader.failCount++;
                                        // The first and second failures return the loader to
                                        // READY, so a new request is sent on a later update; the
                                        // third marks the path as a network error and completes
                                        // with no bundle.
                                        if (updateLoader.failCount >= 3)
                                        {
                                            if (!_netErrorAssetPathList.Contains(updateLoader.bundleInfo.shortPath))
                                            {
                                                _netErrorAssetPathList.Add(updateLoader.bundleInfo.shortPath);
                                            }
                                            Debug.LogError("加载资源出错 error: " + updateLoader.www.error + ", 资源包 full path:" + updateLoader.fullPath + ",hash:" + updateLoader.bundleInfo.hash128);
                                            updateLoader.progress = 1;
                                            updateLoader.loadState = EBundleLoaderPhase.LOAD_COMPLETED;
                                        }
                                        else
                                        {
                                            updateLoader.loadState = EBundleLoaderPhase.READY;
                                        }
                                        // The failed request is disposed in both branches; READY
                                        // always creates a fresh one.
                                        updateLoader.www.Dispose();
                                        updateLoader.www = null;
                                    }
                                }
                                break;
                            //因为直接使用 bundle 直接加上 asset 再下一帧的时候会直接把 asseturl 的资源 unload 掉，所以加一帧的等待时间
                            case EBundleLoaderPhase.LOAD_BUNDLE:
                                // GetContent must be called before Dispose, since the handler's
                                // bundle is read from the live request.
                                updateLoader.bundle = DownloadHandlerAssetBundle.GetContent(updateLoader.www);
                                updateLoader.www.Dispose();
                                updateLoader.www = null;
                                // Recording the path makes later LoadBundle calls for it complete
                                // immediately instead of downloading again.
                                if (updateLoader.bundle == null && !_canLoadBundlePathList.Contains(updateLoader.bundleInfo.shortPath))
                                {
                                    _canLoadBundlePathList.Add(updateLoader.bundleInfo.shortPath);
                                }
                                if (updateLoader.bundle == null)
                                {
                                    Debug.LogError("资源包:" + updateLoader.bundleInfo.shortPath + " 加载完成,但是并没有 AssetBundle !!");
                                }
                                // The asset is loaded on the next processed update rather than
                                // now; this ordering is what the comment above the case relies on.
                                updateLoader.loadState = EBundleLoaderPhase.LOAD_ASSET;
                                break;
                            case EBundleLoaderPhase.LOAD_ASSET:
                                updateLoader.LoadBundleAsset();
                                updateLoader.loadState = EBundleLoaderPhase.LOAD_COMPLETED;
                                break;
                            case EBundleLoaderPhase.LOAD_COMPLETED:
                                // cacheBundle takes precedence over asDepend, and only the first
                                // loader for a path is registered; later ones reuse that entry.
                                if (updateLoader.cacheBundle)
                                {
                                    if (GetCacheBundle(updateLoader.bundleInfo.shortPath) == null)
                                    {
                                        _path2CacheBundle.Add(updateLoader.bundleInfo.shortPath, updateLoader);
                                    }
                                }
                                else if (updateLoader.asDepend)
                                {
                                    if (GetDependBundle(updateLoader.bundleInfo.shortPath) == null)
                                    {
                                        _path2DependBundle.Add(updateLoader.bundleInfo.shortPath, updateLoader);
                                    }
                                }
                                updateLoader.bundleInfo.loadComplete = true;
                                if (updateLoader.loadBack != null)
                                {
                                    // The callback may receive null when no asset was loaded or
                                    // the download failed.
                                    updateLoader.loadBack(updateLoader.bundleInfo.shortPath, updateLoader.unityObject);
                                }
                                // Waiters are served before any unload below, so they copy the
                                // bundle reference while it is still loaded.
                                CheckWaitList(updateLoader);
                                // A bundle held by neither dictionary is unloaded with false,
                                // which frees the bundle but keeps the objects already loaded from
                                // it.
                                if (updateLoader.bundle != null && GetCacheBundle(updateLoader.bundleInfo.shortPath) == null && GetDependBundle(updateLoader.bundleInfo.shortPath) == null)
                                {
                                    updateLoader.bundle.Unload(false);
                                    updateLoader.bundle = null;
                                }
                                updateLoader.progress = 1;
                                // The finished loader leaves the list here, and the index
                                // adjustment keeps the loop aligned.
                                _inLoadingLoaderQueue.RemoveAt(i);
                                i--;
                                count--;
                                break;
                        }
                    }
                    else
                    {
                        // Null entries are simply dropped from the list.
                        _inLoadingLoaderQueue.RemoveAt(i);
                        i--;
                        count--;
                    }
                }

                //在没加载任何东西，也没改变场景的时候 一秒后 释放掉资源
                if (_inLoadingLoaderQueue.Count == 0 && _needLoadingLoaderQueue.Count == 0 && !VEntry.instance.gameMachine.isInState<VLoadingState>())
                {
                    // The timer starts only when depend bundles exist; if loading resumes before
                    // it expires it is not reset, so it can fire right after the queues empty
                    // again.
                    if (_path2DependBundle.Count != 0 && _waitClearDependTimer == null)
                    {
                        _waitClearDependTimer = new VTimer();
                        _waitClearDependTimer.SetTimer(1);
                    }

                    if (_waitClearDependTimer != null)
                    {
                        if (_waitClearDependTimer.IsExpired(false))
                        {
                            _waitClearDependTimer = null;
                            ClearDependBundleList();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Serves every waiting loader for the same bundle as the completed one. The completed
        /// loader first takes on the strongest retention the waiter asked for (cache, then depend)
        /// and loads its asset if the waiter requested one. The waiter then gets its bundle and
        /// object, is marked complete, and has its callback invoked.
        /// </summary>
        private void CheckWaitList(VLoader info)
        {
            VLoader waitInfo = null;
            for (int i = 0, count = _waitBundleLoaderUnits.Count; i < count; i++)
            {
                waitInfo = _waitBundleLoaderUnits[i];
                if (isSameBundle(waitInfo.bundleInfo.shortPath, info.bundleInfo.shortPath))
                {
                    //一致的话则先判断是否是缓存资源，如果以前申请的是依赖资源，而这次改为缓存了
                    if (!info.cacheBundle && waitInfo.cacheBundle)
                    {
                        // A waiter asking for caching moves the bundle from the depend dictionary
                        // into the cache, so it survives the next depend release.
                        info.cacheBundle = true;
                        if (GetDependBundle(info.bundleInfo.shortPath) != null)
                        {
                            _path2DependBundle.Remove(GetDependBundle(info.bundleInfo.shortPath).bundleInfo.shortPath);
                        }
                        if (GetCacheBundle(info.bundleInfo.shortPath) == null)
                        {
                            _path2CacheBundle.Add(info.bundleInfo.shortPath, info);
                        }
                    }
                    else if (!info.cacheBundle && !info.asDepend && waitInfo.asDepend)
                    {
                        // Applies only when the completed loader had no retention at all, so it is
                        // kept as a dependency instead of being unloaded.
                        info.asDepend = true;
                        if (GetDependBundle(info.bundleInfo.shortPath) == null)
                        {
                            _path2DependBundle.Add(info.bundleInfo.shortPath, info);
                        }
                    }
                    //由于请求的queue是是否请求资源，只需要知道如果请求资源则实例化，由于网络资源和请求类的不会是同一个，而且是都加载的，所以不用缓存真正的实例化信息
                    if (!info.requestAsset && waitInfo.requestAsset)
                    {
                        // Loads the asset on the completed loader so its unityObject can be handed
                        // to this waiter below.
                        info.requestAsset = true;
                        info.LoadBundleAsset();
                    }
                    //完成bundle引用的赋值
                    waitInfo.bundle = info.bundle;

                    //完成加载出的资源对象的赋值
                    waitInfo.unityObject = info.unityObject;
                    waitInfo.progress = 1;
                    waitInfo.LoadBundleAsset();
                    waitInfo.bundleInfo.loadComplete = true;
                    if (waitInfo.loadBack != null)
                    {
                        // The callback receives the completed loader's object, not the waiter's
                        // own field after LoadBundleAsset.
                        waitInfo.loadBack(waitInfo.bundleInfo.shortPath, info.unityObject);
                    }
                    _waitBundleLoaderUnits.RemoveAt(i);
                    i--;
                    count--;
                }
            }
        }

        /// <summary>
        /// Returns true when a matching bundle, compared with isSameBundle, is loading or pending;
        /// completed-but-unprocessed loaders still count.
        /// </summary>
        private bool IsSameAssetInLoading(string shortPath)
        {
            for (int i = 0, count = _inLoadingLoaderQueue.Count; i < count; i++)
            {
                if (isSameBundle(shortPath, _inLoadingLoaderQueue[i].bundleInfo.shortPath))
                {
                    return true;
                }
            }
            for (int i = 0, count = _needLoadingLoaderQueue.Count; i < count; i++)
            {
                if (isSameBundle(shortPath, _needLoadingLoaderQueue[i].bundleInfo.shortPath))
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// 资源使用结束别缓存的时候调用这个方法，释放缓存资源
        /// </summary>
        public void ClearDependBundleList()
        {
            // Keys are collected first because a Dictionary cannot be modified while it is being
            // enumerated.
            List<string> removeList = new List<string>();
            //这个循环是用来释放Bundle内存自身,bundle是包含了内部assets的
            foreach (KeyValuePair<string, VLoader> item in _path2DependBundle)
            {
                if (item.Value.bundle != null)
                {
                    // Unload(false) frees the bundle but leaves objects already loaded from it
                    // alive.
                    item.Value.bundle.Unload(false);
                }
                else
                {
                    Debug.LogError("assetbundle has already released,path:" + item.Key);
                }
                removeList.Add(item.Key);
            }
            //这个列表仅仅清除虚引用关系，实际上资源释放的是最上面的循环，释放后自然应该清理对应的删除虚引用关系
            foreach (string path in removeList)
            {
                _path2DependBundle.Remove(path);
            }
        }

        /// <summary>
        /// Does nothing when no cached loader matches. With destroyAsset true, the loaded object is
        /// destroyed, asset-level destruction allowed, and the bundle is unloaded with true; with
        /// false, both are left to live and the bundle is unloaded with false.
        /// </summary>
        public void UnLoadCacheBundle(string shortPath, bool destroyAsset = true)
        {
            var cacheAssetInfo = GetCacheBundle(shortPath);
            if (cacheAssetInfo != null)
            {
                if (cacheAssetInfo.unityObject != null && destroyAsset)
                {
                    GameObject.DestroyImmediate(cacheAssetInfo.unityObject, true);
                    cacheAssetInfo.unityObject = null;
                }
                if (cacheAssetInfo.bundle != null)
                {
                    cacheAssetInfo.bundle.Unload(destroyAsset);
                    cacheAssetInfo.bundle = null;
                }
                // Removes by the stored loader's own path, which for a shader match may differ
                // from the argument.
                _path2CacheBundle.Remove(cacheAssetInfo.bundleInfo.shortPath);
            }
        }

        /// <summary>
        /// Paths match when they are equal, or when both contain the shader suffix and have the
        /// same file name once the bundle suffix is removed. For example, two shader bundles in
        /// different folders with the same file name are treated as one bundle.
        /// </summary>
        public bool isSameBundle(string shortPath1, string shortPath2)
        {
            if (shortPath1 == shortPath2)
                return true;

            //shader（包括variants）的路径比较
            if (shortPath1.Contains(VDefine.SHADER_SUFFIX) && shortPath2.Contains(VDefine.SHADER_SUFFIX))
            {
                return Path.GetFileName(shortPath1.Replace(VDefine.BUNDLE_SUFFIX, string.Empty)) ==
                       Path.GetFileName(shortPath2.Replace(VDefine.BUNDLE_SUFFIX, string.Empty));
            }
            return false;
        }

        /// <summary>
        /// Linear scan using isSameBundle, returning the first matching cached loader or null.
        /// </summary>
        public VLoader GetCacheBundle(string shortPath)
        {
            foreach (var item in _path2CacheBundle)
            {
                if (isSameBundle(item.Key, shortPath))
                {
                    return item.Value;
                }
            }
            return null;
        }

        /// <summary>
        /// Same linear scan over the depend dictionary, returning the first match or null.
        /// </summary>
        public VLoader GetDependBundle(string shortPath)
        {
            foreach (var item in _path2DependBundle)
            {
                if (isSameBundle(item.Key, shortPath))
                {
                    return item.Value;
                }
            }
            return null;
        }
    }
}
