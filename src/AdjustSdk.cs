/*
 * Tracks the daily login streak and daily play time in PlayerPrefs, and reports one
 * online-configured Adjust event when the streak passes a configured threshold. Create reads the
 * event ids and three option arrays from the online parameter. It then compares today with the
 * stored last-login date to extend or break the streak, resets play time, and calls
 * SendADjustEvent. CalculateDayPlayTime adds elapsed seconds to the daily total, which the next
 * day's Create checks. Sent ids are kept in a comma-joined record so an id is never reported
 * twice.
 */
using System;
using System.Text;
using XFramework;
using UnityEngine;

public class AdjustSdk : XSingleton<AdjustSdk>
{

    /// <summary>
    /// Set only at the end of Create; the early return for missing event ids leaves it false, so a
    /// later Create parses the config again.
    /// </summary>
    private bool _isInitFinish = false;
    private string[] event_ids;
    /// <summary>
    /// Each options array uses index 0 as the streak-day threshold and index 2 as the required play
    /// seconds; it is null when its config entry is empty.
    /// </summary>
    private int[] eventOpts_1;
    private int[] eventOpts_2;
    private int[] eventOpts_3;
    /// <summary>
    /// Start of the play span being measured; both Create and CalculateDayPlayTime reset it to now.
    /// </summary>
    private DateTime _playStartTime;
    protected AdjustSdk()
    {
        _playStartTime = DateTime.Now;
    }



    /// <summary>
    /// With no stored key this returns now, so the first launch compares as the same day (result
    /// 0).
    /// </summary>
    private System.DateTime ADjustLastLoginTime
    {
        get
        {
            if (!PlayerPrefs.HasKey(Mydefine.PlayerPrefsKey.ADjustLastLoginTime.ToString()))
            {
                return DateTime.Now;
            }
            else
            {
                // The value is written with DateTime.ToString and read back with DateTime.Parse,
                // both using the current culture.
                return DateTime.Parse(PlayerPrefs.GetString(Mydefine.PlayerPrefsKey.ADjustLastLoginTime.ToString()));
            }
        }
        set
        {
            PlayerPrefs.SetString(Mydefine.PlayerPrefsKey.ADjustLastLoginTime.ToString(), value.ToString());
        }
    }

    private int ADjustContiniousDay
    {
        get
        {
            // Reads 0 when the key has never been set.
            return PlayerPrefs.GetInt(Mydefine.PlayerPrefsKey.ADjustContiniousDay.ToString());
        }
        set
        {
            PlayerPrefs.SetInt(Mydefine.PlayerPrefsKey.ADjustContiniousDay.ToString(), value);
        }
    }

    private bool ADjustIsAdaptADjust
    {
        get
        {
            // Defaults to "true", so a streak counts as valid until a day is skipped or play time
            // falls short; the shown code never sets it back to true.
            return Convert.ToBoolean(PlayerPrefs.GetString(Mydefine.PlayerPrefsKey.ADjustIsAdaptADjust.ToString(), "true"));
        }
        set
        {
            PlayerPrefs.SetString(Mydefine.PlayerPrefsKey.ADjustIsAdaptADjust.ToString(), value.ToString());
        }
    }

    /// <summary>
    /// 每日游戏的时长
    /// </summary>
    private float ADjustDayPlayTime
    {
        get
        {
            return PlayerPrefs.GetFloat(Mydefine.PlayerPrefsKey.ADjustDayPlayTime.ToString());
        }
        set
        {
            PlayerPrefs.SetFloat(Mydefine.PlayerPrefsKey.ADjustDayPlayTime.ToString(), value);
        }
    }

