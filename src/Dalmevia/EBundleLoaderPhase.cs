/*
 * Five bundle loader phases, numbered 0 (READY) through 4 (LOAD_COMPLETED).
 */
namespace Dalmevia
{
    public enum EBundleLoaderPhase
    {
        READY,
        LOADING,
        LOAD_BUNDLE,
        LOAD_ASSET,
        LOAD_COMPLETED
    }
}
