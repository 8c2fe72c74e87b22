/*
 * Three batch loader states: Waiting 0, Loading 1, Complete 2.
 */
namespace Dalmevia
{
    public enum EWMultBatchLoaderState
    {
        Waiting,
        Loading,
        Complete,
    }
}
