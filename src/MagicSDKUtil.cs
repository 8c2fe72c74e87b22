/*
 * Turns remotely configured parameters into decisions about when to show interstitials, banners, a
 * rating prompt and promotional icons, and wraps the MagicSdk singleton so callers can use static
 * methods. Each decision method first fetches a grouped parameter string with MagicGetOnlineParam,
 * then pulls single values out of it with ParseUMengOnlineConfig, which reads text of the form
 * {key=value}{key=value}. A missing group or key yields an empty string, which the decision
 * methods treat as do nothing, false or -1. Off Android the wrapped calls return empty or default
 * values, so every decision method exits early there.
 */
using UnityEngine;

public static class MagicSDKUtil
{
    //-----------------------  UMENG  -------------------------
    /// <summary>
    /// 运营控制广告
    /// </summary>
    public const string IN_GAME_OPTS = "in_game_opts";
    public const string IN_GAME_URL = "in_game_url";
    public const string GUIDE_ICON_URL_HOME = "guide_icon_url_home";
    public const string GUIDE_ICON_URL_RESULT = "guide_icon_url_result";
    public const string FB_EVENT_ICON_URL = "FB_event_icon_url";
    /// <summary>
    /// 实现交叉广告的关键
    /// </summary>
    public const string IN_APP_OPTS = "in_app_opts";
    /// <summary>
    /// RATE_POP and RATE_POP_TYPE are read from the IN_APP_OPTS group by ShowRateBoard; the icon
    /// switch and type keys below are read by GetInfo2HomeIcon and GetInfo2OverIcon.
    /// </summary>
    public const string RATE_POP = "rate_pop";
    public const string RATE_POP_TYPE = "rate_pop_type";
    public const string GUIDE_ICON_SWT = "guide_icon_swt";
    public const string RESULT_ICON_SWT = "result_icon_swt";
    public const string GUIDE_ICON_TYPE = "guide_icon_type";
    public const string FB_EVENT_ICON_SWT = "FB_event_icon_swt";
    /// <summary>
    /// 控制广告
    /// </summary>
    public const string IN_APP_AD_OPTS = "in_app_ad_opts";
    /// <summary>
    /// Keys looked up inside the IN_APP_AD_OPTS group: the *_START values gate by play count, and
    /// the AD_* values choose how often or whether the ad shows.
    /// </summary>
    public const string INTERSTITIAL_START = "interstitial_start";
    public const string AD_INTERSTITIAL = "ad_interstitial";
    public const string BANNER_START = "banner_start";
    public const string AD_BANNER = "ad_banner";
    //adjust
    public const string IN_APP_ADJUST_OPTS = "in_app_adjust_opts";
    public const string EVENT_IDS = "event_ids";
    public const string EVENT_1_OPTS = "event1_opts";
    public const string EVENT_2_OPTS = "event2_opts";
    public const string EVENT_3_OPTS = "event3_opts";

    #region 统一SDK的调用方法

    //--------------  Umeng online shit  ------------
    public static string MagicGetOnlineParam(string str)
    {
        // Returns the whole grouped parameter text for a key, empty off Android; callers split it
        // with ParseUMengOnlineConfig.
        return MagicSdk.Instance.GetOnlineParam(str);
    }
    //----------------  Ad  -----------------
    public static bool MagicHasVideo()
    {
        return MagicSdk.Instance.HasVideo();
    }

    public static void MagicShowVideo()
    {
        MagicSdk.Instance.ShowVideo();
    }

    public static void MagicShowInterstitial()
    {
        MagicSdk.Instance.ShowInterstitial();
    }

    public static void MagicShowInterstitial(int type)
    {
        // Types 1 and 2 pick native variants; any other value falls back to the plain
        // interstitial, as MagicSdk.ShowInterstitial(int) shows.
        MagicSdk.Instance.ShowInterstitial(type);
    }

