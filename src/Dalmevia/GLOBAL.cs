/*
 * State level enums, Trunk 0 and Branch 1 on int, and four phases.
 */
using ProtoBuf;

namespace Dalmevia
{
    public enum EStateLevel : int
    {
        Trunk,
        Branch
    }

    public enum EStatePhase
    {
        Empty,//空。
        Doing,//进行中。
        Break,//终止。
        Complete//完成。
    }
}
