/*
 * Holds the state of one AssetBundle load: paths, web request, bundle, loaded asset, progress,
 * failure count and callback. LoadBundleAsset pulls the asset out of a loaded bundle when an asset
 * was requested.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;

namespace Dalmevia
{
    /// <summary>
    /// 加载资源类
    /// </summary>
    public class VLoader
    {
        /// <summary>
        /// 依赖的assetbundle
        /// </summary>
        public VBundleInfo bundleInfo;
        /// <summary>
        /// 全路径
        /// </summary>
        public string fullPath;

        public string urlFullPath;
        /// <summary>
        /// 加载回调
        /// </summary>
        public Action<string, UnityEngine.Object> loadBack;
        /// <summary>
        /// 加载阶段
        /// </summary>
        public EBundleLoaderPhase loadState = EBundleLoaderPhase.READY;
        /// <summary>
        /// 得到的资源
        /// </summary>
        public UnityEngine.Object unityObject;
        /// <summary>
        /// 加载进度
        /// </summary>
        public float progress;

        /// <summary>
        /// 失败的次数
        /// </summary>
        public byte failCount;

        public UnityWebRequest www;
        /// <summary>
        /// 资源包
        /// </summary>
        public AssetBundle bundle;
        /// <summary>
        /// 是不是嵌套加载
        /// </summary>
        public bool asDepend;

        public bool requestAsset = false;
        public bool cacheBundle = false;
        public float downloadStartTime;

        /// <summary>
        /// Loads the asset only when it was requested, a bundle is present and nothing has been
        /// loaded yet. The result reports whether an asset is now held.
        /// </summary>
        public bool LoadBundleAsset()
        {
            if (requestAsset && bundle != null && unityObject == null)
            {
                if (bundle.name.Contains(VDefine.BUNDLE_SUFFIX))
                {
                    // For a bundle name containing the suffix, the asset name is the name with the
                    // suffix removed, then stripped of directories and any remaining extension;
                    // "dir/name" plus the suffix gives "name".
                    unityObject = bundle.LoadAsset(Path.GetFileNameWithoutExtension(bundle.name.Replace(VDefine.BUNDLE_SUFFIX, string.Empty)));
                }
                else
                {
                    // Otherwise the first asset the bundle returns is taken. An empty bundle is
                    // logged and leaves unityObject null.
                    UnityEngine.Object[] oArray = bundle.LoadAllAssets();
                    if (oArray != null && oArray.Length > 0)
                    {
                        unityObject = oArray[0];
                    }
                    else
                    {
                        Debug.LogError("资源包: " + bundle.name + " 不包含任何资源!");
                    }
                }
            }
            return unityObject != null;
        }
    }
}//Dalmevia
