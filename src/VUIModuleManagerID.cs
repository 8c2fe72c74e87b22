/// <summary>
/// Panel depth groups passed as a panel's fixDepth; Normal is the dynamic depth that follows focus.
/// </summary>
public enum VUIModuleManagerID
{
    Normal = int.MinValue,
}
