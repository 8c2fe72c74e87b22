/*
 * Three message outcomes: Waiting is 0, Finish 1, TimeOut 2.
 */
namespace Dalmevia
{
    public enum EMessageState
    {
        Waiting,
        Finish,
        TimeOut,
    }
}
