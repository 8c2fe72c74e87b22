/*
 * Receives ad and exit notifications as comma-separated strings and runs the game actions
 * registered for them. The setters store one action per key in _dict2ADCallBack, named as ad type,
 * underscore, event name. GetSDKMessage builds the same key from an incoming message, runs the
 * stored action once and clears it. For video, a reward and a close cancel each other, so only one
 * of the two actions runs per ad.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MagicAndroidSDK : MagicSingleton<MagicAndroidSDK>
{
    /// <summary>
    /// Holds at most three keys: video_onRewarded, video_onAdClosed and interstitial_onAdClosed. A
    /// null value means nothing is pending for that event.
    /// </summary>
    private Dictionary<string, Action> _dict2ADCallBack = new Dictionary<string, Action>();
    void Start()
    {
        // Keeps this object alive across scene loads so the pending callbacks in the dictionary
        // are not lost.
        DontDestroyOnLoad(gameObject);
    }
    /// <summary>
    /// 设置视频广告结束回掉  存储视频废除显示与奖励回掉到同一个字段
    /// </summary>
    /// <param name="rewardedAction">奖励方法</param>
    /// <param name="closedAciton">视频显示结束方法</param>
    public void SetVideoCallBack(Action rewardedAction, Action closedAciton)
    {
        // Each setter replaces rather than adds: the value is reset to null before +=, so
        // registering twice leaves only the newest action, and null += action simply yields
        // action.
        string rewardKey = "video_onRewarded";
        if (!_dict2ADCallBack.ContainsKey(rewardKey))
        {
            _dict2ADCallBack.Add(rewardKey, null);
            _dict2ADCallBack[rewardKey] += rewardedAction;
        }
        else
        {
            _dict2ADCallBack[rewardKey] = null;
            _dict2ADCallBack[rewardKey] += rewardedAction;
        }

        string closedKey = "video_onAdClosed";
        if (!_dict2ADCallBack.ContainsKey(closedKey))
        {
            _dict2ADCallBack.Add(closedKey, null);
            _dict2ADCallBack[closedKey] += closedAciton;
        }
        else
        {
            _dict2ADCallBack[closedKey] = null;
            _dict2ADCallBack[closedKey] += closedAciton;
        }
    }


    /// <summary>
    /// 设置插屏广告关闭后回掉，关闭后不一定有奖励
    /// </summary>
    public void SetIntertialADClosedCallback(Action action)
    {
        string closedKey = "interstitial_onAdClosed";
        if (!_dict2ADCallBack.ContainsKey(closedKey))
        {
            _dict2ADCallBack.Add(closedKey, null);
            _dict2ADCallBack[closedKey] += action;
        }
        else
        {
            _dict2ADCallBack[closedKey] = null;
            _dict2ADCallBack[closedKey] += action;
        }
    }
    /// <summary>
    /// 信息分发
    /// </summary>
    public void GetSDKMessage(string str)
    {
        // The message must carry at least three comma-separated fields: event name, ad type, then
        // a field that is only logged. For example "onRewarded,video,1" gives the key
        // video_onRewarded.
        string[] sArray = str.Split(',');
        string type = sArray[0];
        string ad = sArray[1];
        string cir = sArray[2];

        string method = ad + "_" + type;

        if (_dict2ADCallBack.ContainsKey(method))
        {
            if (ad == ST.TYPE_VIDEO)
            {
                //视频  处理奖励和关闭
                if (method == "video_onRewarded")
                {
                    if (_dict2ADCallBack[method] != null)
                    {
                        // Running the reward also clears the close action, so a close message that
                        // follows for the same ad finds null and does nothing.
                        _dict2ADCallBack[method]();
                        _dict2ADCallBack[method] = null;
                        _dict2ADCallBack["video_onAdClosed"] = null;
                        Debug.Log("广告视频回调，取消Close操作");
                    }

                }
                else if (method == "video_onAdClosed")
                {

                    if (_dict2ADCallBack[method] != null)
                    {
                        // Closing first clears the reward, so a late reward message for this ad is
                        // ignored.
                        _dict2ADCallBack[method]();
                        _dict2ADCallBack[method] = null;
                        _dict2ADCallBack["video_onRewarded"] = null;
                        Debug.Log("广告视频回调，取消Reward操作");
                    }
                }

            }
            else
            {
                //插屏广告  入口广告执行此方法
                if (_dict2ADCallBack[method] != null)
                {
                    // Interstitial actions are one-shot: they are cleared after running and must
                    // be registered again before the next ad.
                    _dict2ADCallBack[method]();
                    _dict2ADCallBack[method] = null;
                }

            }

        }
        Debug.Log("广告回调" + type + "," + ad + "," + cir);
    }

    /// <summary>
    /// 退出游戏回调
    /// </summary>
    public void GetExitListenerCallBack(string str)
    {
        if (str == "onExit")
        {
            // Only the exact text onExit triggers the shutdown call; any other value is just
            // logged.
            MagicSdk.Instance.Exit();
        }
        Debug.Log("退出回调 ： " + str);
    }

    /// <summary>
    /// 欧盟监听回调
    /// </summary>
    public void GetGDRPListenerCallBack(string str)
    {
        Debug.Log("欧盟监听回调 ： " + str);
    }

}
