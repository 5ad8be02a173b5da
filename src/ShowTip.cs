/*
 * Offers static shortcuts for on-screen feedback: each method hands its arguments to the Instance
 * of one singleton module (debug log, waiting spinner, message panels, floating tips, fading
 * message, loading bars, FPS display), so callers need no component reference. Object overloads
 * turn their argument into a string and then take the string path. The short StartWaiting overload
 * supplies a fixed message. Call order within each module, such as starting a wait before ending
 * it, is left to that module and is not checked here.
 */
using UnityEngine;

/// <summary>
/// 提示类
/// </summary>
public class ShowTip
{
    /// <summary>
    /// 打印一段Log信息
    /// </summary>
    /// <param name="debugContent">打印内容</param>
    public static void Debug(string debugContent)
    {
        // Both Debug overloads end here, so DebugModular decides where logs appear.
        SingleFramework<DebugModular>.Instance._DEBUG(debugContent);
    }
    /// <summary>
    /// 打印一段Log信息
    /// </summary>
    /// <param name="debugContent">打印内容</param>
    public static void Debug(object obj)
    {
        // A null obj throws NullReferenceException here, before DebugModular is reached.
        ShowTip.Debug(obj.ToString());
    }
    /// <summary>
    /// 手机端输出log面板
    /// </summary>
    /// <param name="FilterWord">筛选过滤关键词,默认无</param>
    /// <param name="maxBugCounter">屏幕上最大输出bug数量，默认100</param>
    public static void TurnOnDebug(string FilterWord = "", int maxBugCounter = 100)
    {
        SingleFramework<DebugModular>.Instance.TurnOnDebug(FilterWord, maxBugCounter);
    }


    #region 加载指示框
	/// <summary>
	/// 开始加载指示条
	/// </summary>
	/// <param name="_actionWaitedEnd">当结束指示器时候回调</param>
	/// <param name="_waitingPipeline">指示器识别ID号,用于停止使用</param>
	public static void StartWaiting(System.Action _actionWaitedEnd = null,int _waitingPipeline = 0)
    {
        // Passes a fixed wait message and no title, so WaitingModular's default title applies;
        // only the first of several overlapping waits sets the texts.
        SingleFramework<WaitingModular>.Instance.StartWaiting("请稍等...", _actionWaitedEnd, _waitingPipeline);
    }

    /// <summary>
    /// 开始加载指示条
    /// </summary>
    /// <param name="waitingMessage">等待信息</param>
    /// <param name="_actionWaitedEnd">当结束指示器时候回调</param>
    /// <param name="_waitingPipeline">指示器识别ID号,用于停止使用</param>
    /// <param name="waitingTitle">指示器抬头</param>
    public static void StartWaiting(string waitingMessage = "请稍等...", System.Action _actionWaitedEnd = null, int _waitingPipeline = 0, string waitingTitle = "提示信息")
    {
        SingleFramework<WaitingModular>.Instance.StartWaiting(waitingMessage, _actionWaitedEnd, _waitingPipeline, waitingTitle);
    }

    /// <summary>
    /// 开始加载指示条,可以设置指示条超时
    /// </summary>
    /// <param name="waitingMessage">等待信息</param>
    /// <param name="_waitingTimeOut">等待超时时间</param>
    /// <param name="_actionWaitedEnd">当结束指示器时候回调</param>
    /// <param name="_waitingPipeline">指示器识别ID号,用于停止使用</param>
    /// <param name="waitingTitle">指示器抬头</param>
    public static void StartWaitingWithTimeOut(string waitingMessage,float _waitingTimeOut, System.Action _actionWaitedEnd = null, System.Action _actionWaitedTimeOut = null, int _waitingPipeline = 0, string waitingTitle = "提示信息")
    {
        // A timeout of zero or less never expires, and a positive one counts from this call; only
        // one of the two callbacks ever fires.
        SingleFramework<WaitingModular>.Instance.StartWaitingWithTimeOut(waitingMessage,_waitingTimeOut, _actionWaitedEnd,_actionWaitedTimeOut, _waitingPipeline, waitingTitle);
    }

