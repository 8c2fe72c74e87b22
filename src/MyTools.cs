/*
 * Holds helper methods: a button press effect and a level name formatter.
 */
using System;
using DG.Tweening;
using UnityEngine;
public static class MyTools
{
    public static void DoClickScale(this GameObject go, Action cb = null, bool playDefaultEffect = true)
    {
        if (playDefaultEffect)
        {
            V.AudioModule().Play((int)BasicAudioId.UIButtonClick);
        }

        // Shrinks to 0.9 and back in 0.1s each step, on unscaled time so it runs while paused; cb
        // is called only after both steps finish.
        DOTween.Sequence().Append(go.transform.DOScale(Vector3.one * 0.9f, 0.1f))
                          .Append(go.transform.DOScale(Vector3.one, 0.1f))
                          .SetEase(Ease.Linear).SetUpdate(true)
                          .OnComplete(() =>
                          {
                              if (cb != null)
                              {
                                  cb();
                              }
                          });
    }

    public static string GetCurLevelInfo(int levelId)
    {
        // For example, levelId 3 gives "Stage_01_3".
        return string.Format("Stage_01_{0}", levelId);
    }
}
