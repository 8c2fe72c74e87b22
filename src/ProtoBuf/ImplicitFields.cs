namespace ProtoBuf
{
    /// <summary>
    /// Controls which members protobuf-net serialises when none are marked.
    /// </summary>
    public enum ImplicitFields
    {
        None = 0,
        AllPublic = 1,
        AllFields = 2,
    }
}