    /// <summary>
    /// 手动停止指示条
    /// </summary>
    /// <param name="_waitingPipeline">需要停止的指示条ID</param>
    public static void EndWaiting(int _waitingPipeline = 0)
    {
        // Ends the first waiting entry with this ID and runs its end callback; an ID that is not
        // waiting does nothing.
        SingleFramework<WaitingModular>.Instance.EndWaiting(_waitingPipeline);
    }
    /// <summary>
    /// 全部停止指示条
    /// </summary>
    public static void EndWaitingALL()
    {
        // Clears all waits and runs each pending end callback, but not their timeout callbacks;
        // waits started inside those callbacks remain.
        SingleFramework<WaitingModular>.Instance.EndWaitingALL();
    }
    #endregion

    #region 文本提示窗
    /// <summary>
    /// 打开提示窗口,带按钮
    /// </summary>
    /// <param name="content">窗体内容</param>
    /// <param name="OnClickKnow">点击确定执行的委托</param>
    /// <param name="title">窗体标题,如果不写默认为'提示信息'</param>
    /// <param name="btnKnowName">按钮名字,如果不写默认为'我知道了'</param>
    public static void ShowPanelMessage_Text(string content, System.Action OnClickKnow = null, string title = "提示信息", string btnKnowName = "我知道了")
    {
        // The callback and the labels go to PanelKonwModular unchanged.
        SingleFramework<PanelKonwModular>.Instance.ShowPanelMessage_Text(content, OnClickKnow, title, btnKnowName);
    }


    #endregion

    #region 二选一窗口
    /// <summary>
    /// 二选一关闭打开面板
    /// </summary>
    /// <param name="content">内容</param>
    /// <param name="OnClickYes">确定委托</param>
    /// <param name="OnClickNo">取消委托</param>
    /// <param name="title">标题</param>
    /// <param name="btnApplyName">确定按钮名称</param>
    /// <param name="btnCancelName">取消按钮名字</param>
    public static void ShowPanelMessage_Result(string content, System.Action OnClickYes = null, System.Action OnClickNo = null, string title = "提示信息", string btnApplyName = "好的", string btnCancelName = "取消")
    {
        // Both callbacks and all labels go unchanged to PanelResultModular.
        SingleFramework<PanelResultModular>.Instance.ShowPanelMessage_Result(content, OnClickYes, OnClickNo, title, btnApplyName, btnCancelName);
    }

    #endregion


    public static void TipAddUp(object obj)
    {
        // A null obj throws NullReferenceException before the string overload runs.
        ShowTip.TipAddUp(obj.ToString());
    }
    public static void TipAddUp(string content)
    {
        // The text floats upward; when every pooled text is busy, the message waits until one
        // finishes.
        SingleFramework<TipUpADDModular>.Instance.TipAddUp(content);
    }

    public static void TipAddLeft(object obj)
    {
        // A null obj throws NullReferenceException before the string overload is reached.
        ShowTip.TipAddLeft(obj.ToString());
    }
    public static void TipAddLeft(string content)
    {
        // The text slides left; messages beyond the pool size wait for a text to finish.
        SingleFramework<TipLeftADDModular>.Instance.TipAddLeft(content);
    }


    /// <summary>
    ///  显示一个使用文本提示对话框，并在三秒后关闭。
    /// </summary>
    /// <param name="content">提示内容</param>
    /// <param name="defaultDelayTime">消失时间</param>
    public static void ShowDelayHideMessage(string content, float defaultDelayTime = 3)
    {
        // A new call kills the running fade and restarts it from full opacity over
        // defaultDelayTime, so the latest message replaces any that is still showing.
        SingleFramework<TipDelayHideModular>.Instance.ShowDelayHideMessage(content, defaultDelayTime);
    }

    #region 加载进度框
    
