/*
 * Six kinds of UI asset, numbered 0 (Panel) through 5 (Texture).
 */
namespace Dalmevia
{
    public enum EUIAsset
    {
        Panel,
        UIFont,
        Component,
        Atlas,
        UIEffect,
        Texture,
    }
}
