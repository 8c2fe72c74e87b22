/*
 * Spawns a pooled "+N" score label under the gaming panel at a given anchored position, floats it
 * upward, then clears its text when destroyed.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Dalmevia;

public class AddScoreItem:VSyncGamObject
{
    private Text _text_score;

    public AddScoreItem(Vector2 pos, int addScore) : base("bundle_resources/assets/vmodels/item_score_add.prefab.bundle", V.Pool<VPrefabPool>())
    {
        _text_score = transform.Find("text_add_score").GetComponent<Text>();
        _text_score.text = "+" + addScore;
        transform.SetParent(V.Scene<NormalGamingScene>().GamingLogicMgr.GetMgr<GamingUiMgr>().GetPanel<MGamingPanel>().rectTransform);
        transform.localScale = Vector3.one;
        transform.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(pos.x, pos.y, 0);

        // SetRelative makes 150 an offset from the current local Y rather than an absolute target,
        // and completing the tween calls DoDestroy.
        transform.DOLocalMoveY(150, 1f).SetRelative().SetEase(Ease.Linear).OnComplete(DoDestroy);
    }

    public override void DoDestroy()
    {

        _text_score.text = string.Empty;

        base.DoDestroy();
    }
}
