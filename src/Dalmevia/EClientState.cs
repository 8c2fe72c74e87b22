/*
 * Four client connection states, numbered 0 (NotConnect) through 3 (Closing).
 */
namespace Dalmevia
{
    public enum EClientState
    {
        NotConnect,
        Connecting,
        Connected,
        Closing,
    }
}
