namespace Dalmevia
{
    /// <summary>
    /// NONE holds value zero, so an unset or default EConfig never matches a real key.
    /// </summary>
    public enum EConfig
    {
        NONE,

        /// <summary>
        /// 存储内容的CDN地址
        /// </summary>
        CDN,

        /// <summary>
        /// 资源更新模式
        /// </summary>
        UPDATE_MODE,

        /// <summary>
        /// 更新线程并发个数
        /// </summary>
        WWW_SYNC_NUM,

        SHOW_LOG,
        SHOW_GUI,

        TIME_SCALE,

        CLEAN_CACHE,

        CLEAN_ALL,

        FORCE_LANGUAGE,

        /// <summary>
        /// Appended last, so the numeric values of the earlier keys stay the same.
        /// </summary>
        REQUEST_MIN_ASSET_VERSION_INFO,
    }
}
