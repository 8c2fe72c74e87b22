/*
 * Gaming scene that creates a GamingLogicMgr for the first add level on entry, advances it on
 * every scene update and cleans it up before leaving.
 */
using UnityEngine;
using Dalmevia;
public class NormalGamingScene : VScene
{
    private GamingLogicMgr _gamingLogicMgr;

    public GamingLogicMgr GamingLogicMgr
    {
        get
        {
            return _gamingLogicMgr;
        }

        set
        {
            _gamingLogicMgr = value;
        }
    }

    public override bool Enter(VSceneLoader loader, params object[] args_)
    {
        bool can = base.Enter(loader, args_);

        if (can)
        {
            // A new manager replaces any previous one on each successful entry.
            GamingLogicMgr = new GamingLogicMgr((int)BasicStageId.Add_Level_01);//创建游戏逻辑管理器
        }

        return can;
    }

    public override void DoUpdate()
    {
        base.DoUpdate();

        // The manager is null until Enter succeeds, so updates before then do nothing.
        if (GamingLogicMgr != null)
        {
            GamingLogicMgr.Loop();//驱动逻辑管理器
        }
    }

    public override void Leave(VScene nextScene, VSceneLoader loader, params object[] args_)
    {
        if (GamingLogicMgr != null)
        {
            GamingLogicMgr.Clean();
        }
        base.Leave(nextScene, loader, args_);
    }
}
