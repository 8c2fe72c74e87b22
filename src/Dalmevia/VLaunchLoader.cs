/*
 * Runs the one-time start-up load as four sequential batches: manifests, shader bundles, data
 * sheets, then other assets. Their weights of 0.1, 0.3, 0.4 and 0.2 total 1. Each delegate runs
 * only when VMultBatchLoader starts its batch, so the shader and sheet steps read manifest data
 * recorded earlier. A second Enter after a finished run is refused.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
namespace Dalmevia
{
    /// <summary>
    /// 游戏启动加载类
    /// </summary>
    public class VLaunchLoader : VMultBatchLoader
    {
        //是否已经执行过一次
        private bool _hasExecuted;
        public VLaunchLoader()
        {
        }

        public override bool Enter(string sceneBundlePath_ = "", VScene enterScene_ = null, params object[] args_)
        {
            // _hasExecuted is set only in LoadComplete, so a call during an unfinished run passes
            // this check. AddLoader then logs errors, and base.Enter returns false because the
            // state is no longer Waiting.
            if (_hasExecuted)
            {
                Debug.LogError(GetType()+" 在游戏生命周期内只运行执行一次……");
                return false;
            }
            // Batches are added before base.Enter because AddLoader accepts them only while the
            // state is still Waiting.
            AddLoader(new VBatchLoader(0.1f, LoadAllMainfest));
            AddLoader(new VBatchLoader(0.3f, LoadAllShader));
            AddLoader(new VBatchLoader(0.4f, LoadAllStaticData));
            AddLoader(new VBatchLoader(0.2f, LoadOtherAssets));
            return base.Enter(sceneBundlePath_, enterScene_, args_);
        }

        protected override void LoadComplete()
        {
            base.LoadComplete();
            _hasExecuted = true;
        }

        //加载Mainfest
        private void LoadAllMainfest()
        {
            V.Pool<VMainfestPool>().PreLoadAllManifest();
        }
        //加载所有Shader
        private void LoadAllShader()
        {
            string shaderNameTemp = VDefine.SHADER_SUFFIX + VDefine.BUNDLE_SUFFIX;
            List<EProject> allKeys = VTools.ToDynList<EProject>(V.Pool<VMainfestPool>().project2manifest.Keys);
            foreach (EProject project in allKeys)
            {
                AssetBundleManifest mani = null;
                // A project whose manifest callback stored null is skipped.
                if (V.Pool<VMainfestPool>().project2manifest.TryGetValue(project, out mani) && mani != null)
                {
                    string[] bundleNames = null;
                    if (V.Pool<VMainfestPool>().manifest2allbundlenames.TryGetValue(mani, out bundleNames))
                    {
                        string assetPath;
                        for (int i = 0, len = bundleNames.Length; i < len; ++i)
                        {
                            assetPath = VTools.GetAssetPathPrefix(project)+"/"+bundleNames[i];
                            // Only bundles whose names end with the shader suffix followed by the
                            // bundle suffix go to the shader pool. Each path is the project
                            // prefix, a slash, then the bundle name.
                            if (bundleNames[i].EndsWith(shaderNameTemp))
                            {
                                V.Pool<VShaderPool>().LoadAsset(assetPath);
                            }
                        }
                    }
                }
            }
        }

        //加载所有静态数据
        private void LoadAllStaticData()
        {
            string sheetNameTemp = VDefine.xlsx_asset_folder.ToLower();
            string suffix = ".asset.bundle";
            // These indexers throw KeyNotFoundException if the Resources manifest, or its
            // bundle-name list, has not been recorded yet.
            AssetBundleManifest mani = V.Pool<VMainfestPool>().project2manifest[EProject.Resources];
            if (mani != null)
            {
                foreach (string fileName in V.Pool<VMainfestPool>().manifest2allbundlenames[mani])
                {
                    // A sheet bundle must contain the lower-cased sheet folder name and end with
                    // .asset.bundle.
                    if (fileName.Contains(sheetNameTemp) && fileName.EndsWith(suffix))
                    {
                        V.Pool<VSheetDataPool>().LoadAsset(VTools.GetAssetPathPrefix(EProject.Resources)+"/"+fileName);
                    }
                }
            }
        }

        protected virtual void LoadOtherAssets()
        {
            //执行这个方法会直接加载包里的所有的Shader
            Shader.WarmupAllShaders();

            V.Pool<VGameObjectPool>().PreInstances(string.Empty,200);
        }
    }
}