    /// <summary>
    /// 显示BannerAD
    /// </summary>
    /// <param name="type">0-底部，1-顶部</param>
    public static void MagicShowBanner(int type)
    {
        // Only 1 selects the top banner; 0 and every other value show the default banner.
        if (type == 1)
        {
            MagicSdk.Instance.ShowBannerTop();
        }
        else if (type == 0)
        {
            MagicSdk.Instance.ShowBanner();

        }
        else
        {
            MagicSdk.Instance.ShowBanner();
        }
    }
    /// <summary>
    /// 设置入口插屏显示 true：显示  false：隐藏
    /// </summary>
    public static void MagicSetShowHomeAD(bool need2show)
    {
        MagicSdk.Instance.SetHomeShowInterstitial(need2show);
    }

    public static void MagicHideBanner()
    {
        MagicSdk.Instance.HideBanner();
    }

    public static void MagicShowExit()
    {
        MagicSdk.Instance.ShowExit();
    }

    //-----------------------------  Umeng about lib  ---------------------------
    public static void MagicOnEvent(string firstStr)
    {
        MagicSdk.Instance.onEvent(firstStr);
    }

    public static void MagicOnEvent(string firstStr, string secondStr)
    {
        MagicSdk.Instance.onEvent(firstStr, secondStr);
    }

    public static void MagicStartLevel(string level)
    {
        MagicSdk.Instance.startLevel(level);
    }

    public static void MagicFinishLevel(string level)
    {
        MagicSdk.Instance.finishLevel(level);
    }

    public static void MagicFailLevel(string level)
    {
        MagicSdk.Instance.failLevel(level);
    }

    public static void MagicUMAnalayzForPaySuccess(double money, string itemID, int number, double gameMoney, int source = 1)
    {
        MagicSdk.Instance.UMAnalayzForPaySuccess(money, itemID, number, gameMoney, source);
    }

    public static void MagicADjustEvent(string eventStr)
    {
        MagicSdk.Instance.AdjustEvent(eventStr);
    }

    /// <summary>
    /// 获取是否跳转商店开关
    /// </summary>
    public static bool MagicGetCheckCtrl()
    {
        return MagicSdk.Instance.GetCheckCtrl();
    }

    /// <summary>
    /// 跳转Facebook页面
    /// </summary>
    public static void OpenFaceboolURL(string url)
    {
        MagicSdk.Instance.OpenFacebook(url);
    }
    #endregion


    #region 显示插屏广告

