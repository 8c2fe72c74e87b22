/// <summary>
/// Ball skin ids, the product ids of the shop sheet; Normal is the first, default skin.
/// </summary>
public enum BasicSkinId
{
    Normal = 10001,
}
