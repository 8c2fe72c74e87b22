/*
 * Message IDs shared as a protobuf-net enum contract, with values from 1000 (Min) to 1005.
 */
using ProtoBuf;

namespace Dalmevia
{
    [ProtoContract(Name="MsgID")]
    public enum MsgID
    {
        /// <summary>
        /// Each ProtoEnum attribute repeats its member's name and number, so an edit to one must
        /// match the other.
        /// </summary>
        [ProtoEnum(Name="Min", Value=1000)]
        Min = 1000,
        [ProtoEnum(Name="CLIENT_CONNECTED", Value=1001)]
        CLIENT_CONNECTED = 1001,
        [ProtoEnum(Name="CLIENT_CONNECT_FAILED", Value=1002)]
        CLIENT_CONNECT_FAILED = 1002,
        [ProtoEnum(Name="CLIENT_DISCONNECT", Value=1003)]
        CLIENT_DISCONNECT = 1003,
        [ProtoEnum(Name="CLIENT_NO_RESPONSE", Value=1004)]
        CLIENT_NO_RESPONSE = 1004,
        [ProtoEnum(Name="ERIC_TEST", Value=1005)]
        ERIC_TEST = 1005
    }
}
