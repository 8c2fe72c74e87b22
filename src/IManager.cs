/// <summary>
/// Manager contract with Init taking arguments, a Loop step and Clean.
/// </summary>
public interface IManager
{
    void Init(params object[] data);
    void Loop();
    void Clean();
}
