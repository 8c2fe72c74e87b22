/*
 * Four loader states, numbered 0 to 3 from Adding through Completed.
 */
using ProtoBuf;

namespace Dalmevia
{
    public enum EAssetLoaderState
    {
        Adding,
        Loading,
        Initing,
        Completed,
    }
}
