/*
 * Loads each asset path once and keeps the resulting object, with no instancing. A first LoadAsset
 * call registers a pending callback list and asks the load module for the asset's bundles. Later
 * calls for the same path join that list until OnBundleLoadBack stores the asset, runs the
 * OnAssetLoadBack hook for subclasses, and then fires every pending callback in order. After that,
 * calls for that path call back at once.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Dalmevia
{
    /// <summary>
    /// 资源池基类: 每个资源路径只加载并保存一个资源对象, 不产生实例
    /// </summary>
    public class VNoneInstancePool : VLogic
    {
        private string _poolName;
        private GameObject _poolRoot;
        protected Dictionary<string, Object> _path2Asset = new Dictionary<string, Object>();
        /// <summary>
        /// Paths being loaded, each with its waiting callbacks and their args. A null callback is
        /// kept too and simply skipped when the list is fired.
        /// </summary>
        private Dictionary<string, List<KeyValuePair<Action<string, object[]>, object[]>>> _loadingCallBacks = new Dictionary<string, List<KeyValuePair<Action<string, object[]>, object[]>>>();

        public VNoneInstancePool(string poolName)
        {
            _poolName = poolName;
        }

        /// <summary>
        /// 池子在场景中的节点, 挂在 VPoolModule 的根节点下
        /// </summary>
        public GameObject poolRoot
        {
            get
            {
                if (_poolRoot == null)
                {
                    _poolRoot = new GameObject(_poolName);
                    // Created lazily and made again if destroyed. It sits under the pool module's
                    // group root with its local placement kept.
                    _poolRoot.transform.SetParent(V.PoolModule().poolGroupRoot.transform, false);
                }
                return _poolRoot;
            }
        }

        /// <summary>
        /// 主资源是否作为依赖资源加载
        /// </summary>
        protected virtual bool mainAssetIsDependAsset { get { return false; } }

        /// <summary>
        /// 主资源的 bundle 是否缓存
        /// </summary>
        protected virtual bool saveMainAssetBundle { get { return false; } }

        public Object GetAsset(string shortPath)
        {
            Object asset;
            _path2Asset.TryGetValue(shortPath, out asset);
            return asset;
        }

        /// <summary>
        /// 加载资源, 已加载的直接回调; 加载中的合并回调; 依赖的 bundle 先于主 bundle 加载
        /// </summary>
        public void LoadAsset(string shortPath, Action<string, object[]> loadBack = null, params object[] args)
        {
            if (_path2Asset.ContainsKey(shortPath))
            {
                if (loadBack != null)
                {
                    loadBack(shortPath, args);
                }
                return;
            }
            List<KeyValuePair<Action<string, object[]>, object[]>> callBacks;
            if (_loadingCallBacks.TryGetValue(shortPath, out callBacks))
            {
                callBacks.Add(new KeyValuePair<Action<string, object[]>, object[]>(loadBack, args));
                return;
            }
            callBacks = new List<KeyValuePair<Action<string, object[]>, object[]>>();
            callBacks.Add(new KeyValuePair<Action<string, object[]>, object[]>(loadBack, args));
            _loadingCallBacks.Add(shortPath, callBacks);

            List<VBundleInfo> list = VTools.GetAssetDependInfoList(shortPath);
            // Index 0 is the asset's own bundle. Dependencies are therefore requested first, from
            // the last one down to index 1, and only the main bundle reports back.
            for (int i = list.Count - 1; i > 0; --i)
            {
                V.LoadModule().LoadBundle(list[i], null, true);
            }
            V.LoadModule().LoadBundle(list[0], OnBundleLoadBack, mainAssetIsDependAsset, true, saveMainAssetBundle);
        }

        private void OnBundleLoadBack(string shortPath, Object asset)
        {
            if (isDestroyed)
            {
                return;
            }
            // A null asset is stored as well, so later LoadAsset calls for this path answer at
            // once and GetAsset returns null.
            if (!_path2Asset.ContainsKey(shortPath))
            {
                _path2Asset.Add(shortPath, asset);
                OnAssetLoadBack(shortPath, asset);
            }
            List<KeyValuePair<Action<string, object[]>, object[]>> callBacks;
            if (_loadingCallBacks.TryGetValue(shortPath, out callBacks))
            {
                // The list is removed before the callbacks run. A callback that loads this path
                // again is then answered at once instead of being added to the list being
                // iterated.
                _loadingCallBacks.Remove(shortPath);
                foreach (var one in callBacks)
                {
                    if (one.Key != null)
                    {
                        one.Key(shortPath, one.Value);
                    }
                }
            }
        }

        /// <summary>
        /// 资源加载完成, 子类在这里整理资源
        /// </summary>
        protected virtual void OnAssetLoadBack(string shortPath, Object asset)
        {
            if (asset == null)
            {
                Debug.LogWarning(_poolName + " 资源池没有加载到资源 " + shortPath);
            }
        }

        public override void DoDestroy()
        {
            _path2Asset.Clear();
            _loadingCallBacks.Clear();
            if (_poolRoot != null)
            {
                Object.Destroy(_poolRoot);
            }
            base.DoDestroy();
        }
    }
}
