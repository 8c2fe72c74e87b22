/// <summary>
/// Base of the gaming managers built by GamingLogicMgr; Init receives that manager first.
/// </summary>
public abstract class GamingMgrBase : IManager
{
    protected GamingLogicMgr _gamingLogicMgr;

    public virtual void Init(params object[] data)
    {
        _gamingLogicMgr = data[0] as GamingLogicMgr;
    }

    public virtual void Loop()
    {
    }

    public virtual void Clean()
    {
    }
}
