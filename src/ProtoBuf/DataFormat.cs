namespace ProtoBuf
{
    /// <summary>
    /// Wire encodings for protobuf-net numeric fields.
    /// </summary>
    public enum DataFormat
    {
        Default = 0,
        ZigZag = 1,
        TwosComplement = 2,
        FixedSize = 3,
        Group = 4,
    }
}