    /// <summary>
    /// 通用插屏调取
    /// </summary>
    /// <param name="playTrack">起量key in_app_ad_opts bannerStart interstitial_start</param>
    /// <param name="isShowOrRate">是否显示Rate面板</param>
    /// <param name="type">插屏0-底部插屏，1-顶部插屏</param>
    public static void ShowInterstialAD(int playTrack, bool isShowOrRate, int type = 0)
    {
        // Order matters: the start gate is checked before the interval value, so a play count
        // below interstitial_start never reaches the random or modulo test. Example:
        // interstitial_start 3 with playTrack 2 returns at once; a start of 0 with isShowOrRate
        // false always returns.
        int interstitialStart = -1;
        string onlineParams = MagicSDKUtil.MagicGetOnlineParam(IN_APP_AD_OPTS);//先获取大的umeng信息字段
        Debug.Log("onlineParams = " + onlineParams + ",isShowOrRate = " + isShowOrRate + ",playTrack = " + playTrack + ",type = " + type);

        string str_interstitial_start = ParseUMengOnlineConfig(onlineParams, INTERSTITIAL_START);//获取运营后台配置的字段
        if (!string.IsNullOrEmpty(str_interstitial_start))
        {
            // interstitial_start must be integer text for int.Parse, unlike the interval value
            // below, which may be fractional.
            interstitialStart = int.Parse(str_interstitial_start);
            Debug.Log("interstitial_start = " + interstitialStart);
            if ((interstitialStart == 0 && isShowOrRate == false) || (interstitialStart > playTrack))
            {
                //不满足触发条件，直接退出
                return;
            }
        }

        string str_interstitial_number = ParseUMengOnlineConfig(onlineParams, AD_INTERSTITIAL);//获取运营后台配置的字段，控制广告显示间隔
        Debug.Log("AD_INTERSTITIAL = " + str_interstitial_number);

        if (string.IsNullOrEmpty(str_interstitial_number))
        {
            return;
        }
        double interStitialNumber = 0.0;
        // InvariantCulture makes a decimal point parse the same on every device locale, so 0.5 is
        // not misread where a comma is the decimal separator.
        interStitialNumber = System.Convert.ToDouble(str_interstitial_number, System.Globalization.CultureInfo.InvariantCulture);
        Debug.Log("AD_INTERSTITIAL number = " + interStitialNumber);

        // The interval has two meanings. Below 1 it is a probability: 0.3 shows the ad when a roll
        // in [0,1] lands at or under 0.3, about 30% of calls, while zero or negative values never
        // show. At 1 or more it is a period rounded up: 2.5 becomes 3, so playTrack 3, 6 and 9
        // show and 7 does not, and playTrack 0 also shows. The divisor is at least 1, so the
        // modulo never divides by zero.
        if (interStitialNumber != 0)
        {
            if (interStitialNumber < 1)
            {
                if (Random.Range(0.0f, 1.0f) <= interStitialNumber)
                {
                    MagicShowInterstitial(type);
                }
            }
            else
            {
                if (playTrack % Mathf.CeilToInt((float)interStitialNumber) == 0)
                {
                    MagicShowInterstitial(type);

                }
            }

        }

    }
    /// <summary>
    /// Same gating as the overload above, still using interstitial_start from the same group, but
    /// the interval is read from paramsKey so different call sites can have their own frequency.
    /// </summary>
    public static void ShowInterstialAD(string paramsKey, int playTrack, bool isShowOrRate, int type = 0)
    {
        int interstitialStart = -1;
        string onlineParams = MagicSDKUtil.MagicGetOnlineParam(IN_APP_AD_OPTS);//先获取大的umeng信息字段
        Debug.Log("onlineParams = " + onlineParams + ",isShowOrRate = " + isShowOrRate + ",playTrack = " + playTrack + ",type = " + type);

        string str_interstitial_start = ParseUMengOnlineConfig(onlineParams, INTERSTITIAL_START);//获取运营后台配置的字段
        if (!string.IsNullOrEmpty(str_interstitial_start))
        {
            interstitialStart = int.Parse(str_interstitial_start);
            Debug.Log("interstitial_start = " + interstitialStart);
            if ((interstitialStart == 0 && isShowOrRate == false) || (interstitialStart > playTrack))
            {
                //不满足触发条件，直接退出
                return;
            }
        }

        string str_interstitial_number = ParseUMengOnlineConfig(onlineParams, paramsKey);//获取运营后台配置的字段，控制广告显示间隔
        Debug.Log(paramsKey + " = " + str_interstitial_number);

        if (string.IsNullOrEmpty(str_interstitial_number))
        {
            return;
        }
        double interStitialNumber = 0.0;
        interStitialNumber = System.Convert.ToDouble(str_interstitial_number, System.Globalization.CultureInfo.InvariantCulture);
        Debug.Log(paramsKey + " number = " + interStitialNumber);

        if (interStitialNumber != 0)
        {
            if (interStitialNumber < 1)
            {
                if (Random.Range(0.0f, 1.0f) <= interStitialNumber)
                {
                    MagicShowInterstitial(type);
                }
            }
            else
            {
                if (playTrack % Mathf.CeilToInt((float)interStitialNumber) == 0)
                {
                    MagicShowInterstitial(type);

                }
            }

        }

    }




    #endregion
    #region 显示BannerAD