    /// <summary>
    /// 已经发送的记录
    /// </summary>
    private string AdjustEventRecord
    {
        get
        {
            // Entries are each prefixed by a comma, e.g. ",a,b".
            return PlayerPrefs.GetString(Mydefine.PlayerPrefsKey.AdjustEventRecord.ToString(), string.Empty);
        }
        set
        {
            PlayerPrefs.SetString(Mydefine.PlayerPrefsKey.AdjustEventRecord.ToString(), value);
        }
    }
    // Use this for initialization
    public override void Create()
    {
        if (!_isInitFinish)
        {
            base.Create();

            #region 解析线上配置 获取event_id和opts

            string param = MagicSDKUtil.MagicGetOnlineParam(MagicSDKUtil.IN_APP_ADJUST_OPTS);
            string event_ids = MagicSDKUtil.ParseUMengOnlineConfig(param, MagicSDKUtil.EVENT_IDS);
            if (!string.IsNullOrEmpty(event_ids))
            {
                this.event_ids = event_ids.Split(',');
            }
            else
            {
                // Returning here skips the login-date update and the event send.
                return;
            }
            eventOpts_1 = ParseEventOpts(MagicSDKUtil.ParseUMengOnlineConfig(param, MagicSDKUtil.EVENT_1_OPTS));
            eventOpts_2 = ParseEventOpts(MagicSDKUtil.ParseUMengOnlineConfig(param, MagicSDKUtil.EVENT_2_OPTS));
            eventOpts_3 = ParseEventOpts(MagicSDKUtil.ParseUMengOnlineConfig(param, MagicSDKUtil.EVENT_3_OPTS));
            #endregion

            // Positive when today's date is later than the stored login date.
            int result = DateTime.Compare(DateTime.Now.Date, ADjustLastLoginTime.Date);
            _playStartTime = DateTime.Now;

            // Captured before the setter overwrites the stored date.
            var lastLoginTime = ADjustLastLoginTime;
            ADjustLastLoginTime = DateTime.Now;

            Debug.Log("登录时间检测：result =" + result);
            if (result > 0 )
            {
                TimeSpan timeSpan = DateTime.Now.Date - lastLoginTime.Date;
                Debug.Log("时间差 ： timeSpan.TotalDays = " + timeSpan.TotalDays);
                // Only a gap of exactly one day extends the streak: last login on the 3rd and
                // today the 4th gives 1; today the 5th gives 2 and breaks it. A break only clears
                // ADjustIsAdaptADjust and leaves ADjustContiniousDay unchanged.
                if (timeSpan.TotalDays == 1)
                {
                    ADjustContiniousDay++;

                    //计算连续登录的天数对应的条件
                    float playTime = 0;
                    // The highest tier is checked first. With thresholds 2, 5 and 9 and a streak
                    // of 6, tier 2 applies, so its index 2 sets the required seconds.
                    // ADjustDayPlayTime here still holds the previous day's total.
                    if (eventOpts_3 != null && ADjustContiniousDay >= eventOpts_3[0])
                    {
                        playTime = eventOpts_3[2];
                    }
                    else if (eventOpts_2 != null && ADjustContiniousDay >= eventOpts_2[0])
                    {
                        playTime = eventOpts_2[2];
                    }
                    else if (eventOpts_1 != null && ADjustContiniousDay >= eventOpts_1[0])
                    {
                        playTime = eventOpts_1[2];
                    }
                    //判断期间游戏经验是否达标
                    Debug.Log("连续登录时长要求：playTime = " + playTime);
                    if (ADjustDayPlayTime < playTime)
                    {
                        ADjustIsAdaptADjust = false;
                        Debug.Log("由于上一天游戏时长不达标,连续登录失败！");
                    }
                    else
                    {
                        //通过期间游戏经验条件判断通过，计算 Adjust 事件 严重是否满足条件
                        Debug.Log("连续登录成功！");
                    }
                }
                else
                {
                    ADjustIsAdaptADjust = false;
                    Debug.Log("由于游戏的天数不是连续登录，连续登录失败！");
                }
                // Cleared only after the check, so the previous day's total is judged before the
                // new day starts.
                ADjustDayPlayTime = 0;
            }
            else if (result == 0)
            {
                Debug.Log("当前登录为同一天登录，不清除游戏时间：result =" + result + " , DayPlayTime = " + ADjustDayPlayTime);
            }
            else if (result < 0)
            {
                // Today is earlier than the stored date, for example after the clock moved back,
                // so the day's time is discarded.
                Debug.Log("当前登录时间异常，将会清除游戏时间：result =" + result + " , DayPlayTime = " + ADjustDayPlayTime);
                ADjustDayPlayTime = 0;
            }
            //发送adjust事件
            SendADjustEvent();
            _isInitFinish = true;
        }
    }

