/*
 * Protocol message ids shared by client and server, serialised by protobuf-net with an explicit
 * name and value on each member; numbering starts at Min = 1000 and connection events follow from
 * 1001.
 */
using ProtoBuf;


//////////////////////////////////////////////////////////////////////////
#region 协议列表
[ProtoContract(Name = @"MsgID")]
public enum MsgID
{
    // 通常情况下，创建的协议列表拷贝以下代码即可，不允许修改数值定义
    // 服务器与客服端的协议定义

    [ProtoEnum(Name = @"Min", Value = 1000)]
    Min = 1000,                                             // 最小值

    [ProtoEnum(Name = @"CLIENT_CONNECTED", Value = 1001)]
    CLIENT_CONNECTED = 1001,                                // 客户端连接服务器结果

    [ProtoEnum(Name = @"CLIENT_CONNECT_FAILED", Value = 1002)]
    CLIENT_CONNECT_FAILED = 1002,                           // 客户端连接失败

    [ProtoEnum(Name = @"CLIENT_DISCONNECT", Value = 1003)]
    CLIENT_DISCONNECT = 1003,                               // 客户端关闭

    [ProtoEnum(Name = @"CLIENT_NO_RESPONSE", Value = 1004)]
    CLIENT_NO_RESPONSE = 1004,                              // 客户端超时

    /// <summary>
    /// The protobuf name given here differs from the C# member name below.
    /// </summary>
    [ProtoEnum(Name = @"DEV_TEST", Value = 1005)]
    ERIC_TEST = 1005,

}
#endregion
