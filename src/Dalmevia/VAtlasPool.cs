/*
 * Loads atlas prefabs by a short path built from the atlas name with EUIAsset.Atlas, keeping one
 * copy each, and hands out sprites from the VAtlas component on a loaded prefab. PreloadUGUIAtlas
 * has to finish loading before GetSprite can find that atlas.
 */
using UnityEngine;

namespace Dalmevia
{
    /// <summary>
    /// 图集池: 图集预制体上的 VAtlas 按名字提供精灵
    /// </summary>
    public class VAtlasPool : VNoneInstancePool
    {
        public VAtlasPool() : base("Atlas")
        {
        }

        public void PreloadUGUIAtlas(string atlasName)
        {
            LoadAsset(V.UIModule().GetUIAssetShortPath(atlasName, EUIAsset.Atlas));
        }

        /// <summary>
        /// 图集没有加载时返回 null
        /// </summary>
        public Sprite GetSprite(string atlasName, string spriteName)
        {
            GameObject atlasObject = GetAsset(V.UIModule().GetUIAssetShortPath(atlasName, EUIAsset.Atlas)) as GameObject;
            if (atlasObject == null)
            {
                Debug.LogWarning("图集没有加载 " + atlasName);
                return null;
            }
            VAtlas atlas = atlasObject.GetComponent<VAtlas>();
            return atlas == null ? null : atlas.GetSpriteByName(spriteName);
        }
    }
}
