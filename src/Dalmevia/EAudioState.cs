/*
 * Seven audio states, numbered 0 (Loading) through 6 (Sleeping).
 */
namespace Dalmevia
{
    public enum EAudioState
    {
        Loading,
        Ready,
        Playing,

        Pausing,
        Stoping,

        InsideSleeping,

        Sleeping,
    }
}
