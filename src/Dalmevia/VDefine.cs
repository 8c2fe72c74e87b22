/*
 * Compile-time constants shared across the library: config and suffix strings, scene object names,
 * asset root folders, layer indices, panel depth settings and panel state words.
 */
namespace Dalmevia
{
    public static class VDefine
    {
        public const string plugins_name = "Dalmevia";
        public const string config_file = "config.ini";
        /// <summary>
        /// SHADER_SUFFIX and BUNDLE_SUFFIX both include the leading dot.
        /// </summary>
        public const string SHADER_SUFFIX = ".shader";
        public const string BUNDLE_SUFFIX = ".bundle";
        public const string MODEL_RENDER2Texture_ASSET = "我是[特批]的ModelRenderPool允许的假资源地址~";
        public const string GAMEOBJECT_POOL_ASSET = "我是[特批]的TransfromPool允许的假资源地址~";
        /// <summary>
        /// These names are exact strings, and matching against them is case-sensitive.
        /// </summary>
        public const string FIRST_LOADING_PANEL = "first_loading_panel";
        public const string UI_CANVAS_NAME = "Canvas";
        public const string OTHER_LOADING_PANEL = "other_loading_panel";
        public const string UI_CAMERA_NAME = "UICamera";
        public const string BG_CAMERA_NAME = "BGCamera";

        public const string project_resources_bundle_folder_name = "bundle_resources";
        /// <summary>
        /// This path already ends in BUNDLE_SUFFIX and is entirely lower case.
        /// </summary>
        public const string version_info_asset_bundle_name = "assets/version.asset.bundle";

        /// <summary>
        /// Every root below is a project path that starts with "Assets/" followed by a folder with
        /// a V prefix.
        /// </summary>
        public const string sprite_floder_root = "Assets/VSprites";
        public const string atlas_prefab_root = "Assets/VAtlases";
        public const string two_d_texture_root = "Assets/V2DTextures";
        public const string three_d_texture_root = "Assets/V3DTextures";
        public const string audio_root = "Assets/VAudios";
        public const string model_prefab_root = "Assets/VModels";
        public const string effect_prefab_root = "Assets/VEffects";
        public const string two_d_effect_prefab_root = "Assets/V2DEffects";
        public const string panel_prefab_root = "Assets/VPanels";
        public const string component_prefab_root = "Assets/VComponents";
        public const string scene_root = "Assets/VScenes";
        /// <summary>
        /// xlsx_asset_folder and xlsx_file_folder are separate roots.
        /// </summary>
        public const string xlsx_asset_folder = "Assets/VXlsxAssets";
        public const string xlsx_file_folder = "Assets/VXlsxs";

        /// <summary>
        /// Indices 0, 1, 2, 4 and 5 match Unity's built-in layer numbers, while 3, 6 and 7 are
        /// named only by their number.
        /// </summary>
        public const int Layer_Default = 0;
        public const int Layer_TransparentFX = 1;
        public const int Layer_IgnoreRaycast = 2;
        public const int Layer_Three = 3;
        public const int Layer_Water = 4;
        public const int Layer_UI = 5;
        public const int Layer_Six = 6;
        public const int Layer_Seven = 7;

        /// <summary>
        /// Panel_Z_Start is an int and Panel_Z_Interval is a float, so arithmetic combining them
        /// gives a float; for example, 1000 + 2 * 50f is 1100f.
        /// </summary>
        public const int Panel_Z_Start = 1000;
        public const float Panel_Z_Interval = 50f;

        /// <summary>
        /// The four panel state words are lower case, and ordinary string equality on them is
        /// case-sensitive.
        /// </summary>
        public const string Opened = "opened";
        public const string Opening = "opening";
        public const string Closed = "closed";
        public const string Closing = "closing";
    }
}
