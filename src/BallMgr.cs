/*
 * Manages every live ball of a stage. It loads the equipped skin's colors, spawns an opening grid,
 * and later spawns small groups or single big balls in response to explosions. Each ball is
 * tracked in two dictionaries, one keyed by its root object and one by its sub object, and the two
 * are added to and removed from together. CheckBallExplosion is the main path: it resolves the hit
 * ball, sweeps same-type balls on a large chain, adds score, drops replacements and refills an
 * empty field. A shared flag throttles how often drops can happen; it closes for 0.25 s after each
 * non-cycle drop.
 */
using UnityEngine;
using System.Collections.Generic;
using Dalmevia;
using DG.Tweening;

public class BallMgr : GamingMgrBase
{
    /// <summary>
    /// Keyed by each ball's root GameObject; its count is the live ball count.
    /// </summary>
    private Dictionary<GameObject, BallBase> _go_ballBaseDic = new Dictionary<GameObject, BallBase>();
    /// <summary>
    /// Keyed by each ball's SubGameObject, which is the object that explosion and death callbacks
    /// pass in.
    /// </summary>
    private Dictionary<GameObject, BallBase> _subGo_ballBaseDic = new Dictionary<GameObject, BallBase>();
    /// <summary>
    /// Colors for the equipped skin, keyed by the color sheet's sort value; DropBall indexes it by
    /// skin id, so it must be filled before any drop.
    /// </summary>
    private Dictionary<int, Color32> _sortId_color_dic = new Dictionary<int, Color32>();
    private const int MAX_SKIN_ID = 10;
    private const float BALL_INIT_DIS = 1.18f;
    private readonly Vector2 BASE_POS = new Vector2(-3f, 8f);
    private Transform _ballParent;
    private const float BORN_POSY = 8f;
    private const float RANDOM_BORN_POSY = 8.5f;
    /// <summary>
    /// Spawn points for groups of 1 to 4 balls at the spawn height; RandomDropBall rejects any
    /// other count.
    /// </summary>
    private readonly Dictionary<int, List<Vector2>> _count_PosList_Dic = new Dictionary<int, List<Vector2>> {
        { 1,new List<Vector2>{new Vector2(0,RANDOM_BORN_POSY) } },//1个
        { 2,new List<Vector2>{new Vector2(-0.75f,RANDOM_BORN_POSY),new Vector2(0.35f,RANDOM_BORN_POSY) } },//2个
        { 3,new List<Vector2>{new Vector2(-1.13f,RANDOM_BORN_POSY),new Vector2(0,RANDOM_BORN_POSY),new Vector2(1.15f,RANDOM_BORN_POSY) } },
        { 4,new List<Vector2>{new Vector2(-1.85f,RANDOM_BORN_POSY),new Vector2(-0.75f,RANDOM_BORN_POSY),new Vector2(0.35f,RANDOM_BORN_POSY),new Vector2(1.45f,RANDOM_BORN_POSY) } },
    };
    /// <summary>
    /// A chain whose own destroy count reaches this value also clears every ball of the same type.
    /// </summary>
    private const int ALL_DESTROY_COUNT = 5;
    private Balls_bounce_blast_stageRowData _curBallsBounceBlastStageRowData;
    /// <summary>
    /// Maps the destroyed total to how many replacement balls fall: fewer destroyed means more
    /// dropped, so a total of 2 drops 3 balls and a total above 4 drops none.
    /// </summary>
    private readonly Dictionary<int, int> DESTROY_DROP_DIC = new Dictionary<int, int>{
        {1,4 },
        {2,3 },
        {3,2 },
        {4,1 },
    };
    /// <summary>
    /// DelayForNextDropBall closes this and reopens it 0.25 s later; non-cycle drops are skipped
    /// while it is false.
    /// </summary>
    private bool _enableDropBallAgain = true;
    /// <summary>
    /// A value of -1 marks these three thresholds as not yet rolled; their properties roll them on
    /// first read.
    /// </summary>
    private int _ball_one_coolDown_count = -1;
    private int _ball_two_coolDown_count = -1;
    private int _ball_two_interval_step = -1;
    /// <summary>
    /// Running counters compared against the rolled thresholds; ball two's cooldown counts ball-one
    /// drops, not explosions.
    /// </summary>
    private int _cur_ball_one_coolDown_count;
    private int _cur_ball_two_coolDown_count;
    private int _cur_ball_two_interval_step;

