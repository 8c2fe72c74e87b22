using Dalmevia;

/// <summary>
/// The game's entry component: the framework's modules, the game's replacements and the network
/// modules, then the home scene once launching completes.
/// </summary>
public class BallEntry : VEntry
{
    protected override void AddAllModules()
    {
        base.AddAllModules();
        AddModule<MUIModule>();
        AddModule<BallSceneLoadModule>();
        AddModule<BallSceneModule>();
        AddModule<VConnectModule>();
        AddModule<VMsgHandleModule>();
    }

    protected override void LaunchComplete()
    {
        base.LaunchComplete();
        AdjustSdk.Instance.Create();
        string sceneBundlePath = V.SheetData<SceneSheetData>().key2RowDataDict[(int)SceneId.HomeScene].sceneBunldePath;
        V.Launch2Scene(V.SceneLoader<HomeSceneLoader>(), V.Scene<HomeScene>(), sceneBundlePath, (success) =>
        {
            V.UIModule().ClosePanel<VFirstLoadingPanel>();
        });
    }

    private void OnApplicationQuit()
    {
        AdjustSdk.Instance.CalculateDayPlayTime();
    }
}
