using ProtoBuf;

namespace Dalmevia
{
    /// <summary>
    /// 没有内容的协议消息
    /// </summary>
    [ProtoContract(Name = "EmptyMsg")]
    public class EmptyMsg
    {
    }
}
