namespace ProtoBuf
{
    /// <summary>
    /// Flags that can be combined, e.g. Packed | Required = 3.
    /// </summary>
    [System.Flags]
    public enum MemberSerializationOptions
    {
        None = 0,
        Packed = 1,
        Required = 2,
        AsReference = 4,
        DynamicType = 8,
        OverwriteList = 16,
        AsReferenceHasValue = 32,
    }
}
