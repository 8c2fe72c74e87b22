/// <summary>
/// Keys of the scene sheet.
/// </summary>
public enum SceneId
{
    GamingScene = 1001,
    HomeScene = 1002,
}
