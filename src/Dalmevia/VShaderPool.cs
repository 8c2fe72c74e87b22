/*
 * Caches loaded shaders twice: once by bundle file name without the bundle suffix, and once by the
 * shader's own name, keeping the first shader for each key. GetShaderByName answers from the name
 * cache and falls back to Shader.Find, caching any shader it finds. isShaderLoaded checks the
 * file-name cache.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Dalmevia
{
    public class VShaderPool : VNoneInstancePool
    {
        private Dictionary<string, Shader> _fileName2ShaderDict = new Dictionary<string, Shader>();
        private Dictionary<string, Shader> _name2ShaderDict = new Dictionary<string, Shader>();
        public VShaderPool() : base("Shader")
        {
        }
        protected override bool mainAssetIsDependAsset
        {
            get
            {
                return true;
            }
        }
        protected override bool saveMainAssetBundle
        {
            get
            {
                return true;
            }
        }

        protected override void OnAssetLoadBack(string shortPath, Object asset)
        {
            base.OnAssetLoadBack(shortPath, asset);
            Shader shader = (asset as Shader);
            if (shader != null)
            {
                // The key drops every occurrence of the bundle suffix and then any directory, so
                // dir/x followed by the suffix becomes x. isShaderLoaded builds its key the same
                // way.
                string key = Path.GetFileName(shortPath.Replace(VDefine.BUNDLE_SUFFIX, string.Empty));
                if (!_fileName2ShaderDict.ContainsKey(key))
                {
                    _fileName2ShaderDict.Add(key, shader);
                }
                if (!_name2ShaderDict.ContainsKey(shader.name))
                {
                    _name2ShaderDict.Add(shader.name, shader);
                }
            }
        }
        public Shader GetShaderByName(string shaderName)
        {
            if (_name2ShaderDict.ContainsKey(shaderName))
            {
                return _name2ShaderDict[shaderName];
            }
            else
            {
                // A miss is not cached, so an unknown name is looked up again on each call.
                Shader shader = Shader.Find(shaderName);
                if (shader != null)
                {
                    _name2ShaderDict.Add(shaderName, shader);
                }
                return shader;
            }
        }
        public bool isShaderLoaded(string shortPath)
        {
            // Paths without the shader suffix report false without a lookup.
            if(shortPath.Contains(VDefine.SHADER_SUFFIX))
            {
                string key = Path.GetFileName(shortPath.Replace(VDefine.BUNDLE_SUFFIX, string.Empty));
                return _fileName2ShaderDict.ContainsKey(key);
            }
            return false;
        }
    }
}
