/*
 * Four rendering modes, numbered 0 (Opaque) through 3 (Transparent).
 */
namespace Dalmevia
{
    public enum ERenderingMode
    {
        Opaque,
        Cutout,
        Fade,
        Transparent,
    }
}
