/*
 * Keys for stored player preferences, covering start count, volumes, version codes and language.
 */
namespace Dalmevia
{
    public enum EPlayerPrefs
    {
        /// <summary>
        /// StartUpTimes is pinned to 0, and each later key takes the next integer, so Pre_language
        /// is 8.
        /// </summary>
        StartUpTimes = 0,

        Global_volume,
        Music_volume,
        Effect_volume,

        Pre_version_info_version_code,
        Pre_manifest_version_code,

        /// <summary>
        /// 缓存所有资源版本目录文件所对应的版本号
        /// </summary>
        Valid_full_manifest_version_code,

        /// <summary>
        /// 是否所有资源均来自远程版本目录文件
        /// </summary>
        Valid_full_asset_from_remote,

        Pre_language,
    }
}
