/*
 * Describes one AssetBundle node in a dependency tree: its name, hash, path, load flag, parent and
 * the bundles it depends on directly. canLoad tells whether every direct dependency has finished
 * loading.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Dalmevia
{
    /// <summary>
    /// AssetBundle依赖包对象
    /// </summary>
    public class VBundleInfo
    {
        /// <summary>
        /// AssetBundle名称
        /// </summary>
        public string bundleName;

        /// <summary>
        /// 哈希128
        /// </summary>
        public Hash128 hash128;

        /// <summary>
        /// 全路径
        /// </summary>
        public string shortPath;

        /// <summary>
        /// 加载完毕为true
        /// </summary>
        public bool loadComplete;

        /// <summary>
        /// 依赖父级
        /// </summary>
        public VBundleInfo parentBundle;

        /// <summary>
        /// 直接依赖的bundle,这个bundle需要的其他包
        /// </summary>
        public List<VBundleInfo> directDependBundles = new List<VBundleInfo>();

        /// <summary>
        /// 构造函数
        /// </summary>
        public VBundleInfo(string bundleName_,Hash128 hash128_, VBundleInfo parent_)
        {
            // directDependBundles starts empty; callers fill it after construction.
            this.bundleName = bundleName_;
            this.hash128 = hash128_;
            this.parentBundle = parent_;
        }
        
        /// <summary>
        /// 是否可以加载,不能则为false
        /// </summary>
        public bool canLoad
        {
            get
            {
                // With no dependencies the result is true at once. Only direct dependencies are
                // checked, not the dependencies beneath them.
                if(directDependBundles.Count > 0)
                {
                    foreach(var b in directDependBundles)
                    {
                        if(!b.loadComplete)
                        {
                            return false;
                        }
                    }
                }

                return true;
            }
        }
    }
}//Dalmevia
