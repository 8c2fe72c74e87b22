/*
 * Turns gameplay events into visual effects: each Play method constructs a new effect item at the
 * given position, with a color or a score, and keeps no reference to it.
 */
using UnityEngine;


public class EffectMgr : GamingMgrBase
{
    public override void Init(params object[] data)
    {
        base.Init(data);
    }
    public override void Clean()
    {
    }
    /// <summary>
    /// 存在一套对象池 让炸开的效果带有球的颜色 销毁的时候就去隐藏球的材质
    /// </summary>
    /// <param name="pos"></param>
    public void PlayBallExplosion(Vector2 pos,Color32 color)
    {
        new ExplosionDropItem(pos,color);
    }
    public void PlayScoreAddEffect(Vector2 pos, int score)
    {
        new AddScoreItem(pos, score);
    }
    public void PlayNormalExplosionEffect(Vector2 pos, Color32 color32)
    {
        new NormalExplosionItem(pos, color32);
    }
    public void PlayBigBallExplosionEffect(Vector2 pos, Color32 color32)
    {
        new BigBallExplosionItem(pos, color32);
    }
    public void PlayLinkBallExplosionEffect(Vector2 pos, Color32 color32)
    {
        new LinkBallExplosionItem(pos, color32);
    }
}
