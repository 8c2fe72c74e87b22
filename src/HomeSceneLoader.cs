/*
 * Preloads the home scene's common and shop atlases and pools 30 skin-shop item instances.
 */
using UnityEngine;
using Dalmevia;

public class HomeSceneLoader : VSceneLoader
{
    protected override void LoadOtherAssets()
    {
        base.LoadOtherAssets();

        V.Pool<VAtlasPool>().PreloadUGUIAtlas("common");
        V.Pool<VPrefabPool>().PreInstances("bundle_resources/assets/vcomponents/ball_skin_shop_item.prefab.bundle", 30);
        V.Pool<VAtlasPool>().PreloadUGUIAtlas("shop");
    }
}
