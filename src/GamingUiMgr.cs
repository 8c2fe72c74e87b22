using Dalmevia;

/// <summary>
/// Opens the gaming panel for the round and hands out the UI module's panels.
/// </summary>
public class GamingUiMgr : GamingMgrBase
{
    public override void Init(params object[] data)
    {
        base.Init(data);
        V.UIModule<MUIModule>().OpenPanel<MGamingPanel>();
    }

    public T GetPanel<T>() where T : VPanel, new()
    {
        return V.UIModule<MUIModule>().GetPanel<T>();
    }

    public override void Clean()
    {
        V.UIModule<MUIModule>().ClosePanel<MGamingPanel>(true);
    }
}
