/// <summary>
/// Contract for a guide sequence: begin with arguments, advance step by step, end.
/// </summary>
public interface IGuide
{
    void BeginGuide(params object[] guideInfo);

    void DoNextGuide();

    void EndGuide(params object[] endInfo);
}
