/*
 * A two-button choice panel. Init finds the title, content and both buttons by child position and
 * hooks each button once. ShowPanelMessage_Result sets the texts and both callbacks and opens the
 * panel. A click on either button hides the panel, clears both callbacks and runs only the one
 * belonging to that button.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class PanelResultModular : SingleFramework<PanelResultModular>
{
    GameObject _gameobj_PanelResult_Modular;
    Text _Text_Title, _Text_Content, _Text_BtnApplyName, _Text_BtnCancelName;
    Button _Btn_Apply, _Btn_Cancel;
    Action actionOnClickYes, actionOnClickNo;

    public override void Init()
    {
        _gameobj_PanelResult_Modular = transform.GetChild(0).gameObject;
        _Text_Title = _gameobj_PanelResult_Modular.transform.GetChild(0).GetComponent<Text>();
        _Text_Content = _gameobj_PanelResult_Modular.transform.GetChild(1).GetComponent<Text>();
        _Btn_Apply = _gameobj_PanelResult_Modular.transform.GetChild(2).GetComponent<Button>();
        _Btn_Cancel = _gameobj_PanelResult_Modular.transform.GetChild(3).GetComponent<Button>();
        _Text_BtnApplyName = _Btn_Apply.transform.GetChild(0).GetComponent<Text>();
        _Text_BtnCancelName = _Btn_Cancel.transform.GetChild(0).GetComponent<Text>();
        // These lambdas read the callback fields at click time, not when Init runs, so they use
        // whatever the last show stored.
        _Btn_Apply.onClick.AddListener(() => OnClickButton(actionOnClickYes));
        _Btn_Cancel.onClick.AddListener(() => OnClickButton(actionOnClickNo));
    }

    /// <summary>
    /// 二选一面板
    /// </summary>
    /// <param name="content">内容</param>
    /// <param name="OnClickYes">确定委托</param>
    /// <param name="OnClickNo">取消委托</param>
    /// <param name="title">标题</param>
    /// <param name="btnApplyName">确定按钮名称</param>
    /// <param name="btnCancelName">取消按钮名字</param>
    public void ShowPanelMessage_Result(string content, Action OnClickYes = null, Action OnClickNo = null, string title = "提示信息", string btnApplyName = "好的", string btnCancelName = "取消")
    {
        _Text_Title.text = title;
        _Text_Content.text = content;
        _Text_BtnApplyName.text = btnApplyName;
        _Text_BtnCancelName.text = btnCancelName;
        actionOnClickYes = OnClickYes;
        // Both callbacks are replaced on every show, so any callback left out becomes null.
        actionOnClickNo = OnClickNo;
        _gameobj_PanelResult_Modular.SetActive(true);
    }

    void OnClickButton(Action action)
    {
        //先关闭再回调,回调里可以再打开面板
        actionOnClickYes = null;
        // The chosen action was passed in before the fields are cleared, so clearing both does not
        // lose it, and the other callback cannot fire later.
        actionOnClickNo = null;
        _gameobj_PanelResult_Modular.SetActive(false);
        if (action != null) { action(); }
    }
}
