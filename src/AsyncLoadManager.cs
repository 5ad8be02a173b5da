/*
 * Counts a batch of coroutine loads and fires one callback when all of them are done. Creating a
 * CoroutineInfo registers it here, and setting its state to Over reports one completion. When
 * completions reach the number registered, every tracked coroutine is stopped, the counters and
 * list are reset, and the stored callback runs.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


public class AsyncLoadManager : SingleFramework<AsyncLoadManager>
{
    public int pipeLineAllCounter = 0;
    public int pipeLineOverCounter = 0;

    private object precessLock = new object();
    List<CoroutineInfo> lstCoroutinePipeLine = new List<CoroutineInfo>();
    System.Action AllOverCallBack;

    /// <summary>
    /// The callback stays set after it fires, so it also runs for later batches.
    /// </summary>
    public void OnAllOverCallBack(System.Action allOverCallBack)
    {
        this.AllOverCallBack = allOverCallBack;
    }


    /// <summary>
    /// 添加进入加载任务
    /// </summary>
    public bool Add2PipeLine(CoroutineInfo coroutineInfo)
    {
        lock (precessLock)
        {
            for (int i = 0; i < SingleFramework<AsyncLoadManager>.Instance.lstCoroutinePipeLine.Count; i++)
            {
                // Registering an ID again replaces the old entry without raising the total, so the
                // batch still waits for one completion per ID.
                if (lstCoroutinePipeLine[i].coroutineID == coroutineInfo.coroutineID)
                {
                    lstCoroutinePipeLine[i] = coroutineInfo;
                    return false;
                }
            }
            lstCoroutinePipeLine.Add(coroutineInfo);
            this.pipeLineAllCounter++;
            return true;

        }
    }
    /// <summary>
    /// 加载结束后检查
    /// </summary>
    public bool SingleOverThenCheck()
    {
        lock (precessLock)
        {
            pipeLineOverCounter++;
            // Example: with two IDs registered, the first Over gives 1 of 2 and returns false, and
            // the second gives 2 of 2 and finishes the batch. Each entry must report Over once,
            // because a repeat counts again.
            if (this.pipeLineOverCounter != this.pipeLineAllCounter) return false;
            else
            {
                // The reset runs before the callback, so the callback can start a new batch from
                // zero.
                ClearPipeLine();
                if (this.AllOverCallBack != null)
                {
                    this.AllOverCallBack();
                }
                return true;
            }

        }
    }
    /// <summary>
    /// 清空流水线计数
    /// </summary>
    void ClearPipeLine()
    {
        for (int i = 0; i < lstCoroutinePipeLine.Count; i++)
        {
            StopCoroutine(lstCoroutinePipeLine[i].coroutine);
        }
        pipeLineAllCounter = 0;
        pipeLineOverCounter = 0;
        lstCoroutinePipeLine.Clear();
    }
}

public class CoroutineInfo
{
    public int coroutineID;

    private CoroutineState _coroutineState;

    public UnityEngine.Coroutine coroutine;


    public CoroutineInfo(int _coroutineID)
    {
        this.coroutineState = CoroutineState.None;
        this.coroutineID = _coroutineID;
        SingleFramework<AsyncLoadManager>.Instance.Add2PipeLine(this);
    }

    /// <summary>
    /// A completion is reported only when the value set is Over, and setting Over twice reports
    /// twice.
    /// </summary>
    public CoroutineState coroutineState
    {
        set
        {
            this._coroutineState = value;
            if (value == CoroutineState.Over)
                SingleFramework<AsyncLoadManager>.Instance.SingleOverThenCheck();
        }

        get
        {
            return _coroutineState;
        }
    }
}
