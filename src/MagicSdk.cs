/*
 * Bridges the game to native Android SDK classes through Unity's Java interop. Awake caches the
 * current activity and the Java classes only on Android. Everywhere else activity stays null, so
 * public methods do nothing beyond logging and getters return defaults: HasVideo false,
 * GetOnlineParam empty, GetCheckCtrl true. Methods that change the screen post a private
 * underscore method to the activity's UI thread with runOnUiThread, and that method makes the
 * static Java call; value-returning queries call directly.
 */
using UnityEngine;

public class MagicSdk : MagicSingleton<MagicSdk>
{

    AndroidJavaObject activity;
    AndroidJavaClass sdkClass;
    AndroidJavaClass umengClass;
    AndroidJavaClass umengEventClass;
    AndroidJavaClass facebookLikeClass;

    void Awake()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            AndroidJavaClass jcplayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            // activity is the null test used by most public methods below, so it doubles as the
            // running-on-Android flag.
            activity = jcplayer.GetStatic<AndroidJavaObject>("currentActivity");
            sdkClass = new AndroidJavaClass("com.magic.lib.SDKAgent");
            umengClass = new AndroidJavaClass("com.umeng.analytics.game.UMGameAgent");
            umengEventClass = new AndroidJavaClass("com.umeng.analytics.MobclickAgent");
            facebookLikeClass = new AndroidJavaClass("com.magiplay.fblikelib.FBLikeManager");
        }
    }

    /// <summary>
    /// The platform check guards sdkClass, which Awake assigns only on Android.
    /// </summary>
    void SafeCall(string method, params object[] args)
    {
        if (Application.platform == RuntimePlatform.Android)
            sdkClass.CallStatic(method, args);
    }

    T SafeCall<T>(string method, params object[] args)
    {
        if (Application.platform == RuntimePlatform.Android)
            return sdkClass.CallStatic<T>(method, args);
        // Off Android the generic form returns default(T): false for bool, null for string.
        return default(T);
    }

    public void ShowExit()
    {
        if (activity != null)
            activity.Call("runOnUiThread", new AndroidJavaRunnable(_ShowExit));
    }
    /// <summary>
    /// Passes the activity and a newly created Java listener object to showExit; that Java class
    /// must exist in the build or construction fails.
    /// </summary>
    void _ShowExit()
    {
        SafeCall("showExit", activity, new AndroidJavaObject("magic.android.sdk.MSDKExitListener"));
    }

    public void ShowInterstitial()
    {
        if (activity != null)
        {
            activity.Call("runOnUiThread", new AndroidJavaRunnable(_ShowInterstitial));
        }
    }

    void _ShowInterstitial()
    {
        SafeCall("showInterstitial", ST.PAGE_MAIN);
    }

    public void ShowInterstitial(int type)
    {
        if (activity != null)
        {
            // Types 1 and 2 call the native method with true and the type number; any other value
            // uses the plain main-page form.
            switch (type)
            {
                case 1: activity.Call("runOnUiThread", new AndroidJavaRunnable(_ShowInterstitialFirst)); break;
                case 2: activity.Call("runOnUiThread", new AndroidJavaRunnable(_ShowInterstitialSecond)); break;
                default: activity.Call("runOnUiThread", new AndroidJavaRunnable(_ShowInterstitial)); break;
            }
        }
    }
    void _ShowInterstitialFirst()
    {
        SafeCall("showInterstitial", true, 1, ST.PAGE_MAIN);
    }

    void _ShowInterstitialSecond()
    {
        SafeCall("showInterstitial", true, 2, ST.PAGE_MAIN);
    }

    public void BeginShowInterstitial()
    {
        if (activity != null)
            activity.Call("runOnUiThread", new AndroidJavaRunnable(_BeginShowInterstitial));
    }

    void _BeginShowInterstitial()
    {
        // Same native method as _ShowInterstitial, but with the home page name instead of main.
        SafeCall("showInterstitial", ST.PAGE_HOME);
    }

    /// <summary>
    /// Chooses between two parameterless bodies because an AndroidJavaRunnable carries no argument
    /// for the flag.
    /// </summary>
    public void SetHomeShowInterstitial(bool type)
    {
        if (activity != null)
        {
            if (type)
                activity.Call("runOnUiThread", new AndroidJavaRunnable(_SetHomeShowInterstitialOn));
            else
                activity.Call("runOnUiThread", new AndroidJavaRunnable(_SetHomeShowInterstitialOff));
        }
    }

    void _SetHomeShowInterstitialOn()
    {
        SafeCall("setHomeShowInterstitial", true);
    }
    void _SetHomeShowInterstitialOff()
    {
        SafeCall("setHomeShowInterstitial", false);
    }

    public void ShowBanner()
    {
        if (activity != null)
            activity.Call("runOnUiThread", new AndroidJavaRunnable(_ShowBanner));
    }

    void _ShowBanner()
    {
        SafeCall("showBanner", activity);
    }

    /// <summary>
    /// 显示顶部banner广告
    /// </summary>
    public void ShowBannerTop()
    {
        if (activity != null)
            activity.Call("runOnUiThread", new AndroidJavaRunnable(_ShowBannerTop));
    }
    void _ShowBannerTop()
    {
        // Differs from _ShowBanner only by the extra argument 48.
        SafeCall("showBanner", activity, 48);
    }
    public void HideBanner()
    {
        if (activity != null)
            activity.Call("runOnUiThread", new AndroidJavaRunnable(_HideBanner));
    }

    void _HideBanner()
    {
        SafeCall("hideBanner", activity);
    }

    public void ShowVideo()
    {
        if (activity != null)
            activity.Call("runOnUiThread", new AndroidJavaRunnable(_ShowVideo));
    }

    void _ShowVideo()
    {
        SafeCall("showVideo", ST.PAGE_MAIN);
    }


    public bool HasVideo()
    {
        bool hasVideo = false;

        // Queried directly rather than through runOnUiThread because the answer is needed
        // synchronously.
        if (activity != null)
            hasVideo = SafeCall<bool>("hasVideo", ST.PAGE_MAIN);
        return hasVideo;
    }

    public string GetOnlineParam(string key)
    {
        if (activity != null)
            return SafeCall<string>("getOnlineParam", key);
        return string.Empty;
    }

    public bool GetCheckCtrl()
    {
        // Starts true so that, without an activity, the result is true, and ShowRateBoard then
        // never asks for the system star panel.
        bool blSCtrl = true;
        if(activity != null)
        {
            blSCtrl = SafeCall<bool>("getCheckCtrl");
        }
        Debug.Log("<color=red>getCheckCtrl = " + blSCtrl + "</color>");
        return blSCtrl;
    }

    public void Exit()
    {
        if (activity != null)
            activity.Call("runOnUiThread", new AndroidJavaRunnable(_Exit));
    }

    void _Exit()
    {
        SafeCall("exit", activity);
    }

    public void AdjustEvent(string eventName)
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            // Builds a Java event object from the token and passes it to the static trackEvent
            // call; this is guarded only by the platform check, not by activity.
            AndroidJavaObject aje = new AndroidJavaObject("com.adjust.sdk.AdjustEvent", eventName);
            AndroidJavaClass aja = new AndroidJavaClass("com.adjust.sdk.Adjust");
            if (aja != null)
            { aja.CallStatic("trackEvent", aje); Debug.Log("Adjust统计事件ID ： " + eventName + " , 发送成功！"); }
           
            
        }
    }

    public bool IsDevAdOn()
    {
        return false;
    }
    public void DevAdClick()
    {
    }

    /// <summary>
    /// 与友盟结算相关接口 
    /// </summary>
    void UmengSafeCall(string method, params object[] args)
    {
        // Same pattern as SafeCall but against umengClass, for level and payment tracking.
        if (Application.platform == RuntimePlatform.Android)
            umengClass.CallStatic(method, args);
    }

    T UmengSafeCall<T>(string method, params object[] args)
    {
        if (Application.platform == RuntimePlatform.Android)
            return umengClass.CallStatic<T>(method, args);
        return default(T);
    }

    public void startLevel(string EventId)
    {
        Debug.Log("<color=yellow>startLevel" + EventId + "</color>");
        UmengSafeCall("startLevel", EventId);
    }

    public void finishLevel(string EventId)
    {
        Debug.Log("<color=yellow>finishLevel" + EventId + "</color>");
        UmengSafeCall("finishLevel", EventId);
    }

    public void failLevel(string EventId)
    {
        Debug.Log("<color=yellow>failLevel" + EventId + " </color>");
        UmengSafeCall("failLevel", EventId);
    }

    /// <summary>
    /// 虚拟币消费统计接口。 
    /// money：        需要消费的money余额
    /// gameMoney：    在游戏中能获得多少虚拟币
    /// number：      统计数据丢失，不是玩家丢失
    /// itemID：       任意虚拟物品，只要对游戏产生平衡的都行。
    /// source：      标识是谁触发
    /// </summary>
    public void UMAnalayzForPaySuccess(double money, string itemID, int number, double gameMoney, int source = 1)
    {
        Debug.Log("<color=yellow>money =" + money + ",itemID = " + itemID + ",number = " + number + ",gameMoney = " + gameMoney + ",source = " + source + " </color>");
        // Arguments are forwarded in this exact order, which must match the native pay method's
        // parameter list; source defaults to 1.
        UmengSafeCall("pay", money, itemID, number, gameMoney, source);
    }

    /// <summary>
    /// 自定义事件统计接口
    /// </summary>
    void UmengEventSafeCall(string method, params object[] args)
    {
        if (Application.platform == RuntimePlatform.Android)
            umengEventClass.CallStatic(method, args);
    }

    T UmengEventSafeCall<T>(string method, params object[] args)
    {
        if (Application.platform == RuntimePlatform.Android)
            return umengEventClass.CallStatic<T>(method, args);
        return default(T);
    }

    public void onEvent(string eventId, string param)
    {
        Debug.Log("<color=yellow>onEvent : " + eventId + "  |  " + param + "</color>");
        // Checks both the class and activity, since the native call takes the activity as its
        // first argument.
        if (umengEventClass != null && activity != null)
        {
            UmengEventSafeCall("onEvent", activity, eventId, param);
        }
    }

    public void onEvent(string eventId)
    {
        Debug.Log("<color=yellow>onEvent : " + eventId + "</color>");
        if (umengEventClass != null && activity != null)
            UmengEventSafeCall("onEvent", activity, eventId);
    }

    void FacebookLikeSafeCall(string method, params object[] args)
    {
        if (Application.platform == RuntimePlatform.Android)
            facebookLikeClass.CallStatic(method, args);
    }

    public void OpenFacebook(string url)
    {

        // Does nothing unless both the class and activity were set in Awake; the activity and url
        // go to the native openFacebook call.
        if (facebookLikeClass != null && activity != null)
        {
            FacebookLikeSafeCall("openFacebook", activity,url);
        }
    }
}
