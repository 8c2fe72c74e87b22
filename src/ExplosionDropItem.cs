/*
 * Spawns a tinted particle drop effect on the gaming panel at a panel-space position and returns
 * it to the pool after 5 seconds, which is longer than the sibling bursts. The constructor does
 * all the work; there is no other state.
 */
using DG.Tweening;
using UnityEngine;
using Dalmevia;

public class ExplosionDropItem : VSyncGamObject
{
    public ExplosionDropItem(Vector2 pos, Color32 curColor32)
        : base("bundle_resources/assets/vcomponents/effect_drop.prefab.bundle", V.Pool<VPrefabPool>())
    {
        // Children must be named "1" to childCount and each must carry a ParticleSystem, whose
        // start color is set to the given color.
        for (int i = 1; i <= transform.childCount; i++)
        {
            Transform childTransform = transform.Find(i.ToString());
            var main = childTransform.GetComponent<ParticleSystem>().main;
            main.startColor = (Color)curColor32;

        }

        transform.SetParent(V.Scene<NormalGamingScene>().GamingLogicMgr.GetMgr<GamingUiMgr>().GetPanel<MGamingPanel>().rectTransform);
        transform.localScale = Vector3.one;
        transform.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(pos.x, pos.y, 0);
        DOVirtual.DelayedCall(5.0f, DoDestroy);
    }

    public override void DoDestroy()
    {
        base.DoDestroy();
    }
}