    /// <summary>
    /// 通用显示Banner调用方法
    /// </summary>
    /// <param name="playTrack">连接起量字段 bannerStart interstitial_start in_app_ad_opts</param>
    /// <param name="isShowOrRate">是否需要分享面板</param>
    /// <param name="bannerType">Banner类型 0-底部 1-顶部</param>
    public static void ShowBannerAD(int playTrack, bool isShowOrRate, int bannerType = 0)
    {
        // Banner decision: banner_start gates by play count exactly as for interstitials, then
        // ad_banner is read as an integer mode rather than a frequency.
        string onlineParams = MagicSDKUtil.MagicGetOnlineParam(MagicSDKUtil.IN_APP_AD_OPTS);//先获取大的umeng信息字段
        Debug.Log("isShowOrRate = " + isShowOrRate);
        Debug.Log("onlineParams = " + onlineParams);
        int bannerStart = -1;
        string str_banner_start = MagicSDKUtil.ParseUMengOnlineConfig(onlineParams, MagicSDKUtil.BANNER_START);//获取运营后台配置的字段
        if (!string.IsNullOrEmpty(str_banner_start))
        {
            bannerStart = int.Parse(str_banner_start);
            Debug.Log("bannerStart = " + bannerStart);
            if ((bannerStart == 0 && isShowOrRate == false) || (bannerStart > playTrack))
            {
                //不满足触发条件，直接退出
                return;
            }
        }
        string str_banner_number = MagicSDKUtil.ParseUMengOnlineConfig(onlineParams, MagicSDKUtil.AD_BANNER);//获取运营后台配置的字段，控制广告显示间隔
        Debug.Log("AD_BANNER =" + str_banner_number);
        if (string.IsNullOrEmpty(str_banner_number))
        {
            return;
        }

        // bannerStart is reused to hold the mode; the start value is no longer needed past this
        // point.
        bannerStart = System.Convert.ToInt32(str_banner_number);
        Debug.Log("AD_BANNER number =" + bannerStart);

        // Mode 0 hides the banner. Mode 2 shows it only when isShowOrRate is true and otherwise
        // leaves it untouched. Modes 1, 3 and any other number show it at the requested position.
        switch (bannerStart)
        {
            case 0:
                MagicSDKUtil.MagicHideBanner();
                break;
            case 1:
                MagicSDKUtil.MagicShowBanner(bannerType);
                break;
            case 2:
                if (isShowOrRate)
                {
                    MagicSDKUtil.MagicShowBanner(bannerType);
                }
                break;
            case 3:
                MagicSDKUtil.MagicShowBanner(bannerType);
                break;
            default:
                MagicSDKUtil.MagicShowBanner(bannerType);
                break;
        }
    }

    /// <summary>
    /// Same as the overload above except the mode is read from paramsKey instead of ad_banner; the
    /// start gate still uses banner_start.
    /// </summary>
    public static void ShowBannerAD(string paramsKey, int playTrack, bool isShowOrRate, int bannerType = 0)
    {
        string onlineParams = MagicSDKUtil.MagicGetOnlineParam(MagicSDKUtil.IN_APP_AD_OPTS);//先获取大的umeng信息字段
        Debug.Log("DataRecord.IsShowRateBoard = " + isShowOrRate);
        Debug.Log("onlineParams = " + onlineParams);
        int bannerStart = -1;
        string str_banner_start = MagicSDKUtil.ParseUMengOnlineConfig(onlineParams, MagicSDKUtil.BANNER_START);//获取运营后台配置的字段
        if (!string.IsNullOrEmpty(str_banner_start))
        {
            bannerStart = int.Parse(str_banner_start);
            Debug.Log("bannerStart = " + bannerStart);
            if ((bannerStart == 0 && isShowOrRate == false) || (bannerStart > playTrack))
            {
                //不满足触发条件，直接退出
                return;
            }
        }
        string str_banner_number = MagicSDKUtil.ParseUMengOnlineConfig(onlineParams, paramsKey);//获取运营后台配置的字段，控制广告显示间隔
        Debug.Log("AD_BANNER =" + str_banner_number);
        if (string.IsNullOrEmpty(str_banner_number))
        {
            return;
        }

        bannerStart = System.Convert.ToInt32(str_banner_number);
        Debug.Log("AD_BANNER number =" + bannerStart);

        switch (bannerStart)
        {
            case 0:
                MagicSDKUtil.MagicHideBanner();
                break;
            case 1:
                MagicSDKUtil.MagicShowBanner(bannerType);
                break;
            case 2:
                if (isShowOrRate)
                {
                    MagicSDKUtil.MagicShowBanner(bannerType);
                }
                break;
            case 3:
                MagicSDKUtil.MagicShowBanner(bannerType);
                break;
            default:
                MagicSDKUtil.MagicShowBanner(bannerType);
                break;
        }
    }

