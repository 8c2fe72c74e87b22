/*
 * Tracks the AssetBundleManifest of each project and the bundle names it lists. The static
 * constructor builds a manifest path and a version-info path from the asset path prefix of every
 * EProject value strictly between Min and Max. PreLoadAllManifest requests each manifest path.
 * OnAssetLoadBack matches the returned short path against those paths and records the manifest
 * with its GetAllAssetBundles list. The query methods read only these recorded names, so they
 * answer false until the matching manifests have loaded.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace Dalmevia
{
    public class VMainfestPool : VNoneInstancePool
    {
        public static Dictionary<EProject, string> project2manifestPath;//记录所有项目Manifest资源位置
        public static Dictionary<EProject, string> project2versionInfoPath;//记录所有项目VersionInfo资源位置
        static VMainfestPool()
        {
            project2manifestPath = new Dictionary<EProject, string>();
            project2versionInfoPath = new Dictionary<EProject, string>();
            // The enum values are read as ints so the loop can skip Min, Max and anything outside
            // them.
            int[] allIndex = Enum.GetValues(typeof(EProject)) as int[];
            EProject project = EProject.Min;
            string assetPathPrefix = string.Empty;
            for (int i = 0, len = allIndex.Length; i < len; ++i)
            {
                project = (EProject)allIndex[i];

                if (project <= EProject.Min || project >= EProject.Max)
                {
                    continue;
                }
                assetPathPrefix = VTools.GetAssetPathPrefix(project);
                // The manifest path repeats the prefix: for a prefix P the path is P/P.
                project2manifestPath.Add(project, assetPathPrefix + "/" + assetPathPrefix);
                project2versionInfoPath.Add(project, assetPathPrefix + "/" + VDefine.version_info_asset_bundle_name);
            }
        }

        /// <summary>
        /// Filled only from OnAssetLoadBack. A project keeps the first manifest recorded for it,
        /// even a null one.
        /// </summary>
        public Dictionary<EProject, AssetBundleManifest> project2manifest = new Dictionary<EProject, AssetBundleManifest>();
        private Dictionary<AssetBundleManifest, string[]> _manifest2allbundlenames = new Dictionary<AssetBundleManifest, string[]>();
        public VMainfestPool() : base("Manifest")
        {
        }
        protected override bool mainAssetIsDependAsset
        {
            get
            {
                return false;
            }
        }
        protected override bool saveMainAssetBundle
        {
            get
            {
                return false;
            }
        }
        public Dictionary<AssetBundleManifest, string[]> manifest2allbundlenames
        {
            get
            {
                return _manifest2allbundlenames;
            }
        }
        public void PreLoadAllManifest()
        {
            int[] allIndex = Enum.GetValues(typeof(EProject)) as int[];
            EProject project = EProject.Min;
            for (int i = 0, len = allIndex.Length; i < len; ++i)
            {
                project = (EProject)allIndex[i];

                if (project <= EProject.Min || project >= EProject.Max)
                {
                    continue;
                }
                if (project2manifestPath.ContainsKey(project))
                {
                    LoadAsset(project2manifestPath[project]);
                }
            }
        }
        protected override void OnAssetLoadBack(string shortPath, UnityEngine.Object asset)
        {
            base.OnAssetLoadBack(shortPath, asset);
            // Short paths are compared for exact equality. A bundle-name list is stored once per
            // manifest object, and only for a non-null manifest.
            foreach (KeyValuePair<EProject, string> one in project2manifestPath)
            {
                if (shortPath == one.Value)
                {
                    AssetBundleManifest mani =  (asset as AssetBundleManifest);
                    if (!project2manifest.ContainsKey(one.Key))
                    {
                        project2manifest.Add(one.Key, mani);
                        if (mani != null &&
                           !_manifest2allbundlenames.ContainsKey(mani))
                        {
                            _manifest2allbundlenames.Add(mani, mani.GetAllAssetBundles());
                        }
                    }
                }
            }
        }

        public bool IsMainfestBundlesPath(string shortPath)
        {
            foreach (KeyValuePair<EProject, string> one in project2manifestPath)
            {
                // Matches by suffix, unlike OnAssetLoadBack, so a path with extra leading folders
                // still counts as a manifest path.
                if (shortPath.EndsWith(one.Value))
                {
                    return true;
                }
            }
            return false;
        }
        public bool IsExistedBundleName(string bundleName)
        {
            foreach (KeyValuePair<AssetBundleManifest, string[]> one in _manifest2allbundlenames)
            {
                if (Array.IndexOf<string>(one.Value, bundleName) != -1)
                {
                    return true;
                }
            }
            return false;
        }
        public bool IsValidShortPath(string shortPath)
        {
            if (IsMainfestBundlesPath(shortPath))
            {
                return true;
            }
            
            // Any other path is reduced to a bundle name. It is accepted only if some recorded
            // manifest lists that name; a null or empty name is rejected.
            string bundleName = VTools.GetBundleNameByShortPath(shortPath);
            if (!string.IsNullOrEmpty(bundleName))
            {
                foreach (KeyValuePair<AssetBundleManifest, string[]> one in _manifest2allbundlenames)
                {
                    if (Array.IndexOf<string>(one.Value, bundleName) != -1)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
    }
}
