/*
 * Spawns a one-shot particle burst tinted with the given color, places it on the gaming panel at a
 * panel-space position, and returns it to the pool after 2 seconds.
 */
using DG.Tweening;
using UnityEngine;
using Dalmevia;

public class BigBallExplosionItem : VSyncGamObject
{
    public BigBallExplosionItem(Vector2 pos, Color32 curColor32)
        : base("bundle_resources/assets/vcomponents/effect_big_ball_explosion.prefab.bundle", V.Pool<VPrefabPool>())
    {
        // Expects children named "1" through childCount, each with a ParticleSystem whose start
        // color is overwritten.
        for (int i = 1; i <= transform.childCount; i++)
        {
            Transform childTransform = transform.Find(i.ToString());
            var main = childTransform.GetComponent<ParticleSystem>().main;
            main.startColor = (Color)curColor32;
        }

        transform.SetParent(V.Scene<NormalGamingScene>().GamingLogicMgr.GetMgr<GamingUiMgr>().GetPanel<MGamingPanel>().rectTransform);
        transform.localScale = Vector3.one;
        transform.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(pos.x, pos.y, 0);
        DOVirtual.DelayedCall(2.0f, DoDestroy);
    }

    public override void DoDestroy()
    {
        base.DoDestroy();
    }
}
