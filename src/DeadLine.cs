/*
 * Acts as the losing line of the field: balls that keep overlapping its trigger first raise a
 * warning, then end the game. The prefab's trigger relay feeds stay and exit callbacks, which
 * count stay callbacks per ball collider. Past a threshold, a sound, a panel effect and a
 * stretching line sprite switch on. On exit, the warning is cleared only when no remaining ball is
 * still past that threshold. DoDestroy unsubscribes the callbacks and resets the sprite width.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using Dalmevia;

public class DeadLine : VSyncGamObject
{
    /// <summary>
    /// Counts are stay callbacks, not seconds. A ball's first callback stores 0 and each later one
    /// adds 1, so the 21st reaches DEAD_TIME_COUNT (20) and the 152nd exceeds DEAD_TIME (150) and
    /// calls TryGameOver.
    /// </summary>
    private const int DEAD_TIME = 150;

    private const int DEAD_TIME_COUNT = 20;

    private Dictionary<Collider2D,float> _collider_stayTime_Dic = new Dictionary<Collider2D, float>();

    private VTrigger2DDivertor _trigger2DDivertor;

    private GamingLogicMgr _gamingLogicMgr;

    private SpriteRenderer _spriteRenderer;

    private const int MAX_WARNING_LENGTH = 100;

    private const int MIN_WARNING_LENGTH = 11;

    private Tween _rollTween;

    public VTrigger2DDivertor Trigger2DDivertor
    {
        get
        {
            // Fetched lazily from the prefab's GameObject on first access.
            if (_trigger2DDivertor == null)
            {
                _trigger2DDivertor = gameobject.GetComponent<VTrigger2DDivertor>();
            }
            return _trigger2DDivertor;
        }
        set
        {
            _trigger2DDivertor = value;
        }
    }

    public DeadLine(Vector2 pos, GamingLogicMgr gamingLogicMgr)
        : base("bundle_resources/assets/vmodels/dead_line.prefab.bundle", V.Pool<VPrefabPool>())
    {
        Trigger2DDivertor.onTriggerExit2D += onTriggerExit2D;
        Trigger2DDivertor.onTriggerStay2D += onTriggerStay2D;
        transform.localPosition = pos;
        _gamingLogicMgr = gamingLogicMgr;
        _spriteRenderer = transform.GetComponent<SpriteRenderer>();
        _spriteRenderer.size = new Vector2(MIN_WARNING_LENGTH, _spriteRenderer.size.y);
        gameobject.SetLayer(Mydefine.Layer_Obstacle, true);
    }

    public void onTriggerStay2D(Collider2D collider)
    {
        if (_gamingLogicMgr.IsGameContinue() == false)
            return;

        if (collider.gameObject.layer == Mydefine.Layer_Ball)
        {
            if (_collider_stayTime_Dic.ContainsKey(collider))
            {
                _collider_stayTime_Dic[collider] ++;
                if (_collider_stayTime_Dic[collider] >= DEAD_TIME_COUNT)
                {
                    V.AudioModule().Play(10006);
                    _gamingLogicMgr.GetMgr<GamingUiMgr>().GetPanel<MGamingPanel>().ShowWarningEffect(true);
                    ShowLineRoll(true);
                }
                if (_collider_stayTime_Dic[collider] > DEAD_TIME)
                {
                    V.Scene<NormalGamingScene>().GamingLogicMgr.TryGameOver(false);
                }
            }
            else
            {
                _collider_stayTime_Dic.Add(collider, 0);
            }
        }
    }

    public void onTriggerExit2D(Collider2D collider)
    {
        if (collider.gameObject.layer == Mydefine.Layer_Ball && _collider_stayTime_Dic.ContainsKey(collider))
        {
            _collider_stayTime_Dic.Remove(collider);
            bool isNotify = true;
            // The warning stays on if any remaining ball is still at or above the threshold.
            foreach (var curTime in _collider_stayTime_Dic.Values)
            {
                if (curTime >= DEAD_TIME_COUNT)
                {
                    isNotify = false;
                    break;
                }
            }
            if (isNotify)
            {
                _gamingLogicMgr.GetMgr<GamingUiMgr>().GetPanel<MGamingPanel>().ShowWarningEffect(false);
                ShowLineRoll(false);
            }
        }
    }

    public void ShowLineRoll(bool enable)
    {
        if (enable)
        {
            if (_spriteRenderer && _rollTween == null)
            {
                // Stretches the width by 100 units, using MAX_WARNING_LENGTH as the duration in
                // seconds too, e.g. 11 to 111 over 100 s, then snaps back to 11. _rollTween stays
                // set after completion, so a new roll starts only after ShowLineRoll(false).
                _rollTween = DOVirtual.Float(_spriteRenderer.size.x, _spriteRenderer.size.x + MAX_WARNING_LENGTH, MAX_WARNING_LENGTH,
                    value =>
                    {
                        _spriteRenderer.size = new Vector2(value, _spriteRenderer.size.y);
                    }).SetEase(Ease.Linear).OnComplete(() =>
                    {
                        _spriteRenderer.size = new Vector2(MIN_WARNING_LENGTH, _spriteRenderer.size.y);
                    });
            }
        }
        else if (_rollTween != null)
        {
            _rollTween.Kill();
            _rollTween = null;
            _spriteRenderer.size = new Vector2(MIN_WARNING_LENGTH, _spriteRenderer.size.y);
        }

    }

    public override void DoDestroy()
    {
        _gamingLogicMgr = null;
        _collider_stayTime_Dic.Clear();
        _spriteRenderer.size = new Vector2(MIN_WARNING_LENGTH, _spriteRenderer.size.y);
        _rollTween.Kill();
        Trigger2DDivertor.onTriggerExit2D -= onTriggerExit2D;
        Trigger2DDivertor.onTriggerStay2D -= onTriggerStay2D;
        base.DoDestroy();
    }
}
