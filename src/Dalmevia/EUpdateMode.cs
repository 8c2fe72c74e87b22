/*
 * Five update modes, numbered 0 (Request) through 4 (RequestForever).
 */
namespace Dalmevia
{
    public enum EUpdateMode
    {
        Request,
        Auto,
        Wifi,
        Off,
        RequestForever,
    }
}