    #endregion


    #region 显示RateBoard

    /// <summary>
    /// 显示分享面板
    /// </summary>
    /// <param name="playTrack">起量开关内容，连接</param>
    /// <param name="isShowOrRate">是否需要显示分享面板</param>
    /// <param name="isShow5StarPanel">是否显示系统5星评分面板</param>
    /// <returns>返回true时，弹出Rate框，否则继续触发普通广告</returns>
    public static bool ShowRateBoard(int playTrack, bool isShowOrRate, out bool isShow5StarPanel)
    {
        // The out value is set first so every return path leaves it defined.
        isShow5StarPanel = false;
        if (isShowOrRate == true)
        {
            // When isShowOrRate is already true the board is not offered, and the caller goes on
            // to its normal ad.
            return false;
        }
        var onlineParams = MagicSDKUtil.MagicGetOnlineParam(MagicSDKUtil.IN_APP_OPTS);
        string str_rate_pop = MagicSDKUtil.ParseUMengOnlineConfig(onlineParams, MagicSDKUtil.RATE_POP);
        if (string.IsNullOrEmpty(str_rate_pop))
        {
            return false;
        }
        int rate_pop = System.Convert.ToInt32(str_rate_pop);
        // rate_pop is a play-count threshold, with 0 meaning off: with rate_pop 5, playTrack 4
        // returns false and 5 or more returns true.
        if (rate_pop != 0 && playTrack >= rate_pop)
        {
            string rate_pop_type = MagicSDKUtil.ParseUMengOnlineConfig(onlineParams, MagicSDKUtil.RATE_POP_TYPE);
            // An absent rate_pop_type yields the empty string and counts as type 0.
            int popType = string.IsNullOrEmpty(rate_pop_type) ? 0 : System.Convert.ToInt32(rate_pop_type);
            // Only type 1 may request the system star panel, and only when GetCheckCtrl is false;
            // off Android GetCheckCtrl returns true, so the flag stays false there.
            if (popType == 1)
            {
                if (MagicSDKUtil.MagicGetCheckCtrl() == false)
                {
                    isShow5StarPanel = true;
                }
                else
                {
                    isShow5StarPanel = false;
                }
            }
            else
            {
                isShow5StarPanel = false;
            }


            return true;
        }

        return false;
    }

    #endregion

    /// <summary>
    /// 入口推荐icon
    /// </summary>
    public static int GetInfo2HomeIcon()
    {
        // Returns the configured icon type when guide_icon_swt is 1 or more, else -1; -1 also
        // covers a missing switch or type.
        var onlineParams = MagicSDKUtil.MagicGetOnlineParam(MagicSDKUtil.IN_APP_OPTS);
        string str_guide_icon_swt = MagicSDKUtil.ParseUMengOnlineConfig(onlineParams, MagicSDKUtil.GUIDE_ICON_SWT);

        if (string.IsNullOrEmpty(str_guide_icon_swt))
        {
            return -1;
        }
        int guide_icon_swt = System.Convert.ToInt32(str_guide_icon_swt);
        if (guide_icon_swt >= 1)
        {
            string str_guide_icon_type = MagicSDKUtil.ParseUMengOnlineConfig(onlineParams, MagicSDKUtil.GUIDE_ICON_TYPE);
            if (string.IsNullOrEmpty(str_guide_icon_type))
            {
                return -1;
            }
            return System.Convert.ToInt32(str_guide_icon_type);
        }
        return -1;
    }

