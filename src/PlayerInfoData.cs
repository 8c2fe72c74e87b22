/*
 * Stores player progress and settings in PlayerPrefs. Each property reads and writes its own key
 * directly, so values persist across runs and nothing is cached in memory. Booleans are saved as 1
 * or 0, and the three audio flags also set the matching audio module volume when written.
 */
using UnityEngine;

public class PlayerInfoData:NormalSingleton<PlayerInfoData>
{

    public int PlayTimeTrack
    {
        get
        {
            // Returns -1 until a value has been stored.
            return PlayerPrefs.GetInt("PlayTimeTrack", -1);
        }
        set
        {
            PlayerPrefs.SetInt("PlayTimeTrack", value);
        }
    }

    public bool HasRated
    {
        get
        {
           // Any stored value other than 1 reads as false.
           return PlayerPrefs.GetInt("HasRated", 0) == 1 ? true : false;
        }
        set
        {
            PlayerPrefs.SetInt("HasRated", value ? 1 : 0);
        }
    }

    public bool HasGuided
    {
        get
        {
            return PlayerPrefs.GetInt("HasGuided", 0) == 1 ? true : false;
        }
        set
        {
            PlayerPrefs.SetInt("HasGuided", value ? 1 : 0);
        }
    }

    public int MaxScore
    {
        get
        {
            return PlayerPrefs.GetInt("MaxScore",0);
        }
        set
        {
            PlayerPrefs.SetInt("MaxScore", value);
        }
    }

    public int CurEquipBallStyleId
    {
        get
        {
            // Defaults to BasicSkinId.Normal when no skin has been saved.
            return PlayerPrefs.GetInt("CurEquipBallStyleId",(int)BasicSkinId.Normal);
        }
        set
        {
            PlayerPrefs.SetInt("CurEquipBallStyleId", value);
        }
    }

    public int PlayerCoin
    {
        get
        {
            return PlayerPrefs.GetInt("PlayerCoin", 0);
        }
        set
        {
            PlayerPrefs.SetInt("PlayerCoin", value);
        }
    }

    public bool IsBGMOn
    {
        get
        {
            // Only a stored 1 counts as on, and with no key saved it defaults to on.
            return PlayerPrefs.GetInt("IsBGMOn", 1) == 1 ? true : false;
        }
        set
        {
            // The getter only reads PlayerPrefs; the volume changes only when this setter runs.
            V.AudioModule().music_volume = value ? 1 : 0;
            PlayerPrefs.SetInt("IsBGMOn", value ? 1:0);
        }
    }

    public bool IsGlobalMusicOn
    {
        get
        {
            return PlayerPrefs.GetInt("IsGlobalMusicOn", 1) == 1 ? true : false;
        }
        set
        {
            V.AudioModule().golbalVolume = value ? 1 : 0;
            PlayerPrefs.SetInt("IsGlobalMusicOn", value ? 1 : 0);
        }
    }

    public bool IsSFXOn
    {
        get
        {
            return PlayerPrefs.GetInt("IsSFXOn", 1) == 1 ? true : false;
        }
        set
        {
            V.AudioModule().effect_volume = value ? 1 : 0;
            PlayerPrefs.SetInt("IsSFXOn", value ? 1 : 0);
        }
    }
}
