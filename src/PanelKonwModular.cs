/*
 * A single-button message panel. Init finds the title, content and button by child position and
 * wires the button once. ShowPanelMessage_Text fills the texts, stores the callback and opens the
 * panel, and a click hides it and runs that callback.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class PanelKonwModular : SingleFramework<PanelKonwModular>
{
    GameObject _gameobj_PanelKonw_Modular;
    Text _Text_Title, _Text_Content, _Text_BtnKnowName;
    Button _Btn_Know;
    Action actionOnClickKnow;

    public override void Init()
    {
        _gameobj_PanelKonw_Modular = transform.GetChild(0).gameObject;
        _Text_Title = _gameobj_PanelKonw_Modular.transform.GetChild(0).GetComponent<Text>();
        _Text_Content = _gameobj_PanelKonw_Modular.transform.GetChild(1).GetComponent<Text>();
        _Btn_Know = _gameobj_PanelKonw_Modular.transform.GetChild(2).GetComponent<Button>();
        _Text_BtnKnowName = _Btn_Know.transform.GetChild(0).GetComponent<Text>();
        _Btn_Know.onClick.AddListener(OnClickKnow);
    }

    /// <summary>
    /// 打开提示窗口,带按钮
    /// </summary>
    /// <param name="content">窗体内容</param>
    /// <param name="OnClickKnow">点击确定执行的委托</param>
    /// <param name="title">窗体标题</param>
    /// <param name="btnKnowName">按钮名字</param>
    public void ShowPanelMessage_Text(string content, Action OnClickKnow = null, string title = "提示信息", string btnKnowName = "我知道了")
    {
        _Text_Title.text = title;
        _Text_Content.text = content;
        _Text_BtnKnowName.text = btnKnowName;
        // Showing again before a click replaces the earlier callback; with null, a click only
        // closes the panel.
        actionOnClickKnow = OnClickKnow;
        _gameobj_PanelKonw_Modular.SetActive(true);
    }

    void OnClickKnow()
    {
        //先关闭再回调,回调里可以再打开面板
        var action = actionOnClickKnow;
        // Clearing first means the old callback cannot run twice, and a reopen inside it keeps the
        // new callback it sets.
        actionOnClickKnow = null;
        _gameobj_PanelKonw_Modular.SetActive(false);
        if (action != null) { action(); }
    }
}
