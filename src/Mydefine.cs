/*
 * Holds shared constants: PlayerPrefs key names, the 720x1280 reference canvas size, physics layer
 * indices, a score factor and background colors per ball skin.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class Mydefine
{
    public enum PlayerPrefsKey
    {
        ADjustDayPlayTime,
        ADjustLastLoginTime,
        ADjustContiniousDay,
        ADjustIsAdaptADjust,
        AdjustEventRecord
    }

    public const float CanvasWidth = 720f;
    public const float CanvasHeigth = 1280f;

    public const int Layer_Obstacle = 8;
    public const int Layer_Ball = 9;
    public const int Layer_Ball_Trigger = 10;

    public const float Score_Factor = 0.47f;

    /// <summary>
    /// Keyed by skin id; GamingSceneLoader reads it with the equipped skin id to color the camera
    /// background.
    /// </summary>
    public static readonly Dictionary<int, Color32> Skin_Color_Dict = new Dictionary<int, Color32>()
    {
       {10001,  new Color32(20,24,36,255)},
       {10002,  new Color32(8,23,65,255)},
       {10003,  new Color32(43,22,45,255)},
       {10004,  new Color32(34,34,34,255)},
       {10005,  new Color32(115,177,146,255)}
    };
}
