/*
 * Represents one pooled ball that tracks the touching balls of the same BallType in a link list.
 * The constructor picks sprites from the equipped skin atlas, sets the layers, gravity and size,
 * and subscribes to trigger enter and exit events. Explosion marks the ball Dead, counts it, and
 * recursively explodes every linked ball that is still alive, so one call clears a connected
 * same-type group. DoDestroy resets state and unsubscribes so the pooled object can be reused.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using Dalmevia;

///
/// 球体基类
///
public class BallBase : VSyncGamObject
{
    private BallState _curBallState;
    private float _radius;
    private Color32 _color;

    private BallMgr _ballMgr;
    private VTrigger2DDivertor _trigger2DDivertor;
    /// <summary>
    /// Scale factor for a big ball; normal balls use 1.
    /// </summary>
    private const float BIG_SIZE = 1.78f;
    private const float EXPLOSION_POWER = 500;
    private BallType _ballType;
    private GameObject _subGameObject;
    private Transform _ballLightTrans;
    private SpriteRenderer _ballSpriteRender;
    private bool _needBallLight;

    private bool _isBig;
    /// <summary>
    /// Same-type balls overlapping this ball's trigger. SetBallRelation adds and removes on both
    /// sides, and AddToList rejects duplicates.
    /// </summary>
    private List<BallBase> _linkBallList = new List<BallBase>();

    public BallBase(int radius, BallType ballType, Color32 explosionColor, BallMgr ballMgr,int skinId, float gravityFactor, bool isBigBall)
        : base("bundle_resources/assets/vmodels/ball_entity.prefab.bundle", V.Pool<VPrefabPool>())
    {
        BallType = ballType;
        _ballMgr = ballMgr;
        Radius = radius;
        Color = explosionColor;
        var spriteAimBall = V.Pool<VAtlasPool>().GetSprite("ball_skin_" + NormalSingleton<PlayerInfoData>.Instance.CurEquipBallStyleId, "img_ball_" + skinId);
        var spriteLight = V.Pool<VAtlasPool>().GetSprite("ball_skin_" + NormalSingleton<PlayerInfoData>.Instance.CurEquipBallStyleId, "img_light");
        // A skin without an img_light sprite turns the light off, so DoUpdate then skips it.
        _needBallLight = spriteLight != null;
        if (_needBallLight)
        {
            _ballSpriteRender = transform.Find("ball_light").GetComponent<SpriteRenderer>();
            _ballSpriteRender.sprite = spriteLight;
        }

        _ballLightTrans = transform.Find("ball_light");
        SubGameObject = transform.Find("ball_emoji").gameObject;
        SubGameObject.GetComponent<SpriteRenderer>().sprite = spriteAimBall;
        CurBallState = BallState.Falling;

        // Puts every child on the ball layer, then moves only the root to the trigger layer, which
        // SetBallRelation checks to recognise other balls.
        VTools.SetLayer(gameobject, Mydefine.Layer_Ball, true);
        gameobject.layer = Mydefine.Layer_Ball_Trigger;

        ///球组件
        Trigger2DDivertor.onTriggerEnter2D += onTriggerEnter2D;
        Trigger2DDivertor.onTriggerExit2D += onTriggerExit2D;

        // gravityFactor scales the Rigidbody2D's gravity; for example, 0.5 halves it.
        transform.GetComponent<Rigidbody2D>().gravityScale = gravityFactor;

        IsBig = isBigBall;
    }

    public float Radius
    {
        get { return _radius; }
        set { _radius = value; }
    }

    public Color32 Color
    {
        get { return _color; }
        set { _color = value; }
    }

    public BallState CurBallState
    {
        get { return _curBallState; }
        set { _curBallState = value; }
    }

    public BallType BallType
    {
        get { return _ballType; }
        set { _ballType = value; }
    }

    public GameObject SubGameObject
    {
        get { return _subGameObject; }
        set { _subGameObject = value; }
    }

    /// <summary>
    /// Fetches the divertor component on first access and caches it.
    /// </summary>
    public VTrigger2DDivertor Trigger2DDivertor
    {
        get
        {
            if (_trigger2DDivertor == null)
            {
                _trigger2DDivertor = gameobject.GetComponent<VTrigger2DDivertor>();
            }
            return _trigger2DDivertor;
        }
        set { _trigger2DDivertor = value; }
    }

    public bool IsBig
    {
        get { return _isBig; }
        set
        {
            // With no transform, only the flag is stored and the scale is left unchanged.
            if (transform != null)
            {
                transform.localScale = Vector3.one * (value ? BIG_SIZE : 1);
            }
                    
            _isBig = value;
        }
    }


    ///---------------------------------------
    /// 球体爆炸
    ///---------------------------------------
    public void Explosion(ref int maxExplosionCount)
    {
        V.AudioModule().Play(10004);
        // State becomes Dead before the links are visited, so when a linked ball reaches back
        // through its own list, the recursion stops here.
        CurBallState = BallState.Dead;
        if (IsBig)
        {
            // maxExplosionCount is shared by ref across the whole chain. A big ball adds 5 and
            // others add 1, so two normal balls and one big ball add 7.
            maxExplosionCount += 5;
            // Creates a temporary collider on the ball layer at 1.5 times the radius, destroyed
            // after 0.25 seconds.
            var explosionTrigger = new GameObject("explosion");
            var cc2D = explosionTrigger.AddComponent<CircleCollider2D>();
            cc2D.radius = Radius * 1.5f;
            explosionTrigger.transform.position = transform.position;
            explosionTrigger.layer = Mydefine.Layer_Ball;

            DOVirtual.DelayedCall(0.25f, () => { Object.Destroy(explosionTrigger); });
        }else
        {
            maxExplosionCount++;
        }

        for (var i = 0; i < _linkBallList.Count; i++)
        {
            var ball = _linkBallList[i];
            // Skips links whose ball or transform is gone, and balls already Dead.
            if (ball != null && ball.transform != null && ball.CurBallState != BallState.Dead)
            {
                ball.Explosion(ref maxExplosionCount);
            }
        }
        _linkBallList.Clear();
        // The manager is notified with the sub object rather than the ball itself.
        _ballMgr.OnBallDead(SubGameObject);
    }

    public override void DoUpdate()
    {
        if (_needBallLight && _ballLightTrans != null)
        {
            // Resets the light's world rotation on every update so it stays upright while the ball
            // rotates.
            _ballLightTrans.rotation = Quaternion.identity;
        }
    }

    public void onTriggerEnter2D(Collider2D collider)
    {
        SetBallRelation(collider, TriggerType.enter);
    }

    public void onTriggerExit2D(Collider2D collider)
    {
        SetBallRelation(collider, TriggerType.exit);
    }

    private void SetBallRelation(Collider2D relationCollider, TriggerType triggerType)
    {
        // Only colliders on the trigger layer that the manager maps to a ball of the same BallType
        // are linked; all others are ignored.
        if (relationCollider.gameObject.layer.Equals(Mydefine.Layer_Ball_Trigger))
        {
            var otherBall = _ballMgr.GetBallBaseByGo(relationCollider.gameObject);
            if (otherBall != null)
            {
                if (otherBall.BallType.Equals(BallType))
                {
                    switch (triggerType)
                    {
                        case TriggerType.enter:
                            V.AudioModule().Play(10003);
                            AddToList(otherBall);
                            otherBall.AddToList(this);
                            break;

                        case TriggerType.exit:

                            RemoveFromBallList(otherBall);
                            otherBall.RemoveFromBallList(this);
                            break;
                    }
                }
            }
        }
    }
    public void AddToList(BallBase ball)
    {
        if (ball == null)
            return;
        if (_linkBallList.Contains(ball))
        {
            return;
        }
        _linkBallList.Add(ball);
    }

    public void RemoveFromBallList(BallBase ball)
    {
        if (_linkBallList.Contains(ball))
        {
            _linkBallList.Remove(ball);
        }
    }

    public override void DoDestroy()
    {
        // Restores the default size, state and sprite references so the pooled object starts from
        // defaults on reuse.
        IsBig = false;
        _needBallLight = false;
        CurBallState = BallState.Falling;
        SubGameObject = null;

        // Removes the handlers added in the constructor; without this, a reused object would
        // collect duplicate handlers.
        Trigger2DDivertor.onTriggerEnter2D -= onTriggerEnter2D;
        Trigger2DDivertor.onTriggerExit2D -= onTriggerExit2D;
        _linkBallList.Clear();
        if (_ballSpriteRender != null)
        {
            _ballSpriteRender.sprite = null;
            _ballSpriteRender = null;
        }
        
        base.DoDestroy();
    }

    private enum TriggerType
    {
        enter,
        exit
    }
}
