/*
 * Keeps a rolling on-screen log beside Unity's console. Init finds the panel and its text by child
 * position. TurnOnDebug opens the panel and resets the filter, cap and history, and _DEBUG appends
 * each matching message and rewrites the whole text. Init must run first.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DebugModular : SingleFramework<DebugModular>
{
    GameObject _gameobj_Debug_Modular;
    Text _Text_DebugContent;
    List<string> lstDebugs = new List<string>();
    string filterWord = "";
    int maxBugCounter = 100;
    bool debugIsOn = false;

    public override void Init()
    {
        _gameobj_Debug_Modular = transform.GetChild(0).gameObject;
        _Text_DebugContent = _gameobj_Debug_Modular.transform.GetChild(0).GetComponent<Text>();
    }

    /// <summary>
    /// 打印一段Log信息,面板打开时显示含有过滤词的内容
    /// </summary>
    /// <param name="content">打印内容</param>
    public void _DEBUG(string content)
    {
        Debug.Log(content);
        // Every message reaches Debug.Log, but only messages after TurnOnDebug are kept for the
        // panel.
        if (!debugIsOn) { return; }
        // The filter is a case-sensitive substring test, and an empty filter lets everything
        // through.
        if (filterWord != "" && !content.Contains(filterWord)) { return; }

        lstDebugs.Add(content);
        //超过最大数量时移除最早的
        while (lstDebugs.Count > maxBugCounter)
        {
            // With a cap of 100, the 101st message drops the oldest. A cap of 0 or less empties
            // the list every time.
            lstDebugs.RemoveAt(0);
        }
        _Text_DebugContent.text = string.Join("\n", lstDebugs.ToArray());
    }

    /// <summary>
    /// 打开log面板
    /// </summary>
    /// <param name="filterWord">筛选过滤关键词,为空时全部显示</param>
    /// <param name="maxBugCounter">屏幕上最大输出数量</param>
    public void TurnOnDebug(string filterWord = "", int maxBugCounter = 100)
    {
        // A null filter becomes empty so Contains is never given null.
        this.filterWord = filterWord == null ? "" : filterWord;
        this.maxBugCounter = maxBugCounter;
        lstDebugs.Clear();
        _Text_DebugContent.text = "";
        _gameobj_Debug_Modular.SetActive(true);
        debugIsOn = true;
    }
}
