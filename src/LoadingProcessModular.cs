/*
 * Drives a download panel with a tip, one fill bar, a size label and a count label, all found by
 * child position in Init. StartProcessLoading only shows the panel, and StartFirstProcess resets
 * both labels for a new run. UpdateDataProcess and UpdateNumProcess share the fill, so whichever
 * runs last sets its width. EndProcess or CloseProcess hides the panel.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class LoadingProcessModular : SingleFramework<LoadingProcessModular>
{
    GameObject _gameobj_LoadingProcess_Modular;
    Text _Text_ProcessTip, _Text_ProcessData, _Text_ProcessNum;
    Image _Image_ProcessFill;

    public override void Init()
    {
        _gameobj_LoadingProcess_Modular = transform.GetChild(0).gameObject;
        _Text_ProcessTip = _gameobj_LoadingProcess_Modular.transform.GetChild(0).GetComponent<Text>();
        _Image_ProcessFill = _gameobj_LoadingProcess_Modular.transform.GetChild(1).GetComponent<Image>();
        _Text_ProcessData = _gameobj_LoadingProcess_Modular.transform.GetChild(2).GetComponent<Text>();
        _Text_ProcessNum = _gameobj_LoadingProcess_Modular.transform.GetChild(3).GetComponent<Text>();
    }

    public void StartProcessLoading()
    {
        _gameobj_LoadingProcess_Modular.SetActive(true);
    }

    /// <summary>
    /// 初始化数据下载长度
    /// </summary>
    /// <param name="firstDataLength">下载数据总长度（单位K）</param>
    /// <param name="allNeedDownloadCounter">需要下载的数据总数</param>
    public void StartFirstProcess(float firstDataLength, int allNeedDownloadCounter)
    {
        // Starts with an empty bar: 2048 and 5 show 0/2048K and 0/5  0%.
        UpdateDataProcess(0, firstDataLength);
        _Text_ProcessNum.text = "0/" + allNeedDownloadCounter + "  0%";
    }

    /// <summary>
    /// 下载进度条:已下载长度/总长度
    /// </summary>
    public void UpdateDataProcess(float now, float max)
    {
        // A max of 0 or less shows a full bar. Sizes print rounded to whole K, so 512.4 of 2048
        // gives a quarter bar and 512/2048K.
        SetFill(max > 0 ? now / max : 1);
        _Text_ProcessData.text = now.ToString("F0") + "/" + max.ToString("F0") + "K";
    }

    /// <summary>
    /// 百分比进度条+数量比例
    /// </summary>
    public void UpdateNumProcess(int nowCounter, int maxCounter)
    {
        // With 1 of 3, the bar is a third and the label reads 1/3  33%. A max of 0 counts as done,
        // and counts above max clamp the bar and percent but print as given.
        float process = maxCounter > 0 ? (float)nowCounter / maxCounter : 1;
        SetFill(process);
        _Text_ProcessNum.text = nowCounter + "/" + maxCounter + "  " + Mathf.RoundToInt(Mathf.Clamp01(process) * 100) + "%";
    }

    public void ChangeTip(string contentTip)
    {
        _Text_ProcessTip.text = contentTip;
    }

    /// <summary>
    /// 完成加载:ShowTip展示内容,关闭下载框后执行委托
    /// </summary>
    public void EndProcess(string showTipInfo, Action _EndProcess = null)
    {
        // The tip message is shown first, then the panel closes, then the callback runs.
        ShowTip.ShowDelayHideMessage(showTipInfo);
        CloseProcess();
        if (_EndProcess != null) { _EndProcess(); }
    }

    /// <summary>
    /// 直接关闭下载进度条
    /// </summary>
    public void CloseProcess()
    {
        _gameobj_LoadingProcess_Modular.SetActive(false);
    }

    void SetFill(float process)
    {
        var scale = _Image_ProcessFill.transform.localScale;
        // Only the width changes: y and z scale are kept, and the value is held to 0..1.
        _Image_ProcessFill.transform.localScale = new Vector3(Mathf.Clamp01(process), scale.y, scale.z);
    }
}
