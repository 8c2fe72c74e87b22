/*
 * Preloads the gaming scene's assets. It fills the prefab pool with ball, dead-line, score-item
 * and effect instances, loads the common atlas and the equipped ball skin's atlas, and sets the
 * camera background to that skin's color.
 */
using UnityEngine;
using Dalmevia;

public class GamingSceneLoader : VSceneLoader
{
    protected override void LoadOtherAssets()
    {
        base.LoadOtherAssets();

        V.Pool<VPrefabPool>().PreInstances("bundle_resources/assets/vmodels/ball_entity.prefab.bundle",100);
        V.Pool<VPrefabPool>().PreInstances("bundle_resources/assets/vmodels/dead_line.prefab.bundle", 1);
        V.Pool<VPrefabPool>().PreInstances("bundle_resources/assets/vmodels/item_score_add.prefab.bundle", 10);
        V.Pool<VPrefabPool>().PreInstances("bundle_resources/assets/vcomponents/effect_baoza_normal.prefab.bundle", 10);
        V.Pool<VPrefabPool>().PreInstances("bundle_resources/assets/vcomponents/effect_big_ball_explosion.prefab.bundle", 10);
        V.Pool<VPrefabPool>().PreInstances("bundle_resources/assets/vcomponents/effect_link_small_ball_explosion.prefab.bundle", 10);
        V.Pool<VPrefabPool>().PreInstances("bundle_resources/assets/vcomponents/effect_drop.prefab.bundle", 30);

        V.Pool<VAtlasPool>().PreloadUGUIAtlas("common");

        // The atlas name and the background color both follow the equipped skin id; an id missing
        // from Skin_Color_Dict throws KeyNotFoundException.
        V.Pool<VAtlasPool>().PreloadUGUIAtlas("ball_skin_"+ NormalSingleton<PlayerInfoData>.Instance.CurEquipBallStyleId);
        Camera.main.backgroundColor = Mydefine.Skin_Color_Dict[NormalSingleton<PlayerInfoData>.Instance.CurEquipBallStyleId];
    }
}
