/*
 * Holds the string constants shared between game code and the native ad messages: ad types,
 * message types and page names.
 */
using UnityEngine;



public class ST
{
    // 广告类型.
    public const string TYPE_INTERSTITIAL = "interstitial";
    /// <summary>
    /// GetSDKMessage compares the ad field with TYPE_VIDEO, and joins ad type and message type into
    /// keys such as video_onRewarded or interstitial_onAdClosed to find its callback.
    /// </summary>
    public const string TYPE_VIDEO = "video";

    // message type，上报数据类型
    public const string MT_onAdError = "onAdError";         // 广告有加载或者展示错误
    public const string MT_onAdClosed = "onAdClosed";      // 广告关闭
    public const string MT_onRewarded = "onRewarded";        // 获得视频奖励

    // 广告页面
    public const string PAGE_GIFT = "gift";            // 宝箱界面
    public const string PAGE_HOME = "home";            // 游戏开始界面
    /// <summary>
    /// PAGE_MAIN and PAGE_HOME are the page names MagicSdk passes when showing interstitials and
    /// videos.
    /// </summary>
    public const string PAGE_MAIN = "main";          // 游戏主要界面
    public const string PAGE_SUCCESS = "success";         // 游戏胜利界面
    public const string PAGE_FAIL = "failed";          // 游戏失败界面
    public const string PAGE_PAUSE = "pause";         // 游戏暂停界面
    public const string PAGE_EXIT = "exit";        // 退出游戏界面
    public const string PAGE_LOADING = "loading";         // 游戏加载界面
    public const string PAGE_OTHER = "other";          // 其他界面
    public const string PAGE_PASS = "pass";     // 积分墙界面
    public const string PAGE_SWITCHIN = "switchin";            // 应用切换到前台时弹出广告
    public const string PAGE_APPOUT = "appout";         // 应用切换到后台时弹出广告
}
