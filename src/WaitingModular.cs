/*
 * Shows one spinning wait overlay shared by any number of requests, each tagged with an integer
 * pipeline ID and kept in LstWaitingItems. The first request shows the panel with its texts and
 * starts UpdateWaiting, which turns the image, advances timeCounter and expires timed-out
 * requests. Later requests only join the list. Removing the last request, whether by EndWaiting,
 * EndWaitingALL or a timeout, hides the panel and stops the coroutine. Each removed request fires
 * its end or timeout callback once, if that callback is set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class WaitingModular : SingleFramework<WaitingModular>
{
    /// <summary>
    /// Seconds between spinner steps; also the amount added to timeCounter on each step.
    /// </summary>
    public float secondPerFrameWaiting = 0.2f;
    GameObject _gameobj_Waiting_Modular;
    Image _Image_waitImage;
    Text _Text_TipContent, _Text_TipTitle;
    Coroutine WaitingCoroutine;
    /// <summary>
    /// Seconds counted since the overlay was last shown; reset only when the first request arrives.
    /// </summary>
    float timeCounter;
    public class WaitingItem
    {
        public int waitingPipeline;
        public Action actionWaitedEnd;
        public Action actionWaitedTimeOut;
        /// <summary>
        /// Absolute deadline on timeCounter; zero or less never expires.
        /// </summary>
        public float waitingTimeOut;
    }
    public List<WaitingItem> LstWaitingItems = new List<WaitingItem>();

    public override void Init()
    {
        _gameobj_Waiting_Modular = transform.GetChild(0).gameObject;
        _Image_waitImage = _gameobj_Waiting_Modular.transform.GetChild(0).GetChild(0).GetComponent<Image>();
        _Text_TipContent = _gameobj_Waiting_Modular.transform.GetChild(0).GetChild(1).GetComponent<Text>();
        _Text_TipTitle = _gameobj_Waiting_Modular.transform.GetChild(0).GetChild(2).GetComponent<Text>();
    }

    /// <summary>
    /// 使用加载指示条
    /// </summary>
    /// <param name="waitingMessage">等待信息</param>
    /// <param name="_actionWaitedEnd">当结束指示器时候回调</param>
    /// <param name="_waitingPipeline">指示器识别ID号,用于停止使用</param>
    /// <param name="waitingTitle">指示器抬头</param>
    public void StartWaiting(string waitingMessage = "请稍等...", Action _actionWaitedEnd = null, int _waitingPipeline = 0, string waitingTitle = "提示信息")
    {
        StartWaitingWithTimeOut(waitingMessage, 0, _actionWaitedEnd, null, _waitingPipeline, waitingTitle);
    }

    /// <summary>
    /// 使用加载指示条
    /// </summary>
    /// <param name="waitingMessage">等待信息</param>
    /// <param name="_waitingTimeOut">等待超时时间</param>
    /// <param name="_actionWaitedEnd">当结束指示器时候回调</param>
    /// <param name="_waitingPipeline">指示器识别ID号,用于停止使用</param>
    /// <param name="waitingTitle">指示器抬头</param>
    public void StartWaitingWithTimeOut(string waitingMessage, float _waitingTimeOut, Action _actionWaitedEnd = null, Action _actionWaitedTimeOut = null, int _waitingPipeline = 0, string waitingTitle = "提示信息")
    {
        // A pipeline ID that is already waiting is ignored, so the entry keeps its first callbacks
        // and timeout.
        if (ExistInLst(_waitingPipeline)){ return; }

        var item = new WaitingItem();
        item.waitingPipeline = _waitingPipeline;
        item.actionWaitedEnd = _actionWaitedEnd;
        item.actionWaitedTimeOut = _actionWaitedTimeOut;
        item.waitingTimeOut = _waitingTimeOut;

        if (LstWaitingItems.Count > 0)
        {
            if (item.waitingTimeOut > 0)
            {
                // Converts the relative timeout to an absolute deadline: a request added at
                // timeCounter 1.0 with timeout 2 expires once the counter reaches 3.0.
                item.waitingTimeOut += timeCounter;
            }
        }
        else
        {
            _gameobj_Waiting_Modular.gameObject.SetActive(true);
            // Only the first request sets the texts; later messages and titles are not shown.
            _Text_TipContent.text = waitingMessage;
            _Text_TipTitle.text = waitingTitle;
            WaitingCoroutine = StartCoroutine(UpdateWaiting(secondPerFrameWaiting));
            // StartCoroutine runs UpdateWaiting only up to its first wait, so this reset still
            // comes before the first increment.
            timeCounter = 0;
        }
        LstWaitingItems.Add(item);
    }

    public void EndWaiting(int _waitingPipeline = 0)
    {
        for (int i = 0; i < LstWaitingItems.Count; i++)
        {
            if (LstWaitingItems[i].waitingPipeline.Equals(_waitingPipeline))
            {
                var item = LstWaitingItems[i];
                // Removed before the callback runs, so the callback can restart the same pipeline
                // ID.
                LstWaitingItems.RemoveAt(i);
                if (LstWaitingItems.Count == 0)
                {                    
                    _gameobj_Waiting_Modular.gameObject.SetActive(false);
                    StopCoroutine(WaitingCoroutine);
                }
                if (item.actionWaitedEnd != null) { item.actionWaitedEnd(); item.actionWaitedEnd = null; item.actionWaitedTimeOut = null; }
                // Only the first matching entry is handled; unknown IDs change nothing.
                break;
            }
        }
    }

    public void EndWaitingALL()
    {

        // Snapshot and clear before running callbacks, so waits started inside them survive and
        // the loop is not disturbed.
        var items = LstWaitingItems.ToArray();
        LstWaitingItems.Clear();
        _gameobj_Waiting_Modular.gameObject.SetActive(false);
        if (WaitingCoroutine != null)
        {
            StopCoroutine(WaitingCoroutine);
        }

        for (int i = 0; i < items.Length; i++)
        {

            var item = items[i];
            if (item.actionWaitedEnd != null) { item.actionWaitedEnd(); item.actionWaitedEnd = null; item.actionWaitedTimeOut = null; }

        }
    }
    bool ExistInLst(int pipelineNum)
    {
        for (int i = 0; i < LstWaitingItems.Count; i++)
        {
            if (LstWaitingItems[i].waitingPipeline.Equals(pipelineNum))
            {
                return true;
            }
        }
        return false;
    }

    IEnumerator UpdateWaiting(float secondPerFrame)
    {
        while (true)
        {
            // Turns the spinner 30 degrees per step, which is 150 degrees per second at the
            // default 0.2 s.
            _Image_waitImage.transform.Rotate(Vector3.back, 30);
            yield return new WaitForSeconds(secondPerFrame);
            timeCounter += secondPerFrame;

            //循环超时事件
            for (int i = 0; i < LstWaitingItems.Count; i++)
            {
                if (LstWaitingItems[i].waitingTimeOut > 0 && timeCounter >= LstWaitingItems[i].waitingTimeOut)
                {
                    var item = LstWaitingItems[i];
                    // Decrementing i makes the next pass revisit this index, which now holds the
                    // following item.
                    LstWaitingItems.RemoveAt(i--);
                    if (LstWaitingItems.Count == 0)
                    {
                        _gameobj_Waiting_Modular.gameObject.SetActive(false);
                        StopCoroutine(WaitingCoroutine);
                    }
                    // Timed-out requests get only the timeout callback, never the end callback.
                    if (item.actionWaitedTimeOut != null) { item.actionWaitedTimeOut(); item.actionWaitedTimeOut = null; item.actionWaitedEnd = null; }
                }
            }
        }
    }

}
