/*
 * Protobuf-contract enum whose two members start at 1, so no member has value 0.
 */
using ProtoBuf;

namespace Dalmevia
{
    [ProtoContract(Name="SampleEnum")]
    public enum SampleEnum
    {
        
        [ProtoEnum(Name="Firest", Value=1)]
        Firest = 1,
        
        [ProtoEnum(Name="Second", Value=2)]
        Second = 2,
    }
}
