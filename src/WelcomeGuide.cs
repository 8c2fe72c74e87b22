/*
 * Runs a step-by-step tutorial by fading guide sprites in and out. BeginGuide hides every sprite
 * and shows the first one. Each DoNextGuide call fades out the last sprite before fading in the
 * next. After the final step the guide ends, and two seconds later the last sprite fades out and
 * the guide parent is detached.
 */
using System.Collections.Generic;
using Dalmevia;
using UnityEngine;
using DG.Tweening;

public class WelcomeGuide : IGuide
{
    private GamingLogicMgr _gamingLogicMgr;
    private List<SpriteRenderer> _guideImgList = new List<SpriteRenderer>();
    /// <summary>
    /// The step counters start at -1 so the first DoNextGuide call moves to step 0.
    /// </summary>
    private int _allGuideSteps = -1;
    private int _curStepId = -1;
    private SpriteRenderer _lastShowImage;

    public void BeginGuide(params object[] guideInfo)
    {
        _curStepId = -1;
        // guideInfo must hold the manager, an int step count and a List of SpriteRenderer, in that
        // order.
        _gamingLogicMgr = guideInfo[0] as GamingLogicMgr;
        _allGuideSteps = (int)guideInfo[1];
        _guideImgList = guideInfo[2] as List<SpriteRenderer>;

        foreach(var item in _guideImgList)
        {
            item.gameObject.SetActive(false);
        }

        DoNextGuide();
    }

    public void DoNextGuide()
    {
        // With 3 steps, calls move through 0, 1 and 2, and the fourth call ends the guide; a step
        // with no sprite at its index shows nothing but still counts.
        if (_curStepId < _allGuideSteps - 1)
        {
            _curStepId++;

            for(int i = 0;i < _guideImgList.Count; i++)
            {
                var image = _guideImgList[i];

                if (i == _curStepId)
                {
                    ShowGuide(image);
                    break;
                }
            }
        }
        else
        {
            EndGuide();

            if (_lastShowImage != null)
            {
                DOVirtual.DelayedCall(2f, () =>
                {
                    ShowImgWithAlpha(_lastShowImage,false).OnComplete(() =>
                    {
                        _gamingLogicMgr.SetGuideParent(false);
                    });
                });
            }
        }
    }

    private void ShowGuide(SpriteRenderer img)
    {
        if (_lastShowImage != null)
        {
            // The next sprite waits for the previous one to finish fading out.
            ShowImgWithAlpha(_lastShowImage,false).OnComplete(() =>
            {
                ShowImgWithAlpha(img, true);
            });
        }
        else
        {
            ShowImgWithAlpha(img, true);
        }

        _lastShowImage = img;
    }

    private Tween ShowImgWithAlpha(SpriteRenderer img, bool isShow)
    {
        if (isShow)
        {
            img.gameObject.SetActive(true);
            img.color = new Color(1, 1, 1, 0);
            return img.DOColor(Color.white, 1f);
        }
        else
        {
            return img.DOColor(new Color(1, 1, 1, 0), 1f).OnComplete(() =>
            {
                img.gameObject.SetActive(false);
            });
        }

    }

    public void EndGuide(params object[] endInfo)
    {
        Debug.Log(" end guide now!");
        // Marks the guide as seen in PlayerPrefs before notifying the logic manager.
        NormalSingleton<PlayerInfoData>.Instance.HasGuided = true;
        _gamingLogicMgr.OnGuideEnd();
    }
}