    /// <summary>
    /// 计算游戏的实际时间
    /// </summary>
    public void CalculateDayPlayTime()
    {
        // Adds the time since Create or the previous call. A non-positive span is dropped, but the
        // start time is still reset.
        var timeSpan = DateTime.Now - _playStartTime;
        _playStartTime = DateTime.Now;
        if (timeSpan.TotalSeconds > 0)
        {
            Debug.Log("本次游戏的时间是：" + timeSpan.TotalSeconds);
            ADjustDayPlayTime += (float)timeSpan.TotalSeconds;
        }
    }
    /// <summary>
    /// 添加到AdjustEventRecord
    /// </summary>
    /// <param name="str"></param>
    /// <returns></returns>
    private bool AddAdjustEventRecord(string str)
    {
        string _AdjustEventRecord = AdjustEventRecord;
        // Wrapping both sides in commas matches only whole ids: with record ",12", id "1" gives
        // ",1," and is not found in ",12,". An empty id returns false, so nothing is sent.
        if (!string.IsNullOrEmpty(str) && !(_AdjustEventRecord + ",").Contains("," + str + ","))
        {
            AdjustEventRecord = _AdjustEventRecord + ("," + str);
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// 在线 Adjust 事件上报,与event_id事件对应
    /// </summary>
    public void SendADjustEvent()
    {
        Debug.Log("连续登录天数为：ContiniousDay = " + ADjustContiniousDay);
        Debug.Log("是否为有效的连续登录：IsAdaptADjust = " + ADjustIsAdaptADjust);
        if (ADjustIsAdaptADjust)
        {
            string id = string.Empty;
            // The event fires the day after a threshold is reached. A threshold of 3 sends on
            // streak day 4. Tiers 1 to 3 map to event_ids 0 to 2. If no tier matches, id stays
            // empty and nothing is sent.
            if (eventOpts_1 != null && ADjustContiniousDay == eventOpts_1[0] + 1)
            {
                if (event_ids.Length > 0)
                    id = event_ids[0];
            }
            else if (eventOpts_2 != null && ADjustContiniousDay == eventOpts_2[0] + 1)
            {
                if (event_ids.Length > 1)
                    id = event_ids[1];
            }
            else if (eventOpts_3 != null && ADjustContiniousDay == eventOpts_3[0] + 1)
            {
                if (event_ids.Length > 2)
                    id = event_ids[2];
            }

            if(AddAdjustEventRecord(id))
            {
                Debug.Log("Adjust Id发送执行！");
                MagicSDKUtil.MagicADjustEvent(id);
            }
            else
            {
                Debug.Log("event_ID = " + id + "已经发送或者不存在！");
            }
            
        }
    }

    /// <summary>
    /// Turns "a,b,c" into integers. Convert.ToInt32 throws on a non-numeric item. Create reads
    /// indices 0 and 2, so each option string needs at least three entries.
    /// </summary>
    private int[] ParseEventOpts(string str)
    {
        if (!String.IsNullOrEmpty(str))
        {
            string[] strParam = str.Split(',');
            int[] eventOpts = new int[strParam.Length];
            for (int i = 0, length = strParam.Length; i < length; i++)
            {
                eventOpts[i] = Convert.ToInt32(strParam[i]);
            }
            return eventOpts;
        }
        else
        {
            Debug.Log("ParseEventOpts 失败，传入字符串为空");
            return null;

        }

    }
}
