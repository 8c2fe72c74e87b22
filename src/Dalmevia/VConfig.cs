/*
 * Holds the game's runtime settings and compares dotted asset version strings. A VConfig is built
 * once per launch: its constructor maps every SystemLanguage to a lowercase name, counts launches
 * and restores a saved language from PlayerPrefs. AttachConfigs then feeds key=value text, local
 * or remote, line by line into OnGetOneConfig, which updates the public fields. The path
 * properties build their values from those fields on first read and cache them. VAssetsVersionInfo
 * carries one version string and defines > and < for it, and OnGetOneConfig creates one to hold
 * the minimum asset version.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

namespace Dalmevia {
    /// <summary>
    /// A ScriptableObject, so instances are made with ScriptableObject.CreateInstance, as
    /// OnGetOneConfig does; its only data is the version string.
    /// </summary>
    public class VAssetsVersionInfo : ScriptableObject {
        /// <summary>
        /// Dotted numeric version such as 1.2.3; every segment must parse as an int for a
        /// comparison to succeed.
        /// </summary>
        public string supportMinVersionCode = "0.0.0";

        ///是否比target版本号大
        public static bool operator >(VAssetsVersionInfo leftHandSide, VAssetsVersionInfo rightHandSide) {
            // Uses UnityEngine.Object equality, so a destroyed instance also counts as null; a
            // null on either side gives false.
            if (leftHandSide == null || rightHandSide == null) {
                return false;
            }
            if (string.IsNullOrEmpty(leftHandSide.supportMinVersionCode) || string.IsNullOrEmpty(rightHandSide.supportMinVersionCode)) {
                Debug.LogError(leftHandSide.supportMinVersionCode + " > " + rightHandSide.supportMinVersionCode + " 判断失败,不符合规则的版本号字符!");
                Console.WriteLine(leftHandSide.supportMinVersionCode + " > " + rightHandSide.supportMinVersionCode + " 判断失败,不符合规则的版本号字符!");
                return false;
            }
            // Splits on '.' and compares segment by segment from the left as integers, so 1.10.0 >
            // 1.9.5 is true because 10 > 9, unlike a string comparison.
            string[] temp_requestVSplit = leftHandSide.supportMinVersionCode.Split('.');
            string[] temp_versionSplit = rightHandSide.supportMinVersionCode.Split('.');
            // Segment counts must match: 1.2 against 1.2.0 logs an error and gives false instead
            // of being compared.
            if (temp_requestVSplit.Length != temp_versionSplit.Length) {
                Debug.LogError(leftHandSide.supportMinVersionCode + " > " + rightHandSide.supportMinVersionCode + " 判断失败,版本号字符长度不等!");
                Console.WriteLine(leftHandSide.supportMinVersionCode + " > " + rightHandSide.supportMinVersionCode + " 判断失败,版本号字符长度不等!");
                return false;
            }
            bool sameVersion = true;
            try {
                int temp_rV = 0;
                int temp_tV = 0;
                // The first unequal segment decides and later segments are not read, e.g. 2.0.0 >
                // 1.9.9 is settled at the first segment.
                for (int i = 0; i < temp_requestVSplit.Length; i++) {
                    temp_rV = int.Parse(temp_requestVSplit[i]);
                    temp_tV = int.Parse(temp_versionSplit[i]);
                    if (temp_rV != temp_tV) {
                        sameVersion = false;
                        if (temp_rV < temp_tV) {
                            return false;
                        }
                        return true;
                    }
                }
                // Reaching here means every segment was equal, and equal versions are not greater.
                if (sameVersion) { 
                    return false; 
                }
                return true;
            }
            catch (Exception e) {
                // int.Parse throws on a non-numeric, empty or out-of-range segment, e.g. 1.2.a or
                // 1..2; the exception is logged and false returned, so an unparsable version never
                // compares greater.
                Debug.LogError(leftHandSide.supportMinVersionCode + " > " + rightHandSide.supportMinVersionCode + " 判断失败,不符合规则的版本号字符,"+"error "+e.ToString() );
                Console.WriteLine(leftHandSide.supportMinVersionCode + " > " + rightHandSide.supportMinVersionCode + " 判断失败,不符合规则的版本号字符!");
                return false;
            }
        }

        ///是否比target版本号小
        public static bool operator <(VAssetsVersionInfo leftHandSide, VAssetsVersionInfo rightHandSide) {
            // Mirror of > with the sign flipped and the same invalid-input cases, all giving
            // false; for bad input both a > b and a < b are false, so !(a > b) does not mean a <=
            // b.
            if (leftHandSide == null || rightHandSide == null) {
                return false;
            }
            if (string.IsNullOrEmpty(leftHandSide.supportMinVersionCode) || string.IsNullOrEmpty(rightHandSide.supportMinVersionCode)) {
                Debug.LogError(leftHandSide.supportMinVersionCode + " < " + rightHandSide.supportMinVersionCode + " 判断失败,不符合规则的版本号字符!");
                Console.WriteLine(leftHandSide.supportMinVersionCode + " < " + rightHandSide.supportMinVersionCode + " 判断失败,不符合规则的版本号字符!");
                return false;
            }
            string[] temp_requestVSplit = leftHandSide.supportMinVersionCode.Split('.');
            string[] temp_versionSplit = rightHandSide.supportMinVersionCode.Split('.');
            if (temp_requestVSplit.Length != temp_versionSplit.Length) {
                Debug.LogError(leftHandSide.supportMinVersionCode + " < " + rightHandSide.supportMinVersionCode + " 判断失败,版本号字符长度不等!");
                Console.WriteLine(leftHandSide.supportMinVersionCode + " < " + rightHandSide.supportMinVersionCode + " 判断失败,版本号字符长度不等!");
                return false;
            }
            bool sameVersion = true;
            try { 
                int temp_rV = 0;
                int temp_tV = 0;
                for (int i = 0; i < temp_requestVSplit.Length; i++) {
                    temp_rV = int.Parse(temp_requestVSplit[i]);
                    temp_tV = int.Parse(temp_versionSplit[i]);
                    if (temp_rV != temp_tV) {
                        sameVersion = false;
                        // A larger left segment means not smaller: 1.3.0 < 1.2.9 is false at the
                        // second segment.
                        if (temp_rV > temp_tV) {
                            return false;
                        }
                        return true;
                    }
                }
                // Equal versions give false for < just as for >.
                if (sameVersion) { 
                    return false; 
                }
                return true;
            }
            catch (Exception e) {
                Debug.LogError(leftHandSide.supportMinVersionCode + " < " + rightHandSide.supportMinVersionCode + " 判断失败,不符合规则的版本号字符,"+"error "+e.ToString() );
                Console.WriteLine(leftHandSide.supportMinVersionCode + " < " + rightHandSide.supportMinVersionCode + " 判断失败,不符合规则的版本号字符!");
                return false;
            }
        }
    }

    /// <summary>
    /// 游戏配置
    /// </summary>
    public class VConfig {

        /// <summary>
        /// 资源切割
        /// </summary>
        private string separator = "=";

        /// <summary>
        /// Cached paths; an empty value means not built yet, and the pack and server ones are
        /// filled by their properties on first read.
        /// </summary>
        private string _pack_asset_root_path;
        private string _server_asset_root_path;
        private string _local_config_file_path;
        private string _server_config_file_path;

        /// <summary>
        /// 基于CDN地址
        /// </summary>
        public string cdn_url = string.Empty;

        /// <summary>
        /// 资源加载模式 默认Wifi模式
        /// </summary>
        public EUpdateMode assets_update_mode = EUpdateMode.Wifi;

        /// <summary>
        /// 同时下载资源数 日 20
        /// </summary>
        public int www_max_num = 20;

        /// <summary>
        /// 是否显示调试输出
        /// </summary>
        public bool show_log = true;

        /// <summary>
        /// 是否显示调试界面
        /// </summary>
        public bool show_gui = false;

        /// <summary>
        /// 游戏时间速度 1.0F = 建议游戏类型资源下载模式时默认 正常速度
        /// </summary>
        public float time_scale = 1.0f;

        /// <summary>
        /// 允许游戏启动的最低资源包版本号
        /// </summary>
        public VAssetsVersionInfo requestMinAssetVersionInfo;

        /// <summary>
        /// 当前语言
        /// </summary>
        public SystemLanguage currentLanguage = Application.systemLanguage;

        /// <summary>
        /// 运行次数
        /// </summary>
        public int run_times = 0;

        /// <summary>
        /// 进入游戏是否需要清空缓存 硬盘<-->程序
        /// </summary>
        public bool clean_cache = false;

        /// <summary>
        /// 语言强转成字符
        /// 此配置语言可强转成string的语言集合
        /// Afrikaans,Arabic,Basque
        /// Belarusian,Bulgarian,Catalan
        /// Chinese,Czech,Danish
        /// Dutch,English,Estonian
        /// Faroese,Finnish,French
        /// German,Greek,Hebrew
        /// Hungarian,Icelandic,Indonesian
        /// Italian,Japanese,Korean
        /// Latvian,Lithuanian,Norwegian
        /// Polish,Portuguese,Romanian
        /// Russian,SerboCroatian,Slovak
        /// Slovenian,Spanish,Swedish
        /// Thai,Turkish,Ukrainian
        /// Vietnamese,ChineseSimplified,ChineseTraditional
        /// </summary>
        private Dictionary<SystemLanguage, string> systemLanguage2StringDict = new Dictionary<SystemLanguage, string>();

        /// <summary>
        /// Each construction counts as a launch, so creating a second instance bumps the saved
        /// launch count again.
        /// </summary>
        public VConfig() {
            // Enum.GetValues can yield one value twice when two SystemLanguage names share it; the
            // ContainsKey guard keeps Add from throwing and keeps the first entry. FORCE_LANGUAGE
            // values are matched against these lowercase names.
            foreach (SystemLanguage item in Enum.GetValues(typeof(SystemLanguage))) {
                if (!systemLanguage2StringDict.ContainsKey(item)) {
                    systemLanguage2StringDict.Add(item, item.ToString().ToLower());
                }
            }
            // Unlike the server paths, the local config path is set here in the constructor, under
            // StreamingAssets.
            _local_config_file_path = Application.streamingAssetsPath + "/" + VDefine.config_file;
            Debug.Log("本机config.ini文件地址:" + _local_config_file_path);

            //游戏运行次数
            run_times = PlayerPrefs.GetInt(EPlayerPrefs.StartUpTimes.ToString(), run_times);
            // On first launch no key is saved, so the default 0 becomes 1 and is saved; the next
            // launch reads 1 and saves 2.
            run_times++;
            Debug.Log("游戏启动次数:" + run_times);
            PlayerPrefs.SetInt(EPlayerPrefs.StartUpTimes.ToString(), run_times);

            // A language saved by ChangeLanguage overrides the system language set by the field
            // initializer; because HasKey passed, the Chinese default passed to GetInt is not
            // used.
            if (PlayerPrefs.HasKey(EPlayerPrefs.Pre_language.ToString())) {
                currentLanguage = (SystemLanguage)PlayerPrefs.GetInt(EPlayerPrefs.Pre_language.ToString(), (int)SystemLanguage.Chinese);
            }
        }

        ///资源包自带目录
        public string pack_asset_root_path {
            get {
                // Built once and cached: the StreamingAssets path plus the fixed android folder.
                if (string.IsNullOrEmpty(_pack_asset_root_path)) {
                    _pack_asset_root_path = Application.streamingAssetsPath;
                    _pack_asset_root_path += "/android/";
                    Debug.Log("安装包自带资源目录:" + _pack_asset_root_path);
                }
                return _pack_asset_root_path;
            }
        }

        ///CDN资源目录
        public string server_asset_root_path {
            get {
                if (string.IsNullOrEmpty(_server_asset_root_path)) {
                    // Adds '/' only when missing, so "res" and "res/" both give "res/android/". An
                    // empty cdn_url gives "/android/", which stays cached until a CDN config line
                    // clears the cache.
                    if (cdn_url.EndsWith("/")) {
                        _server_asset_root_path = cdn_url;
                    }
                    else {
                        _server_asset_root_path = cdn_url + "/";
                    }
                    _server_asset_root_path += "android/";
                    Debug.Log("CDN资源目录:" + _server_asset_root_path);
                }
                return _server_asset_root_path;
            }
        }

        ///本地config文件
        public string local_config_file_path {
            get {
                return _local_config_file_path;
            }
        }

        ///服务器config文件
        public string server_config_file_path {
            get {
                // server_asset_root_path always ends in "android/", so the second test always
                // passes and reading this property also builds the root. The combined path is
                // cached on its own field.
                if (string.IsNullOrEmpty(_server_config_file_path) && !string.IsNullOrEmpty(server_asset_root_path)) {
                    _server_config_file_path = server_asset_root_path + VDefine.config_file;
                    Debug.Log("服务器config.ini文件地址:" + _server_config_file_path);
                }
                return _server_config_file_path;
            }
        }

        ///是否允许获取服务器资源
        public bool canGetServerAssets {
            get {
                // Request always allows; Auto needs any network; Wifi needs
                // ReachableViaLocalAreaNetwork; any other mode, such as Off, gives false.
                // Reachability is read on each call, so the answer can change while the game runs.
                return assets_update_mode == EUpdateMode.Request || (Application.internetReachability != NetworkReachability.NotReachable && assets_update_mode == EUpdateMode.Auto) ||
                    (Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork && assets_update_mode == EUpdateMode.Wifi);
            }
        }

        /// <summary>
        /// 加载配置
        /// </summary>
        /// <param name="configs"></param>
        /// <param name="fromRemote"></param>
        public void AttachConfigs(string configs, bool fromRemote) {
            // CRLF becomes LF so text with either line ending splits the same way; configs must
            // not be null, since Replace on null throws before any catch is reached.
            configs = configs.Replace("\r\n", "\n");
            string[] linesStr = configs.Split(new string[] { "\n" }, StringSplitOptions.None);
            string[] keyValueStr = null;
            foreach (var item in linesStr) {
                // The "//" test runs before trimming, so only lines with "//" at the very first
                // character count as comments; an indented comment is parsed and normally logged
                // as invalid.
                if (!item.StartsWith("//")) {
                    // Each line needs exactly one '=': "SHOW_LOG = true" gives two trimmed parts,
                    // while a blank line gives one part and "CDN=a=b" gives three, and both of
                    // those are logged as invalid and skipped.
                    keyValueStr = item.Trim().Split(new string[] { separator }, StringSplitOptions.None);
                    if (keyValueStr != null && keyValueStr.Length == 2) {
                        keyValueStr[0] = keyValueStr[0].Trim();
                        keyValueStr[1] = keyValueStr[1].Trim();
                        try {
                            if (fromRemote) {
                                Debug.Log("读取服务器游戏配置 key: " + keyValueStr[0] + " value: " + keyValueStr[1]);
                            }
                            else {
                                Debug.Log("读取本地游戏配置 key: " + keyValueStr[0] + " value: " + keyValueStr[1]);
                            }
                            // An empty value, as in "SHOW_GUI=", is skipped with no warning, so
                            // the field keeps its current value.
                            if (!string.IsNullOrEmpty(keyValueStr[1])) {
                                try {
                                    // An unknown key makes Enum.Parse throw ArgumentException, a
                                    // SystemException, which is logged here so one bad line does
                                    // not stop the lines after it.
                                    OnGetOneConfig(keyValueStr[0], keyValueStr[1], fromRemote);
                                }
                                catch (SystemException e) {
                                    Debug.LogError("配置解析失败:" + e.Message);
                                }
                            }
                        }
                        catch {
                            // Catches anything else thrown while handling the line, so parsing
                            // always moves on to the next line.
                            Debug.LogWarning("解析配置失败," + item);
                        }
                    }
                    else {
                        Debug.LogWarning("无效配置," + item);
                    }
                }
            }
        }

        /// <summary>
        /// override 以应对业务需求
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        protected virtual void OnGetOneConfig(string key, string value, bool fromRemote = false) {
            // Enum.Parse is case-sensitive, so keys must match EConfig names exactly; a valid name
            // with no case below is accepted and ignored.
            switch ((EConfig)Enum.Parse(typeof(EConfig), key)) {
                case EConfig.CDN:
                    // Clearing the cached root makes server_asset_root_path rebuild from the new
                    // cdn_url on its next read.
                    this._server_asset_root_path = string.Empty;
                    cdn_url = value;
                    break;
                case EConfig.UPDATE_MODE:
                    // The update mode is taken only from the local file; a remote value is
                    // dropped.
                    if (fromRemote) {
                        break;
                    }
                    // Matching is case-insensitive, so "wifi" and "WIFI" both select Wifi; an
                    // unknown value keeps the current mode.
                    if (value.ToLower() == EUpdateMode.Request.ToString().ToLower()) {
                        assets_update_mode = EUpdateMode.Request;
                    }
                    else if (value.ToLower() == EUpdateMode.Auto.ToString().ToLower()) {
                        assets_update_mode = EUpdateMode.Auto;
                    }
                    else if (value.ToLower() == EUpdateMode.Wifi.ToString().ToLower()) {
                        assets_update_mode = EUpdateMode.Wifi;
                    }
                    else if (value.ToLower() == EUpdateMode.Off.ToString().ToLower()) {
                        assets_update_mode = EUpdateMode.Off;
                    }
                    else {
                        Debug.LogWarning("无效的资源更新模式配置 " + value);
                    }
                    break;
                case EConfig.WWW_SYNC_NUM:
                    // A failed parse sets www_max_num to 0, which the clamp lifts to 10: "5" gives
                    // 10, "250" gives 100, "abc" gives 10.
                    int.TryParse(value, out www_max_num);
                    www_max_num = Mathf.Clamp(www_max_num, 10, 100);
                    break;
                case EConfig.SHOW_LOG:
                    // bool.TryParse accepts only true or false in any letter case; anything else,
                    // such as "yes" or "1", sets the field to false.
                    bool.TryParse(value, out show_log);
                    break;
                case EConfig.SHOW_GUI:
                    bool.TryParse(value, out show_gui);
                    break;
                case EConfig.TIME_SCALE:
                    // Invariant culture makes "0.5" parse the same on devices whose locale uses a
                    // decimal comma; a failed parse falls back to 1, and the value is applied to
                    // Time.timeScale at once.
                    if (!float.TryParse(value, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out time_scale)) {
                        time_scale = 1f;
                    }
                    Time.timeScale = time_scale;
                    break;
                case EConfig.CLEAN_CACHE:
                    // Same parse rule as SHOW_LOG: an unparsable value sets clean_cache to false.
                    bool.TryParse(value, out clean_cache);
                    break;
                case EConfig.FORCE_LANGUAGE:
                    // A language chosen through ChangeLanguage is saved in PlayerPrefs and takes
                    // precedence, so the forced language applies only while no choice has been
                    // saved.
                    if (!PlayerPrefs.HasKey(EPlayerPrefs.Pre_language.ToString())) {
                        // "English" and "english" both select SystemLanguage.English. Setting
                        // currentLanguage here neither raises onLanguageChange nor saves the
                        // choice.
                        if (systemLanguage2StringDict.ContainsValue(value.ToLower())) {
                            string temp_ValueLow = value.ToLower();
                            foreach (var item in systemLanguage2StringDict) {
                                if (item.Value == temp_ValueLow) {
                                    currentLanguage = item.Key;
                                    break;
                                }
                            }
                        }
                        else {
                            currentLanguage = Application.systemLanguage;
                            Debug.LogError("配置的语言 " + value + " 无效");
                        }
                    }
                    break;
                case EConfig.REQUEST_MIN_ASSET_VERSION_INFO:
                    // A new instance is created for each such line, so the last one read, local or
                    // remote, wins.
                    requestMinAssetVersionInfo = ScriptableObject.CreateInstance<VAssetsVersionInfo>();
                    requestMinAssetVersionInfo.supportMinVersionCode = value;
                    break;
            }
        }

        /// <summary>
        /// Raised by ChangeLanguage with the new language, only when the language actually changes.
        /// </summary>
        public event Action<SystemLanguage> onLanguageChange;

        /// <summary>
        /// Does nothing when the target equals the current language. Listeners run before the
        /// choice is saved; once saved, the constructor restores it on later launches and
        /// FORCE_LANGUAGE is ignored.
        /// </summary>
        public void ChangeLanguage(SystemLanguage targetLanguage) {
            if (currentLanguage != targetLanguage) {
                currentLanguage = targetLanguage;
                if (onLanguageChange != null) {
                    onLanguageChange(currentLanguage);
                }
                PlayerPrefs.SetInt(EPlayerPrefs.Pre_language.ToString(), (int)targetLanguage);
            }
        }
    }
}
