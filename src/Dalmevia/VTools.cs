/*
 * Static framework helpers: setting a layer over a hierarchy, looking up text by language, and
 * mapping an asset's short path to bundle names. A short path starts with a project folder named
 * "bundle_" plus the lower-case project name. TryGetProject finds that project,
 * GetBundleNameByShortPath strips the folder, and GetAssetDependInfoList looks the bundle up in
 * that project's manifest to list it and its dependencies for VNoneInstancePool.LoadAsset.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Dalmevia
{
    /// <summary>
    /// 框架工具方法
    /// </summary>
    public static class VTools
    {
        /// <summary>
        /// 设置层级, includeChildren 为 true 时子节点一起设置
        /// </summary>
        public static void SetLayer(this GameObject gameObject, int layer, bool includeChildren)
        {
            if (gameObject == null)
            {
                return;
            }
            gameObject.layer = layer;
            if (includeChildren)
            {
                foreach (var child in gameObject.transform)
                {
                    // The recursion covers the whole subtree, not only the direct children.
                    SetLayer((child as Transform).gameObject, layer, true);
                }
            }
        }

        /// <summary>
        /// 当前语言的文字, 中文取 chinese 列, 其它语言取 english 列
        /// </summary>
        public static string GetLanguageText(int id)
        {
            TextSheetData sheet = V.SheetData<TextSheetData>();
            TextRowData row = sheet == null ? null : sheet.GetRowData(id);
            // A missing sheet or row gives an empty string instead of throwing.
            if (row == null)
            {
                return string.Empty;
            }
            switch (VEntry.instance.config.currentLanguage)
            {
                case SystemLanguage.Chinese:
                case SystemLanguage.ChineseSimplified:
                case SystemLanguage.ChineseTraditional:
                    return row.chinese;
                default:
                    return row.english;
            }
        }

        /// <summary>
        /// 项目资源的目录名, 例如 EProject.Resources 为 bundle_resources
        /// </summary>
        public static string GetAssetPathPrefix(EProject project)
        {
            return "bundle_" + project.ToString().ToLower();
        }

        /// <summary>
        /// 去掉项目目录得到 Manifest 里的 bundle 名
        /// </summary>
        public static string GetBundleNameByShortPath(string shortPath)
        {
            EProject project;
            if (string.IsNullOrEmpty(shortPath) || !TryGetProject(shortPath, out project))
            {
                return shortPath;
            }
            // For "bundle_resources/ui/main", the prefix plus its slash is 17 characters, which
            // leaves "ui/main". A path with no known project comes back unchanged.
            return shortPath.Substring(GetAssetPathPrefix(project).Length + 1);
        }

        /// <summary>
        /// 资源的 bundle 信息, 第一个是资源自己, 后面是 Manifest 中它的全部依赖
        /// </summary>
        public static List<VBundleInfo> GetAssetDependInfoList(string shortPath)
        {
            List<VBundleInfo> list = new List<VBundleInfo>();
            string bundleName = GetBundleNameByShortPath(shortPath);
            EProject project;
            AssetBundleManifest manifest = null;
            if (!string.IsNullOrEmpty(shortPath) && TryGetProject(shortPath, out project))
            {
                V.Pool<VMainfestPool>().project2manifest.TryGetValue(project, out manifest);
            }
            // Manifest 自己按最后一套完整资源的版本号请求, 这样能从缓存取到
            Hash128 hash = manifest != null ? manifest.GetAssetBundleHash(bundleName) : default(Hash128);
            // Without a project manifest, a path that is itself one of the manifest paths takes
            // its hash from the saved full-manifest version code, or from 0 if none is saved.
            if (manifest == null && VMainfestPool.project2manifestPath.ContainsValue(shortPath))
            {
                hash = new Hash128((uint)PlayerPrefs.GetInt(EPlayerPrefs.Valid_full_manifest_version_code.ToString(), 0), 0, 0, 0);
            }
            VBundleInfo main = new VBundleInfo(bundleName, hash, null);
            main.shortPath = shortPath;
            list.Add(main);
            if (manifest != null)
            {
                // The text in front of the bundle name, such as "bundle_resources/", is put back
                // on each dependency so its shortPath has the same form as the main one.
                string prefix = shortPath.Substring(0, shortPath.Length - bundleName.Length);
                foreach (string depend in manifest.GetAllDependencies(bundleName))
                {
                    VBundleInfo info = new VBundleInfo(depend, manifest.GetAssetBundleHash(depend), main);
                    info.shortPath = prefix + depend;
                    list.Add(info);
                }
                // Direct links are filled in only after every dependency is in the list, so
                // list.Find can match any of them. The main entry is included.
                foreach (VBundleInfo info in list)
                {
                    foreach (string direct in manifest.GetDirectDependencies(info.bundleName))
                    {
                        info.directDependBundles.Add(list.Find(one => one.bundleName == direct));
                    }
                }
            }
            return list;
        }

        public static List<T> ToDynList<T>(IEnumerable<T> source)
        {
            return new List<T>(source);
        }

        private static bool TryGetProject(string shortPath, out EProject project)
        {
            // The first project whose folder prefix matches wins. On no match, project is set to
            // EProject.Min and false is returned.
            foreach (var one in VMainfestPool.project2manifestPath)
            {
                if (shortPath.StartsWith(GetAssetPathPrefix(one.Key) + "/"))
                {
                    project = one.Key;
                    return true;
                }
            }
            project = EProject.Min;
            return false;
        }
    }
}
