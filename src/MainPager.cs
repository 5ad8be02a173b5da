/*
 * Runs the battle HUD: it finds its child widgets by fixed paths and child indices, wires the mode
 * and info buttons, and slides per-side buff icons along X with DOTween tweens. Scores reach the
 * two score texts through callbacks placed on the GameControler singleton. A 15-second coroutine
 * countdown shows the timer block, then resets the fight and raises TimeoutCallBack.
 * ResetAllFightingState is shared by both mode buttons and the timer: it resets AI on tracked
 * Vuforia targets, clears the controller, zeroes the buff slots and slides every icon off screen.
 * InitComponent fills every field the other methods use, so it is expected to run first.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Vuforia;

public class MainPager : BasePager<MainPager>
{
    #region 定时器UI字段
    private Text _Text_Timer;
    /// <summary>
    /// Path is relative to this page's transform; the parent of this Text becomes topBlock, the
    /// object the countdown shows and hides.
    /// </summary>
    private const string _str_Text_Timer = "MainPage/TopPanel/TopBlock/Timer";

    /// <summary>
    /// 超时回调
    /// </summary>
    public System.Action TimeoutCallBack;
    #endregion

    #region 计分板UI字段
    /// <summary>
    /// Written only by the lambdas InitComponent assigns to GameControler's actionAddLeft and
    /// actionAddRight.
    /// </summary>
    private TMPro.TextMeshProUGUI _tmp_leftNum;
    private const string _str_tmp_leftNum = "MainPage/TopPanel/tmp_leftNum";
    private TMPro.TextMeshProUGUI _tmp_rightNum;
    private const string _str_tmp_rightNum = "MainPage/TopPanel/tmp_rightNum";
    #endregion

    #region 增益显示面板
    /// <summary>
    /// Each container's six children are fetched in order as the six images below, so reordering
    /// them in the hierarchy swaps which icon moves.
    /// </summary>
    private Transform tras_leftBuffer;
    private Transform tras_rightBuffer;

    /// <summary>
    /// An icon's local X encodes its state: -48 is shown at rest, ±244 is the swing-out peak and
    /// -300 is hidden; the right side mirrors these as 48, -244 and 300.
    /// </summary>
    private Image _Image_l_cs; //I_left_crossDomain
    private Image _Image_l_xj; //I_left_power
    private Image _Image_l_sx; //I_left_restriction
    private Image _Image_l_ec; //I_left_doubleHealth
    private Image _Image_l_yq; //I_left_doubledamage
    private Image _Image_l_jh; //I_left_lockHP

    private Image _Image_r_cs;
    private Image _Image_r_xj;
    private Image _Image_r_sx;
    private Image _Image_r_ec;
    private Image _Image_r_yq;
    private Image _Image_r_jh;
    #endregion

    /// <summary>
    /// Parent of the timer text; Timer activates it and StopCorou deactivates it.
    /// </summary>
    private GameObject topBlock;
    /// <summary>
    /// Six slots per side, created in InitComponent and zeroed by ResetAllFightingState.
    /// </summary>
    private int[] arrLeftBuffer;
    private int[] arrRightBuffer;

    #region 模式按钮及信息页面字段
    /// <summary>
    /// Holds the switch, 1v1, 5v5 and info buttons as children 0 to 3; OpenUI and CloseUI slide it
    /// along X.
    /// </summary>
    private Transform tras_Container;
    private Button btnSwitch;
    private Button btn1v1;
    private Button btn5v5;
    private Button btnInfo;

    private GameObject infoPage;
    private const string _str_infoPage = "MainPage/InfoPage";
    private Image imgLeft;
    private Image imgRight;
    private Transform TopPanel;
    private Image imgInfoPage;
    /// <summary>
    /// Index into sprites of the info page on screen; a mode button saves it to
    /// GlobalVariable.IndexOfPager and the info button reloads it from there.
    /// </summary>
    private int idxPg;
    /// <summary>
    /// Filled from every sprite under Resources/InfoPage, in the order Resources.LoadAll returns
    /// them.
    /// </summary>
    public Sprite[] sprites;

    /// <summary>
    /// True while the button container is slid in; only OpenUI and CloseUI change it.
    /// </summary>
    private bool SwitchIsOpen;
    /// <summary>
    /// The running TopPanel move; it is killed before a new move or a snap so two tweens never
    /// drive the panel at once.
    /// </summary>
    private Tweener tweenerTop;
    /// <summary>
    /// Handle of the running Timer coroutine, used by StopCorou.
    /// </summary>
    private Coroutine corou;
    #endregion

    /// <summary>
    /// 组件初始化
    /// </summary>
    public override void InitComponent()
    {
        // 【组件中的名称及路径不可修改】
        _Text_Timer = transform.Find(_str_Text_Timer).GetComponent<Text>();
        topBlock = _Text_Timer.transform.parent.gameObject;
        _tmp_leftNum = transform.Find(_str_tmp_leftNum).GetComponent<TMPro.TextMeshProUGUI>();
        _tmp_rightNum = transform.Find(_str_tmp_rightNum).GetComponent<TMPro.TextMeshProUGUI>();

        //信息组件
        infoPage = transform.Find(_str_infoPage).gameObject;
        // InfoPage's children are taken by position: 0 is the page image, 1 the left arrow, 2 the
        // right arrow.
        imgInfoPage = infoPage.transform.GetChild(0).GetComponent<Image>();
        imgLeft = infoPage.transform.GetChild(1).GetComponent<Image>();
        imgRight = infoPage.transform.GetChild(2).GetComponent<Image>();

        //模式按钮组件
        TopPanel = transform.GetChild(0).GetChild(0);
        // Under the page's first child, index 0 is TopPanel, 1 holds the two buff containers and 3
        // holds the mode buttons.
        tras_Container = transform.GetChild(0).GetChild(3);
        btnSwitch = tras_Container.GetChild(0).GetComponent<Button>();
        btn1v1 = tras_Container.GetChild(1).GetComponent<Button>();
        btn5v5 = tras_Container.GetChild(2).GetComponent<Button>();
        btnInfo = tras_Container.GetChild(3).GetComponent<Button>();

        //增益组件：tras_leftBuffer, tras_rightBuffer
        tras_leftBuffer = transform.GetChild(0).GetChild(1).GetChild(0);
        tras_rightBuffer = transform.GetChild(0).GetChild(1).GetChild(1);

        _Image_l_cs = tras_leftBuffer.GetChild(0).GetComponent<Image>();
        _Image_l_xj = tras_leftBuffer.GetChild(1).GetComponent<Image>();
        _Image_l_sx = tras_leftBuffer.GetChild(2).GetComponent<Image>();
        _Image_l_ec = tras_leftBuffer.GetChild(3).GetComponent<Image>();
        _Image_l_yq = tras_leftBuffer.GetChild(4).GetComponent<Image>();
        _Image_l_jh = tras_leftBuffer.GetChild(5).GetComponent<Image>();

        _Image_r_cs = tras_rightBuffer.GetChild(0).GetComponent<Image>();
        _Image_r_xj = tras_rightBuffer.GetChild(1).GetComponent<Image>();
        _Image_r_sx = tras_rightBuffer.GetChild(2).GetComponent<Image>();
        _Image_r_ec = tras_rightBuffer.GetChild(3).GetComponent<Image>();
        _Image_r_yq = tras_rightBuffer.GetChild(4).GetComponent<Image>();
        _Image_r_jh = tras_rightBuffer.GetChild(5).GetComponent<Image>();

        // One slot per buff image on each side.
        arrLeftBuffer = new int[6];
        arrRightBuffer = new int[6];

        // Plain assignment replaces any delegate GameControler already held, so only this page's
        // text updates run for score changes.
        SingleFramework<GameControler>.Instance.actionAddLeft = count =>
        {
            _tmp_leftNum.text = count.ToString();
        };
        SingleFramework<GameControler>.Instance.actionAddRight = count =>
        {
            _tmp_rightNum.text = count.ToString();
        };

        //信息面板相关
        sprites = Resources.LoadAll<Sprite>("InfoPage");
    }

    /// <summary>
    /// 绑定事件
    /// </summary>
    public override void BindingEvent()
    {
        #region 模式按钮
        // The info button sets Time.timeScale to 0, so both mode buttons restore it before
        // starting a round.
        btn1v1.onClick.AddListener(() => {
            Debug.Log("1v1");
            infoPage.SetActive(false);
            // Saving the index lets the info page reopen on the same sprite next time.
            GlobalVariable.IndexOfPager = idxPg;

            //如果时空暂停，需要重置为原比率。
            Time.timeScale = 1f;

            // Kill(false) stops the tween where it is rather than jumping to its end, so the new
            // move starts from the panel's current Y.
            if (tweenerTop != null)
                tweenerTop.Kill(false);
            // 1v1 rests TopPanel at Y 0; the 5v5 handler uses Y -168.
            tweenerTop = TopPanel.DOLocalMoveY(0, 0.6f).SetEase(Ease.OutQuart);

            // Set to 1 here and to 5 in the 5v5 handler.
            GlobalVariable.OVERCOUNTER = 1;
            ResetAllFightingState();
            CloseUI();

        });

        // Same steps as the 1v1 handler, differing only in the panel Y of -168 and the counter
        // value of 5.
        btn5v5.onClick.AddListener(() => {
            Debug.Log("5v5");
            infoPage.SetActive(false);
            GlobalVariable.IndexOfPager = idxPg;

            Time.timeScale = 1f;

            if (tweenerTop != null)
                tweenerTop.Kill(false);
            tweenerTop = TopPanel.DOLocalMoveY(-168, 0.6f).SetEase(Ease.OutQuart);

            GlobalVariable.OVERCOUNTER = 5;
            ResetAllFightingState();
            CloseUI();
        });
        #endregion

        // Opening info pauses scaled time and snaps TopPanel to the origin instead of tweening it.
        btnInfo.onClick.AddListener(() => {
            //信息页面相关
            infoPage.SetActive(true);
            idxPg = GlobalVariable.IndexOfPager;
            
            if (tweenerTop != null)
                tweenerTop.Kill(false);
            // The direct assignment after the kill leaves no tween that could move the panel
            // again.
            TopPanel.localPosition = new Vector3(0, 0);

            // With timeScale 0, the WaitForSeconds in Timer stops advancing, so a running
            // countdown freezes until a mode button sets it back to 1.
            Time.timeScale = 0f;

            // A stored index past the end wraps to the first page; for example, with 4 sprites a
            // stored 4 becomes 0.
            if (idxPg >= sprites.Length)
                idxPg = 0;
            imgInfoPage.sprite = sprites[idxPg];
        });

        #region 对战区域UI操作事件
        // Toggles on SwitchIsOpen, which OpenUI and CloseUI set at once rather than when the tween
        // ends, so a click in mid-slide reverses the direction.
        btnSwitch.onClick.AddListener(() => {
            if (!SwitchIsOpen)
                OpenUI();
            else
                CloseUI();
        });

        // Steps back with wraparound; with 5 sprites, index 0 becomes 4.
        C_EventTrigger.Add_PointEvent(imgLeft.gameObject, C_TriggerType_Point.PointerDown, (data) => {
            if (idxPg - 1 < 0)
                idxPg = sprites.Length - 1;
            else
                idxPg--;

            imgInfoPage.sprite = sprites[idxPg];
        });

        // Steps forward with wraparound; with 5 sprites, index 4 becomes 0.
        C_EventTrigger.Add_PointEvent(imgRight.gameObject, C_TriggerType_Point.PointerDown, (data) => {
            if (idxPg + 1 >= sprites.Length)
                idxPg = 0;
            else
                idxPg++;

            imgInfoPage.sprite = sprites[idxPg];
        });
        #endregion
    }

    #region ButtonSwitch
    /// <summary>
    /// 打开模式切换按钮
    /// </summary>
    private void OpenUI()
    {
        // Open means rotation 0 and container X 450; CloseUI uses 180 and 1250, and both take 0.44
        // s.
        btnSwitch.transform.DORotate(new Vector3(0, 0, 0), .44f);
        tras_Container.DOLocalMoveX(450, .44f);
        SwitchIsOpen = true;
    }

    /// <summary>
    /// 关闭模式切换按钮
    /// </summary>
    private void CloseUI()
    {
        btnSwitch.transform.DORotate(new Vector3(0, 0, 180), .44f);
        tras_Container.DOLocalMoveX(1250, .44f);
        SwitchIsOpen = false;
    }
    #endregion

    #region 增益效果展示：获得=》出现
    /// <summary>
    /// A sideFlag of -1 means the left side and any other value the right. Cases 0 and 1 slide the
    /// icon to rest and leave it there, while cases 2 to 4 swing it out to ±244 and back to rest
    /// over 2.4 s. Case 5 and out-of-range indices do nothing.
    /// </summary>
    public void GetBuffer(int sideFlag, int bufferIndex)
    {
        if (sideFlag == -1)
        {
            switch (bufferIndex)
            {
                case 0: _Image_l_cs.transform.DOLocalMoveX(-48, .32f).SetEase(Ease.OutQuint); break; //I_left_crossDomain
                case 1: _Image_l_xj.transform.DOLocalMoveX(-48, .32f).SetEase(Ease.OutQuint); break; //I_left_power
                case 2: _Image_l_ec.transform.DOLocalMoveX(244, 1.2f).SetEase(Ease.OutQuint).OnComplete(() => { _Image_l_ec.transform.DOLocalMoveX(-48, 1.2f).SetEase(Ease.InQuint); }); break; //I_left_doubleHealth
                // The switch index does not match the child order here: case 3 moves sx, which is
                // child 2, and case 2 moves ec, which is child 3.
                case 3: SingleFramework<BufferEffects>.Instance.showBuffer(-1, (int)CountBuffer.Restriction); _Image_l_sx.transform.DOLocalMoveX(244, 1.2f).SetEase(Ease.OutQuint).OnComplete(() => { _Image_l_sx.transform.DOLocalMoveX(-48, 1.2f).SetEase(Ease.InQuint); }); break; //I_left_restriction
                case 4: SingleFramework<BufferEffects>.Instance.showBuffer(-1, (int)CountBuffer.Doubledamage); _Image_l_yq.transform.DOLocalMoveX(244, 1.2f).SetEase(Ease.OutQuint).OnComplete(() => { _Image_l_yq.transform.DOLocalMoveX(-48, 1.2f).SetEase(Ease.InQuint); }); break; //I_left_doubledamage
                case 5: break; //I_left_lockHP 
            }
        }
        else
        {
            switch (bufferIndex)
            {
                // On the right, cases 0 and 1 take 1 s with DOTween's default ease, unlike the
                // left's 0.32 s OutQuint.
                case 0: _Image_r_cs.transform.DOLocalMoveX(48, 1f); break; //I_left_crossDomain
                case 1: _Image_r_xj.transform.DOLocalMoveX(48, 1f); break; //I_left_power
                case 2: _Image_r_ec.transform.DOLocalMoveX(-244, 1.2f).SetEase(Ease.OutQuint).OnComplete(() => { _Image_r_ec.transform.DOLocalMoveX(48, 1.2f).SetEase(Ease.InQuint); }); break; //I_left_doubleHealth
                case 3: SingleFramework<BufferEffects>.Instance.showBuffer(1, (int)CountBuffer.Restriction); _Image_r_sx.transform.DOLocalMoveX(-244, 1.2f).SetEase(Ease.OutQuint).OnComplete(() => { _Image_r_sx.transform.DOLocalMoveX(48, 1.2f).SetEase(Ease.InQuint); }); break; //I_left_restriction
                case 4: SingleFramework<BufferEffects>.Instance.showBuffer(1, (int)CountBuffer.Doubledamage); _Image_r_yq.transform.DOLocalMoveX(-244, 1.2f).SetEase(Ease.OutQuint).OnComplete(() => { _Image_r_yq.transform.DOLocalMoveX(48, 1.2f).SetEase(Ease.InQuint); }); break; //I_left_doubledamage
                case 5: break; //I_left_lockHP 
            }
        }

    }
    #endregion

    #region 增益效果触发：触发=》显示=》消失
    /// <summary>
    /// Cases 0, 1 and 5 start the matching BufferEffects effect, then swing the icon to ±244 and on
    /// to ±300, so it ends hidden. Cases 2 to 4 do nothing. Case 5 is the only place the jh images
    /// move.
    /// </summary>
    public void TriggerBuffer(int sideFlag, int bufferIndex)
    {
        if (sideFlag == -1)
        {
            switch (bufferIndex)
            {
                case 0: SingleFramework<BufferEffects>.Instance.showBuffer(-1, (int)CountBuffer.CrossDomain); _Image_l_cs.transform.DOLocalMoveX(244, 1.2f).SetEase(Ease.OutQuint).OnComplete(() => { _Image_l_cs.transform.DOLocalMoveX(-300, 1.2f).SetEase(Ease.InQuint); }); break; //I_left_crossDomain
                case 1: SingleFramework<BufferEffects>.Instance.showBuffer(-1, (int)CountBuffer.Power); _Image_l_xj.transform.DOLocalMoveX(244, 1.2f).SetEase(Ease.OutQuint).OnComplete(() => { _Image_l_xj.transform.DOLocalMoveX(-300, 1.2f).SetEase(Ease.InQuint); }); break; //I_left_power
                case 2: break; //I_left_doubleHealth
                case 3: break; //I_left_restriction
                case 4: break; //I_left_doubledamage
                case 5: SingleFramework<BufferEffects>.Instance.showBuffer(-1, (int)CountBuffer.LockHP); _Image_l_jh.transform.DOLocalMoveX(244, 1.2f).SetEase(Ease.OutQuint).OnComplete(() => { _Image_l_jh.transform.DOLocalMoveX(-300, 1.2f).SetEase(Ease.InQuint); }); break; //I_left_lockHP 
            }
        }
        else
        {
            switch (bufferIndex)
            {
                case 0: SingleFramework<BufferEffects>.Instance.showBuffer(1, (int)CountBuffer.CrossDomain); _Image_r_cs.transform.DOLocalMoveX(-244, 1.2f).SetEase(Ease.OutQuint).OnComplete(() => { _Image_r_cs.transform.DOLocalMoveX(300, 1.2f).SetEase(Ease.InQuint); }); break; //I_left_crossDomain
                case 1: SingleFramework<BufferEffects>.Instance.showBuffer(1, (int)CountBuffer.Power); _Image_r_xj.transform.DOLocalMoveX(-244, 1.2f).SetEase(Ease.OutQuint).OnComplete(() => { _Image_r_xj.transform.DOLocalMoveX(300, 1.2f).SetEase(Ease.InQuint); }); break; //I_left_power
                case 2: break; //I_left_doubleHealth
                case 3: break; //I_left_restriction
                case 4: break; //I_left_doubledamage
                case 5: SingleFramework<BufferEffects>.Instance.showBuffer(1, (int)CountBuffer.LockHP); _Image_r_jh.transform.DOLocalMoveX(-244, 1.2f).SetEase(Ease.OutQuint).OnComplete(() => { _Image_r_jh.transform.DOLocalMoveX(300, 1.2f).SetEase(Ease.InQuint); }); break; //I_left_lockHP 
            }
        }
    }
    #endregion

    #region 增益效果移除：直接消失
    /// <summary>
    /// Slides the icon straight to ±300 in 0.32 s. Unlike the Reset methods it does not call DOKill
    /// first, so a swing started by GetBuffer keeps its OnComplete return move.
    /// </summary>
    public void RemoveBuffer(int sideFlag, int bufferIndex)
    {

        if (sideFlag == -1)
        {
            switch (bufferIndex)
            {
                case 0: _Image_l_cs.transform.DOLocalMoveX(-300, .32f).SetEase(Ease.OutQuint); break; //I_left_crossDomain
                case 1: _Image_l_xj.transform.DOLocalMoveX(-300, .32f).SetEase(Ease.OutQuint); break; //I_left_power
                case 2: _Image_l_ec.transform.DOLocalMoveX(-300, .32f).SetEase(Ease.OutQuint); break; //I_left_doubleHealth
                case 3: _Image_l_sx.transform.DOLocalMoveX(-300, .32f).SetEase(Ease.OutQuint); break; //I_left_restriction
                case 4: _Image_l_yq.transform.DOLocalMoveX(-300, .32f).SetEase(Ease.OutQuint); break; //I_left_doubledamage
                case 5: break; //I_left_lockHP 
            }
        }
        else
        {
            switch (bufferIndex)
            {
                case 0: _Image_r_cs.transform.DOLocalMoveX(300, .32f).SetEase(Ease.OutQuint); break; //I_left_crossDomain
                case 1: _Image_r_xj.transform.DOLocalMoveX(300, .32f).SetEase(Ease.OutQuint); break; //I_left_power
                case 2: _Image_r_ec.transform.DOLocalMoveX(300, .32f).SetEase(Ease.OutQuint); break; //I_left_doubleHealth
                case 3: _Image_r_sx.transform.DOLocalMoveX(300, .32f).SetEase(Ease.OutQuint); break; //I_left_restriction
                case 4: _Image_r_yq.transform.DOLocalMoveX(300, .32f).SetEase(Ease.OutQuint); break; //I_left_doubledamage
                case 5: break; //I_left_lockHP 
            }
        }
    }

    /// <summary>
    /// DOKill stops each icon's tweens before their OnComplete return moves can start, so every
    /// icon ends at -300. The jh image is not touched here.
    /// </summary>
    public void ResetLeftBuffer()
    {
        _Image_l_cs.transform.DOKill(); _Image_l_cs.transform.DOLocalMoveX(-300, .32f).SetEase(Ease.OutQuint); //I_left_crossDomain
        _Image_l_xj.transform.DOKill(); _Image_l_xj.transform.DOLocalMoveX(-300, .32f).SetEase(Ease.OutQuint); //I_left_power
        _Image_l_ec.transform.DOKill(); _Image_l_ec.transform.DOLocalMoveX(-300, .32f).SetEase(Ease.OutQuint); //I_left_doubleHealth
        _Image_l_sx.transform.DOKill(); _Image_l_sx.transform.DOLocalMoveX(-300, .32f).SetEase(Ease.OutQuint); //I_left_restriction
        _Image_l_yq.transform.DOKill(); _Image_l_yq.transform.DOLocalMoveX(-300, .32f).SetEase(Ease.OutQuint); //I_left_doubledamage
    }

    /// <summary>
    /// Mirror of ResetLeftBuffer, moving the right-side icons to X 300.
    /// </summary>
    public void ResetRightBuffer()
    {
        _Image_r_cs.transform.DOKill(); _Image_r_cs.transform.DOLocalMoveX(300, .32f).SetEase(Ease.OutQuint); //I_left_crossDomain
        _Image_r_xj.transform.DOKill(); _Image_r_xj.transform.DOLocalMoveX(300, .32f).SetEase(Ease.OutQuint); //I_left_power
        _Image_r_ec.transform.DOKill(); _Image_r_ec.transform.DOLocalMoveX(300, .32f).SetEase(Ease.OutQuint); //I_left_doubleHealth
        _Image_r_sx.transform.DOKill(); _Image_r_sx.transform.DOLocalMoveX(300, .32f).SetEase(Ease.OutQuint); //I_left_restriction
        _Image_r_yq.transform.DOKill(); _Image_r_yq.transform.DOLocalMoveX(300, .32f).SetEase(Ease.OutQuint); //I_left_doubledamage
    }
    #endregion

    #region 定时器
    /// <summary>
    /// Stopping first ensures only one countdown runs, and it restarts at 15.
    /// </summary>
    public void StartTimer()
    {
        StopCorou();
        corou = StartCoroutine(Timer());
    }

    /// <summary>
    /// Hides topBlock even when no coroutine has been started.
    /// </summary>
    public void StopCorou()
    {
        if (corou != null)
        {
            StopCoroutine(corou);
        }
        topBlock.gameObject.SetActive(false);
    }

    /// <summary>
    /// Counts 15 seconds of scaled time, then resets the fight and raises the timeout.
    /// </summary>
    private IEnumerator Timer()
    {
        topBlock.gameObject.SetActive(true);
        int circleNum = 15;
        for (int i = 0; i < circleNum; i++)
        {
            // i = 0 shows 15 and i = 14 shows 1, so 0 is never displayed.
            _Text_Timer.text = (circleNum - i).ToString();
            yield return new WaitForSeconds(1f);
        }

        StopCorou();

        #region 清場
        ResetAllFightingState();
        #endregion

        topBlock.gameObject.SetActive(false);
        // The callback runs only after the reset, so listeners see a cleared fight; the null check
        // covers the case where nothing is subscribed.
        if (TimeoutCallBack != null)
        {
            TimeoutCallBack();
        }
    }
    #endregion

    #region 关键性操作逻辑

    /// <summary>
    /// 复位
    /// </summary>
    public void ResetAllFightingState()
    {
        // Walks every trackable Vuforia knows of, whether or not it is tracked now; entries
        // lacking MyTrackabler or a selfAI are skipped.
        var trackableBehaviours = TrackerManager.Instance.GetStateManager().GetTrackableBehaviours();
        foreach (var trackableBehaviour in trackableBehaviours)
        {
            var tracker = trackableBehaviour.GetComponent<MyTrackabler>();
            if (tracker != null && tracker.selfAI != null)
                tracker.selfAI.resetModelInfo();
        }

        SingleFramework<GameControler>.Instance.Clear();

        // The chained assignment zeroes the same index on both sides in one pass.
        for (int i = 0; i < 6; i++)
            arrLeftBuffer[i] = arrRightBuffer[i] = 0;

        // Both calls kill running icon tweens and slide every icon except jh off screen.
        ResetLeftBuffer();
        ResetRightBuffer();
    }
    #endregion
}