    /// <summary>
    /// Colors are loaded before the opening drop because DropBall looks up each ball's color.
    /// </summary>
    public override void Init(params object[] data)
    {
        base.Init(data);
        InitBallColorData();
        DropBallOnGameBegin();//第一次丢球
    }
    private void InitBallColorData()
    {
        foreach (var item in V.SheetData<Balls_bounce_blast_colorSheetData>().key2RowDataDict.Values)
        {
            if (item.skinType == NormalSingleton<PlayerInfoData>.Instance.CurEquipBallStyleId)
            {
                // Alpha is fixed at 255; two rows of one skin that share a sort value make Add
                // throw.
                _sortId_color_dic.Add(item.sort, new Color32((byte)item.color[0], (byte)item.color[1], (byte)item.color[2], 255));
            }
        }
    }
    private Transform BallParent
    {
        get
        {
            if (_ballParent == null)
            {
                // Found once by name and cached, then moved to the origin before any ball is
                // placed under it.
                _ballParent = GameObject.Find("balls").transform;
                _ballParent.position = Vector3.zero;
            }
            return _ballParent;
        }
        set { _ballParent = value; }
    }
    public Balls_bounce_blast_stageRowData CurBallsBounceBlastStageRowData
    {
        get
        {
            if (_curBallsBounceBlastStageRowData == null)
            {
                // Read once for the current SceneId and cached; after a scene change the setter
                // must be used, because the getter no longer consults the sheet.
                _curBallsBounceBlastStageRowData = V.SheetData<Balls_bounce_blast_stageSheetData>().key2RowDataDict[_gamingLogicMgr.SceneId];
            }
            return _curBallsBounceBlastStageRowData;
        }
        set { _curBallsBounceBlastStageRowData = value; }
    }
    private bool CheckDropBigBallOne()
    {
        // A zero threshold disables both big balls, since the ball-two check is reached only from
        // here.
        if (Ball_one_coolDown_count == 0)
        {
            return false;
        }
        // Called once per scoring explosion. With a rolled threshold of 3, the third call drops a
        // big ball, resets this counter and adds one to ball two's cooldown, and the other calls
        // fall through to the ball-two check.
        _cur_ball_one_coolDown_count++;
        if (_cur_ball_one_coolDown_count >= Ball_one_coolDown_count)
        {
            Debug.LogWarning("drop ball one!");
            RandomDropBall(1, _gamingLogicMgr.CurDropData.skinType, true);
            _cur_ball_one_coolDown_count = 0;
            _cur_ball_two_coolDown_count++;//此时球一已经丢了 开始计算球二的冷却步数
            return true;
        }
        return CheckDropBigBallTwo();
    }
    /// <summary>
    /// Only the thresholds go back to the -1 sentinel, so the next read re-rolls them from the new
    /// CurDropData; the running counters carry over.
    /// </summary>
    public void OnDropDataChanged()
    {
        _ball_one_coolDown_count = -1;
        _ball_two_coolDown_count = -1;
        _ball_two_interval_step = -1;
    }
    private bool CheckDropBigBallTwo()
    {
        // Once ball two's cooldown is met, each further call adds one interval step; the ball
        // drops when the steps reach the rolled interval, and then both counters restart.
        if (_cur_ball_two_coolDown_count >= Ball_two_coolDown_count)//球二冷却步数到
        {
            _cur_ball_two_interval_step++;
            if (_cur_ball_two_interval_step >= Ball_two_interval_step)//间隔步数到
            {
                Debug.LogWarning("drop ball two!");
                RandomDropBall(1, _gamingLogicMgr.CurDropData.skinType, true);
                _cur_ball_two_coolDown_count = 0;
                _cur_ball_two_interval_step = 0;//重置
                return true;
            }
        }
        return false;
    }
    public int Ball_one_coolDown_count
    {
        get
        {
            if (_ball_one_coolDown_count == -1)//刷新了
            {
                // Integer Random.Range excludes its upper bound, so each rolled threshold lies in
                // [min, max).
                _ball_one_coolDown_count = Random.Range(_gamingLogicMgr.CurDropData.accumulateScoreCount[0], _gamingLogicMgr.CurDropData.accumulateScoreCount[1]);
            }
            return _ball_one_coolDown_count;
        }
        set { _ball_one_coolDown_count = value; }
    }
     public int Ball_two_coolDown_count
    {
        get
        {
            if (_ball_two_coolDown_count == -1)//刷新了
            {
                _ball_two_coolDown_count = Random.Range(_gamingLogicMgr.CurDropData.ball2CoolDownTime[0], _gamingLogicMgr.CurDropData.ball2CoolDownTime[1]);
            }
            return _ball_two_coolDown_count;
        }
        set { _ball_two_coolDown_count = value; }
    }
     public int Ball_two_interval_step
     {
         get
         {
             if (_ball_two_interval_step == -1)//刷新了
             {
                 _ball_two_interval_step = Random.Range(_gamingLogicMgr.CurDropData.intervalStep[0], _gamingLogicMgr.CurDropData.intervalStep[1]);
             }
             return _ball_two_interval_step;
         }
         set { _ball_two_interval_step = value; }
     }
    /// <summary>
    /// 多少行多少列的初始化丢球
    /// </summary>
    /// <param name="row"></param>
    /// <param name="col"></param>
    public void DropMutiBalls(int row, int col, int maxDropType)
    {
        CleanAllBalls();
        int colIndex = 0;//当前列编号
        int rowIndex = 0;//当前行编号
        // Entries wrap after row balls, so the grid gets col lines of row balls each. For row=3
        // and col=2, six balls land at x 0, 1.18 and 2.36 on y 0 and y 1.18, all offset by
        // BASE_POS.
        for (int i = 0, length = row * col; i < length; i++)
        {
            if (colIndex >= row)//到了换行的时候
            {
                colIndex = 0;//列重新计数
                rowIndex++;//换下一行
            }
            Vector2 v2 = new Vector2(colIndex * BALL_INIT_DIS, rowIndex * BALL_INIT_DIS);
            // The skin id runs from 1 to maxDropType inclusive, or from 1 to MAX_SKIN_ID when
            // maxDropType is -1.
            var ballType = UnityEngine.Random.Range(1, (maxDropType == -1 ? MAX_SKIN_ID : maxDropType) + 1);
            var ballBase = DropBall(ballType, v2, true, false);
            ballBase.transform.name = i.ToString();
            colIndex++;
        }
    }