    public static void StartLoading(string tips = "这里是温馨提示~",System.Action _actionLoadingEnd = null)
    {
        // The tip text and the end callback go to LoadingModular unchanged.
        SingleFramework<LoadingModular>.Instance.StartLoading(tips, _actionLoadingEnd);
    }

    public static void UpdateLoadingProcess(float newProcess)
    {
        // The value is passed on as given, without clamping.
        SingleFramework<LoadingModular>.Instance.UpdateLoadingProcess(newProcess);
    }

    public static void EndLoading()
    {
        SingleFramework<LoadingModular>.Instance.EndLoading();
    }
    

    #endregion

    #region 数据下载框
    
    public static void StartProcessLoading()
    {
        // First step of the download display sequence listed below.
        SingleFramework<LoadingProcessModular>.Instance.StartProcessLoading();
    }
    /*
     * LoadingProcessModular使用流程：
     * 启动             StartProcessLoading() 
     * 第一段进度条     StartFirstProcess()   
     * 不同的进度条指示 UpdateDataProcess() / UpdateNumProcess()
     * 提示完成关闭     EndProcess()  / CloseProcess() 
     * 
     */

    /// <summary>
    /// 初始化数据下载长度
    /// </summary>
    /// <param name="firstDataLength">下载数据总长度（单位K）</param>
    /// <param name="allNeedDownloadCounter">需要下载的数据总数</param>
    public static void StartFirstProcess(float firstDataLength, int allNeedDownloadCounter)
    {
        // Sets the totals before any UpdateDataProcess or UpdateNumProcess call in the listed
        // sequence.
        SingleFramework<LoadingProcessModular>.Instance.StartFirstProcess(firstDataLength, allNeedDownloadCounter);
    }

    /// <summary>
    /// 更新现实_下载进度条
    /// </summary>
    /// <param name="now">当前长度</param>
    /// <param name="max">下载长度</param>
    public static void UpdateDataProcess(float now, float max)
    {
        // Both values pass through unchanged; no division or clamping happens here.
        SingleFramework<LoadingProcessModular>.Instance.UpdateDataProcess(now, max);
    }
    /// <summary>
    /// 更新显示 _百分比进度条+数量比例
    /// </summary>
    /// <param name="nowCounter">目前完成数量</param>
    /// <param name="maxCounter">总量</param>
    public static void UpdateNumProcess(int nowCounter, int maxCounter)
    {
        // The counts pass through unchanged, with no check that the current count stays within the
        // total.
        SingleFramework<LoadingProcessModular>.Instance.UpdateNumProcess(nowCounter, maxCounter);
    }

    /// <summary>
    /// 完成加载展示
    /// </summary>
    /// <param name="showTipInfo">展示的ShowTip 内容</param>
    /// <param name="_EndProcess">镜像下载完成后的事件，该事件委托作用在loadingProcess调用完之后</param>
    public static void EndProcess(string showTipInfo, System.Action _EndProcess = null)
    {
        // One of the two closing calls in the sequence; CloseProcess is the other.
        SingleFramework<LoadingProcessModular>.Instance.EndProcess(showTipInfo,_EndProcess);
    }

    /// <summary>
    /// 直接关闭下载进度条_没有动画效果
    /// </summary>
    public static void CloseProcess()
    {
        SingleFramework<LoadingProcessModular>.Instance.CloseProcess();
    }
    /// <summary>
    /// 更新Tip信息
    /// </summary>
    /// <param name="contentTip">Tip信息</param>
    public static void ChangeTip(string contentTip)
    {
        SingleFramework<LoadingProcessModular>.Instance.ChangeTip(contentTip);
    }

    #endregion


    #region FPS

    /// <summary>
    /// 开关Fps状态
    /// </summary>
    public static void StartFpsCheck()
    {
        SingleFramework<FPSModular>.Instance.StartFpsCheck();
    }
    public static void StopFpsCheck()
    {
        // Counterpart of StartFpsCheck.
        SingleFramework<FPSModular>.Instance.StopFpsCheck();
    }
    
    #endregion
}
