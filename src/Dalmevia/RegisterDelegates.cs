/*
 * Two delegate types with the same signature, taking any number of untyped arguments.
 */
namespace Dalmevia
{
    public delegate void RegisterCallBack(params object[] args);

    public delegate void RegisterEvent(params object[] args);
}
