/*
 * Shows a loading panel whose fill image widens with progress. StartLoading opens it, stores the
 * end callback and resets progress to 0. UpdateLoadingProcess sets the fill's x scale and the
 * percent label, and EndLoading hides the panel and runs the stored callback. Init finds the views
 * by child position and must run first.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class LoadingModular : SingleFramework<LoadingModular>
{
    GameObject _gameobj_Loading_Modular;
    Text _Text_LoadingTip, _Text_LoadingPercent;
    Image _Image_LoadingFill;
    Action actionLoadingEnd;

    public override void Init()
    {
        _gameobj_Loading_Modular = transform.GetChild(0).gameObject;
        _Text_LoadingTip = _gameobj_Loading_Modular.transform.GetChild(0).GetComponent<Text>();
        _Image_LoadingFill = _gameobj_Loading_Modular.transform.GetChild(1).GetComponent<Image>();
        _Text_LoadingPercent = _gameobj_Loading_Modular.transform.GetChild(2).GetComponent<Text>();
    }

    /// <summary>
    /// 开始加载进度框
    /// </summary>
    /// <param name="tips">温馨提示</param>
    /// <param name="_actionLoadingEnd">结束加载时回调</param>
    public void StartLoading(string tips = "这里是温馨提示~", Action _actionLoadingEnd = null)
    {
        _gameobj_Loading_Modular.SetActive(true);
        _Text_LoadingTip.text = tips;
        // A later StartLoading replaces any callback that has not yet run.
        actionLoadingEnd = _actionLoadingEnd;
        UpdateLoadingProcess(0);
    }

    /// <summary>
    /// 更新进度 0~1
    /// </summary>
    public void UpdateLoadingProcess(float newProcess)
    {
        // Input outside 0 to 1 is clamped: 1.3 shows a full bar and 100%, and 0.456 gives x scale
        // 0.456 and 46%.
        newProcess = Mathf.Clamp01(newProcess);
        var scale = _Image_LoadingFill.transform.localScale;
        _Image_LoadingFill.transform.localScale = new Vector3(newProcess, scale.y, scale.z);
        _Text_LoadingPercent.text = Mathf.RoundToInt(newProcess * 100) + "%";
    }

    public void EndLoading()
    {
        var action = actionLoadingEnd;
        // Because the field is cleared before the call, a second EndLoading runs nothing, and a
        // callback that starts a new loading keeps its own callback.
        actionLoadingEnd = null;
        _gameobj_Loading_Modular.SetActive(false);
        if (action != null) { action(); }
    }
}