    public void RandomDropBall(int count, int maxDropType, bool isBig,bool isCycleDrop = false)
    {
        // Cycle drops bypass the throttle and do not restart it.
        if (!_enableDropBallAgain && !isCycleDrop)
        {
            return;
        }
        if (!_count_PosList_Dic.ContainsKey(count))
        {
            Debug.LogError("暂时不包含 掉落球数 " + count);
            return;
        }
        var posList = _count_PosList_Dic[count];
        // Each spawn point gets its own random skin, while the big flag applies to the whole
        // group.
        for (int i = 0; i < posList.Count; i++)
        {
            var ballType = Random.Range(1, (maxDropType == -1 ? MAX_SKIN_ID : maxDropType) + 1);
            var ballBase = DropBall(ballType, posList[i], false, isBig);
            ballBase.transform.name = "ball_" + i;
        }
        if (!isCycleDrop)
        {
            DelayForNextDropBall();
        }
    }

    private BallBase DropBall(int skinId, Vector2 pos, bool relative,bool isBig)
    {
        BallBase ballBase = new BallBase(1, (BallType)skinId, _sortId_color_dic[skinId],this, skinId, _gamingLogicMgr.CurDropData.gravityFactor,isBig);
        ballBase.transform.SetParent(BallParent);
        // Grid drops add BASE_POS and random drops use their spawn point directly; both get a
        // random x jitter of up to 0.2 either way.
        ballBase.transform.localPosition = (relative ? BASE_POS : Vector2.zero) + pos + new Vector2(Random.Range(-0.2f, 0.2f), 0f);//稍微X偏移一点点
        if (_go_ballBaseDic.ContainsKey(ballBase.gameobject))
        {
            // The log only names the clash; Dictionary.Add below still throws on the duplicate
            // key.
            Debug.LogError(ballBase.gameobject.name + "已存在" + _go_ballBaseDic[ballBase.gameobject].transform.name);
        }
        // Both maps must stay in step, because OnBallDead and CleanAllBalls rely on them matching.
        _go_ballBaseDic.Add(ballBase.gameobject, ballBase);
        _subGo_ballBaseDic.Add(ballBase.SubGameObject, ballBase);
        return ballBase;
    }
    public BallBase GetBallBaseByGo(GameObject ballGo)
    {
        BallBase ballBase;
        if (_go_ballBaseDic.TryGetValue(ballGo, out ballBase))
        {
            return ballBase;
        }
        return null;
    }
    /// <summary>
    /// chaos加速器会用到
    /// </summary>
    /// <param name="deadBallGo"></param>
    public void CheckBallExplosion(GameObject deadBallGo)
    {
        BallBase ballBase = null;
        // deadBallGo must be a ball's sub object; objects the map does not know are ignored.
        if (_subGo_ballBaseDic.TryGetValue(deadBallGo, out ballBase))
        {
            bool isBig = ballBase.IsBig;
            BallType ballType = ballBase.BallType;
            int destroyCount = 0;
            // destroyCount starts at 0 and is set by Explosion through ref; only that value
            // decides whether the same-type sweep runs.
            ballBase.Explosion(ref destroyCount);

            // Same-type balls are collected first and destroyed afterwards, because OnBallDead
            // removes entries from the dictionary being enumerated. For example, a chain of 5 with
            // 3 more balls of its type gives a total of 8.
            List<GameObject> ballsToDestroy = new List<GameObject>();
            if (destroyCount >= ALL_DESTROY_COUNT)
            {
                foreach (var item in _go_ballBaseDic.Values)
                {
                    if (item.BallType == ballType)
                    {
                        ballsToDestroy.Add(item.SubGameObject);
                    }
                }
            }
            var sum = destroyCount + ballsToDestroy.Count;
            for (int i = 0; i < ballsToDestroy.Count; i++)
            {
                OnBallDead(ballsToDestroy[i]);
            }
            // The score position comes from the sub object's parent, which is the ball's root.
            var pos = (Vector2)deadBallGo.transform.parent.position;
            _gamingLogicMgr.AddScoreByBallCount(sum, pos, ballBase.Color, !isBig);//触发大球 不显示跟球数 相关的
            // Replacement drops run before the empty check, so a refill grid spawns only when no
            // replacement balls fell.
            DropBallWithDestroyCount(sum);
            CheckIsEmpty();
        }
    }
    public void OnBallDead(GameObject deadBallSubGo)
    {
        if (deadBallSubGo == null)//可能加速器已经销毁了
        {
            return;
        }
        BallBase ballBase = null;
        if (_subGo_ballBaseDic.TryGetValue(deadBallSubGo, out ballBase))
        {
            // The ball's world position is converted to screen coordinates before the effect
            // plays.
            Vector2 pos = _gamingLogicMgr.GetScreenPosWithWorldPos((Vector2)ballBase.transform.position);
            _gamingLogicMgr.GetMgr<EffectMgr>().PlayBallExplosion(pos, ballBase.Color);
            // The root key is taken as the sub object's parent, so the sub object must be a direct
            // child of the ball root.
            _go_ballBaseDic.Remove(deadBallSubGo.transform.parent.gameObject);
            _subGo_ballBaseDic.Remove(deadBallSubGo);
            ballBase.DoDestroy();
        }
        else
        {
            Debug.LogError("not found ball maybe has destroyed   ball name" + deadBallSubGo.transform.name);
        }
    }
    public void CleanAllBalls()
    {
        // Every ball is destroyed before both maps are cleared.
        foreach (var item in _go_ballBaseDic.Values)
        {
            item.DoDestroy();
        }
        _go_ballBaseDic.Clear();
        _subGo_ballBaseDic.Clear();
    }
    public int GetCurBallCount()
    {
        if (_go_ballBaseDic != null)
        {
            return _go_ballBaseDic.Count;
        }
        return 0;
    }
    public override void Loop()
    {
        base.Loop();
        // Nothing that DoUpdate triggers may add or remove balls during this loop, because
        // changing a Dictionary while enumerating its values throws.
        foreach (var item in _go_ballBaseDic.Values)
        {
            item.DoUpdate();
        }
    }

