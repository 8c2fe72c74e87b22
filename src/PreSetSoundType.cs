/// <summary>
/// Audio sheet ids passed straight to VAudioModule.Play, so plain int constants.
/// </summary>
public static class PreSetSoundType
{
    public const int PST_BTN_CLICK = 10001;
    public const int PST_BLAST = 10007;
}
