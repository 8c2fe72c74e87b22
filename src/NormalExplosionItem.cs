/*
 * Shows the normal explosion particles in the passed color at a panel-space point on the gaming
 * panel. It has the shortest lifetime of these effects: it is returned to the pool 1 second after
 * creation.
 */
using DG.Tweening;
using UnityEngine;
using Dalmevia;

public class NormalExplosionItem : VSyncGamObject
{
    public NormalExplosionItem(Vector2 pos, Color32 curColor32)
        : base("bundle_resources/assets/vcomponents/effect_baoza_normal.prefab.bundle", V.Pool<VPrefabPool>())
    {
        // Each child named "1" through childCount must hold a ParticleSystem, and its start color
        // is replaced with the given color.
        for (int i = 1; i <= transform.childCount; i++)
        {
            Transform childTransform = transform.Find(i.ToString());
            var main = childTransform.GetComponent<ParticleSystem>().main;
            main.startColor = (Color)curColor32;

        }

        transform.SetParent(V.Scene<NormalGamingScene>().GamingLogicMgr.GetMgr<GamingUiMgr>().GetPanel<MGamingPanel>().rectTransform);
        transform.localScale = Vector3.one;
        transform.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(pos.x, pos.y, 0);
        DOVirtual.DelayedCall(1.0f, DoDestroy);
    }

    public override void DoDestroy()
    {
        base.DoDestroy();
    }
}
