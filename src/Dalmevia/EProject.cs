/*
 * Min and Max sit on either side of Resources, giving 0, 1, 2.
 */
namespace Dalmevia
{
    public enum EProject
    {
        Min,
        Resources,
        Max,
    }
}
