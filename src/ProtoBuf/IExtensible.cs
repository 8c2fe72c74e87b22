namespace ProtoBuf
{
    /// <summary>
    /// Lets a message keep fields it does not recognise.
    /// </summary>
    public interface IExtensible
    {
        IExtension GetExtensionObject(bool createIfMissing);
    }
}