    /// <summary>
    /// Same as GetInfo2HomeIcon but switched by result_icon_swt; the returned type still comes from
    /// guide_icon_type, so both screens share one icon type.
    /// </summary>
    public static int GetInfo2OverIcon()
    {
        var onlineParams = MagicSDKUtil.MagicGetOnlineParam(MagicSDKUtil.IN_APP_OPTS);
        string str_result_icon_swt = MagicSDKUtil.ParseUMengOnlineConfig(onlineParams, MagicSDKUtil.RESULT_ICON_SWT);
        if (string.IsNullOrEmpty(str_result_icon_swt))
        {
            return -1;
        }
        int result_icon_swt = System.Convert.ToInt32(str_result_icon_swt);
        if (result_icon_swt >= 1)
        {
            string str_guide_icon_type = MagicSDKUtil.ParseUMengOnlineConfig(onlineParams, MagicSDKUtil.GUIDE_ICON_TYPE);
            if (string.IsNullOrEmpty(str_guide_icon_type))
            {
                return -1;
            }

            return System.Convert.ToInt32(str_guide_icon_type);
        }
        return -1;
    }

    /// <summary>
    /// 跳转App Store
    /// </summary>
    public static void OpenAppStoreURL()
    {
        // The store link is built from the running app's package identifier, so it points at this
        // app's own listing.
        Application.OpenURL("https://play.google.com/store/apps/details?id=" + Application.identifier);
    }

    /// <summary>
    /// 发送email
    /// </summary>
    public static void SendEmailToUS()
    {
        var str_email_about_us = "support@mailhost.example";
        // The subject carries the product name plus version, device model and OS text from
        // MyPhoneInfo, so support mail arrives with device details filled in.
        var body = MyEscapeURL(Application.productName + "(" + MyPhoneInfo() + ")");
        var body2 = MyEscapeURL("Please write down your idea\nThanks! ");
        Application.OpenURL("mailto:" + str_email_about_us + "?subject=" + body + "&body=" + body2);
    }


    //------------------------------ Help Function --------------------
    static string MyEscapeURL(string url)
    {
        return WWW.EscapeURL(url).Replace("+", "%20");
    }

    static string MyPhoneInfo()
    {
        string OSVersion = SystemInfo.operatingSystem;
        string AppVersion = Application.version;
        string DeviceModel = SystemInfo.deviceModel;
        // App version, device model and OS are joined by " ,".
        string info = AppVersion + " ," + DeviceModel + " ," + OSVersion;
        return info;
    }

    /// <summary>
    /// Scans the text once with two flags: equalSignStart is true inside braces, and equalSign is
    /// true after the first '=' in a block. Spaces, tabs and newlines are dropped, characters
    /// outside braces are ignored, and a later '=' in the same block becomes part of the value. On
    /// each '}' the gathered key is compared with keyStr and its value returned on a match;
    /// otherwise both are cleared for the next block. Example: "{a = 1}{b=2}" with key b returns
    /// "2".
    /// </summary>
    public static string ParseUMengOnlineConfig(string str, string keyStr)
    {
        if (!string.IsNullOrEmpty(str) && !string.IsNullOrEmpty(keyStr))
        {
            int length = str.Length;
            string tempKeyString = string.Empty;
            string tempDataString = string.Empty;
            bool equalSign = false;
            bool equalSignStart = false;
            for (int i = 0; i < length; i++)
            {
                //跳过特使符号
                bool validStuff = (str[i] != ' ' && str[i] != '\n' && str[i] != '\t');
                if (str[i] == '{')
                {
                    equalSignStart = true;
                }
                else if (str[i] == '}')
                {
                    equalSignStart = false;
                    equalSign = false;
                    // The first matching block wins; text after it is not read.
                    if (string.Compare(keyStr, tempKeyString) == 0)
                    {
                        return tempDataString;
                    }
                    tempKeyString = string.Empty;
                    tempDataString = string.Empty;
                }
                else if (str[i] == '=' && equalSignStart && !equalSign)
                {
                    equalSign = true;
                }
                else if (validStuff && !equalSign && equalSignStart)
                {
                    tempKeyString += str[i];
                }
                else if (equalSign && validStuff)
                {
                    tempDataString += str[i];
                }
            }
        }
        else
        {
            Debug.Log("Maybe UMengOnlineConfigSTR is unable !");
        }
        Debug.Log("Can Get " + keyStr + " OnlineSTR");
        // An empty string is the only not-found signal, whether the key is missing, the input is
        // empty or the last block is never closed by '}'.
        return string.Empty;
    }
}
