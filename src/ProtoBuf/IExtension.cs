using System.IO;

namespace ProtoBuf
{
    /// <summary>
    /// Append and query streams come in Begin/End pairs.
    /// </summary>
    public interface IExtension
    {
        Stream BeginAppend();
        void EndAppend(Stream stream, bool commit);
        Stream BeginQuery();
        void EndQuery(Stream stream);
        int GetLength();
    }
}
