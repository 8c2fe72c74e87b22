namespace ProtoBuf.Serializers
{
    /// <summary>
    /// Implemented by serializers that wrap another serializer and hand it out through this
    /// property.
    /// </summary>
    interface ISerializerProxy
    {
        IProtoSerializer Serializer { get; }
    }
}