    public override void Clean()
    {
        // Colors are cleared here, so Init must reload them before the next drop.
        CleanAllBalls();
        _enableDropBallAgain = true;
        _sortId_color_dic.Clear();
    }
    private void DropBallOnGameBegin()
    {
        // initDropBall holds the grid size as [row, col] and is passed in that order.
        DropMutiBalls(CurBallsBounceBlastStageRowData.initDropBall[0], CurBallsBounceBlastStageRowData.initDropBall[1], _gamingLogicMgr.CurDropData.skinType);
    }
    private void CheckIsEmpty()
    {
        // An emptied field is refilled with an emptyDropBall grid, which is read straight from the
        // sheet rather than from the cached row.
        if (_go_ballBaseDic.Count == 0)
        {
            var cdInfo = V.SheetData<Balls_bounce_blast_stageSheetData>().key2RowDataDict[_gamingLogicMgr.SceneId];
            DropMutiBalls(cdInfo.emptyDropBall[0], cdInfo.emptyDropBall[1], _gamingLogicMgr.CurDropData.skinType);
        }
    }
    private void DropBallWithDestroyCount(int destroyCount)
    {
        // Drops are tried in priority order: nothing while throttled or when nothing was
        // destroyed, a big ball if one is due, otherwise a group sized by DESTROY_DROP_DIC.
        if (!_enableDropBallAgain)
        {
            return;
        }
        if (destroyCount <= 0)
        {
            return;
        }
        if (CheckDropBigBallOne())
        {
            return;
        }
        if (DESTROY_DROP_DIC.ContainsKey(destroyCount))
        {
            RandomDropBall(DESTROY_DROP_DIC[destroyCount], _gamingLogicMgr.CurDropData.skinType, false);
            DelayForNextDropBall();
        }
        else
        {
            return;
        }
    }
    private void DelayForNextDropBall()
    {
        _enableDropBallAgain = false;
        // DOTween reopens the flag after 0.25 s; a second call before then schedules another
        // reopen.
        DOVirtual.DelayedCall(0.25f, () =>
        {
            _enableDropBallAgain = true;
        });
    }
}
