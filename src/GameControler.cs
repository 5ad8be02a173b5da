/*
 * Holds the battle state for a left side (side flag -1) and a right side (side flag 1), each with
 * a hero list and a six-slot buff counter array. Add2Left and Add2Right register a hero once by
 * id, bump the counter chosen by its attribute and tell MainPager which buff icon to show or
 * remove. The Is… queries are read during combat, and IsRevive and IsCrit consume their buff.
 * WhenHasHeroDie clears per-life buffs and either ends the match or restarts MainPager's timer,
 * and Clear resets everything. Init must run first because it creates the lists and arrays.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System;
using System.Collections.Generic;
using System.Globalization;
using BestHTTP;
using UnityEngine.UI;

public class GameControler : SingleFramework<GameControler> {

    /// <summary>
    /// Heroes in the order they joined each side; the attribute 0 and 4 rules in the Add methods
    /// depend on this order.
    /// </summary>
    public List<Hero> lstLefts;
    public List<Hero> lstRights;

    //添加了额外事件
    public Action<int> actionAddLeft;//在英雄出场时
    public Action<int> actionAddRight;

    /// <summary>
    /// Receive the whole counter array when IsRevive or IsCrit consumes a buff, and from
    /// ExcuteBufferChange.
    /// </summary>
    public Action<int[]> actLeftBuffChange;
    public Action<int[]> actRightBuffChange;
   
    /// <summary>
    /// Slot index equals hero attribute: 0 is read by IsRevive, 1 by IsCrit, 2 by IsCure, 3 by
    /// isSuckBlood, 4 by isCourage; slot 5 is only reset by Clear.
    /// </summary>
    public int[] arrLeftBuffer;//左边天赋
    public int[] arrRightBuffer;//右边天赋

    //更新用的
    [HideInInspector]
    UniWebView webView;

    /// <summary>
    /// Static references found by scene path in Init, so they are shared by every user of the
    /// class.
    /// </summary>
    public static Camera arCamera;
    public static Camera uicamera;
    public static Transform gps;

    public override void Init()
    {
        //关闭debug
        Debug.unityLogger.logEnabled = false;
        //设置分辨率
        if (Screen.width*1.0f/Screen.height == 4f / 3)
            Screen.SetResolution(1280, 960, true);
        else
            Screen.SetResolution(1280, 720, true);

        // If the webview-tagged object or either camera path is missing, the GetComponent call
        // here throws and Init stops.
        webView = GameObject.FindGameObjectWithTag("webview").GetComponent<UniWebView>();
        uicamera = transform.Find("/UIRoot_Horizontal/UI_NineCellCamera").GetComponent<Camera>();
        arCamera = transform.Find("/AR_Modular/ARCamera").GetComponent<Camera>();
        gps = transform.Find("/UIRoot_Horizontal/CanvasDynamic/gps");
        //检测版本
        CheckVersion();

        lstLefts = new List<Hero>();
        lstRights = new List<Hero>();
        // Six slots, matching attribute values 0 to 5 handled in the Add methods.
        arrLeftBuffer = new int[6];
        arrRightBuffer = new int[6];
    }
    private void OnApplicationPause(bool paused)
    {
        // Reapplies the resolution rule from Init when the app resumes.
        if (!paused)
        {
            if (Screen.width * 1.0f / Screen.height == 4f / 3)
                Screen.SetResolution(1280, 960, true);
            else
                Screen.SetResolution(1280, 720, true);
        }
    }
    void CheckVersion()
    {
        //使用besthttp方法去取更新链接
        new HTTPRequest(new Uri(GlobalVariable.URL), HTTPMethods.Get, (req, res) =>
        {
            if (res != null && res.IsSuccess)
            {
                // The body is expected as version;androidLink;iosLink and parsed with invariant
                // culture, so a server value 1.2 against a saved 1.1 shows the update prompt.
                string[] version_urls = res.DataAsText.Split(';');
                string version = version_urls[0];
                string androidlink = version_urls[1];
                string iosLink = version_urls[2];
                if (Convert.ToSingle(version, CultureInfo.InvariantCulture) > Convert.ToSingle(GlobalVariable.SAVEVERSION, CultureInfo.InvariantCulture))
                {
                    // The confirm button opens the Android link in the embedded web view; no
                    // callback is passed for the other button.
                    ShowTip.ShowPanelMessage_Result("Android当前版本:" + GlobalVariable.SAVEVERSION + "  检测到新版本:" + version+ "\r\n需要更新...", () =>
                    {
                        openURL(androidlink);
                    }, null, "提示信息", "前往更新", "继续玩");
                }
            }
            else
            {
                // Reached when there is no response or the status is not successful.
                ShowTip.ShowPanelMessage_Text("链接服务器失败.请检查您的网络...", () =>
                {
                }, "提示信息", "我知道了");
            }
        }).Send();
    }

    void openURL(string url)
    {
        webView.url = url;
        webView.Load();
        // Shows the loaded page with no transition edge.
        webView.Show(false, UniWebViewTransitionEdge.None,0.4f,null);
    }

    //通用方法
    public void Add2Left(Hero hero)
    {
        //过滤掉重复加入的对象
        for (int i = 0; i < lstLefts.Count; i++)
        {
            // A repeated id is ignored entirely: no counter changes and actionAddLeft is not
            // called.
            if(lstLefts[i].id == hero.id)
            {
                return;
            }
        }
        switch (hero.attribute)
        {
            case 0:
                // Revive counts only heroes that are not first on the side: an attribute-0 hero
                // joining an empty list adds nothing, and a later one increments slot 0.
                if (lstLefts.Count > 0)
                {
                    arrLeftBuffer[0]++;
                    if (arrLeftBuffer[0] > 0)
                        BasePager<MainPager>.Instance.GetBuffer(-1, 0);
                }
                break;
            case 1:
                // Crit needs three attribute-1 heroes: the third brings the counter to 3, and
                // IsCrit resets it to 0, so three more are needed for the next crit.
                arrLeftBuffer[1]++;
                if (arrLeftBuffer[1] > 2)
                    BasePager<MainPager>.Instance.GetBuffer(-1, 1);
                break;
            case 2:
                arrLeftBuffer[2]++;
                if (arrLeftBuffer[2] > 0)
                    BasePager<MainPager>.Instance.GetBuffer(-1, 2);
                break;
            case 3:
                // Attribute 3 adds nothing here; slot 3 is raised only through getSuckBlood.
                break;
            case 4:
                // Courage counts only when the previously added hero is also attribute 4, so two
                // in a row give 1 and three in a row give 2.
                if (lstLefts.Count > 0 && lstLefts[lstLefts.Count - 1].attribute == 4)
                {
                    arrLeftBuffer[4]++;
                    if (arrLeftBuffer[4] > 0)
                        BasePager<MainPager>.Instance.GetBuffer(-1, 4);
                }
                break;
            case 5://清空对方buff
                // Clears the opposing side's slots 0 to 4 and removes their icons; slot 5 and this
                // side's own counters are left unchanged.
                arrRightBuffer[0] = 0;
                arrRightBuffer[1] = 0;
                arrRightBuffer[2] = 0;
                arrRightBuffer[3] = 0;
                arrRightBuffer[4] = 0;
                //触发buff
                BasePager<MainPager>.Instance.TriggerBuffer(-1, 5);
                BasePager<MainPager>.Instance.RemoveBuffer(1, 0);
                BasePager<MainPager>.Instance.RemoveBuffer(1, 1);
                BasePager<MainPager>.Instance.RemoveBuffer(1, 2);
                BasePager<MainPager>.Instance.RemoveBuffer(1, 3);
                BasePager<MainPager>.Instance.RemoveBuffer(1, 4);
                break;
        }
        // Added after the switch, so the attribute 0 and 4 checks above see the list without this
        // hero.
        lstLefts.Add(hero);
        if(actionAddLeft != null)
        {
            actionAddLeft(lstLefts.Count);
        }
    }
    /// <summary>
    /// Mirror of Add2Left with side flag 1 and the two arrays swapped.
    /// </summary>
    public void Add2Right(Hero hero)
    {
        for (int i = 0; i < lstRights.Count; i++)
        {
            if (lstRights[i].id == hero.id)
            {
                return;
            }
        }
        switch (hero.attribute)
        {
            case 0:
                if (lstRights.Count > 0)
                {
                    arrRightBuffer[0]++;
                   if( arrRightBuffer[0] > 0)
                    BasePager<MainPager>.Instance.GetBuffer(1, 0);
                }
                break;
            case 1:
                arrRightBuffer[1]++;
                if (arrRightBuffer[1] > 2)
                    BasePager<MainPager>.Instance.GetBuffer(1, 1);
                break;
            case 2:
                arrRightBuffer[2]++;
                if (arrRightBuffer[2] > 0)
                    BasePager<MainPager>.Instance.GetBuffer(1, 2);
                break;
            case 3:
                break;
            case 4://末世
                if (lstRights.Count > 0 && lstRights[lstRights.Count - 1].attribute == 4)
                {
                    arrRightBuffer[4]++;
                    if (arrRightBuffer[4] > 0)
                        BasePager<MainPager>.Instance.GetBuffer(1, 4);
                }
                break;
            case 5://清空对方buff
                arrLeftBuffer[0] = 0;
                arrLeftBuffer[1] = 0;
                arrLeftBuffer[2] = 0;
                arrLeftBuffer[3] = 0;
                arrLeftBuffer[4] = 0;
                //触发buff
                BasePager<MainPager>.Instance.TriggerBuffer(1, 5);

                BasePager<MainPager>.Instance.RemoveBuffer(-1, 0);
                BasePager<MainPager>.Instance.RemoveBuffer(-1, 1);
                BasePager<MainPager>.Instance.RemoveBuffer(-1, 2);
                BasePager<MainPager>.Instance.RemoveBuffer(-1, 3);
                BasePager<MainPager>.Instance.RemoveBuffer(-1, 4);
                break;
        }
        lstRights.Add(hero);
        if (actionAddRight != null)
        {
            actionAddRight(lstRights.Count);
        }
    }
    void ExcuteBufferChange()
    {
        // Pushes both current arrays to their listeners.
        if (actLeftBuffChange != null)
            actLeftBuffChange(arrLeftBuffer);
        if (actRightBuffChange != null)
            actRightBuffChange(arrRightBuffer);
    }

    public bool IsRevive(int sideFlag)
    {
        if (sideFlag == -1)
        {
            if (arrLeftBuffer[0] > 0)
            {
                // Set to -int.MaxValue rather than 0, so later attribute-0 increments keep it
                // negative and revive fires once per side until Clear.
                arrLeftBuffer[0] = -int.MaxValue;
                if (actLeftBuffChange != null)
                    actLeftBuffChange(arrLeftBuffer);
                return true;
            }
        }
        else if (sideFlag == 1)
        {
            if (arrRightBuffer[0] > 0)
            {
                arrRightBuffer[0] = -int.MaxValue;
                if (actRightBuffChange != null)
                    actRightBuffChange(arrRightBuffer);
                return true;
            }
        }
        return false;
    }
    public bool IsCrit(int sideFlag)
    {
        if (sideFlag == -1)
        {
            if (arrLeftBuffer[1] > 2)
            {
                // Crit is consumed on use, unlike cure, courage and suck blood, which stay until
                // cleared.
                arrLeftBuffer[1] = 0;
                if (actLeftBuffChange != null)
                    actLeftBuffChange(arrLeftBuffer);
                return true;
            }
        }
        else if (sideFlag == 1)
        {
            if (arrRightBuffer[1] > 2)
            {
                arrRightBuffer[1] = 0;
                if (actRightBuffChange != null)
                    actRightBuffChange(arrRightBuffer);
                return true;
            }
        }
        return false;
    }
    public bool IsCure(int sideFlag)
    {
        if (sideFlag == -1)
        {
            // Not consumed here; slot 2 stays set until WhenHasHeroDie or an opposing attribute-5
            // hero clears it.
            if (arrLeftBuffer[2] > 0)
            {
                return true;
            }
        }
        else if (sideFlag == 1)
        {
            if (arrRightBuffer[2] > 0)
            {
                return true;
            }
        }
        return false;
    }
    public bool isCourage(int sideFlag)
    {
        if (sideFlag == -1)
        {
            if (arrLeftBuffer[4] > 0)
            {
                return true;
            }
        }
        else if (sideFlag == 1)
        {
            if (arrRightBuffer[4] > 0)
            {
                return true;
            }
        }
        return false;
    }
    public void getSuckBlood(int sideFlag)
    {
        if (sideFlag == -1)
        {
            // Each call adds one suck blood stack and shows its icon.
            arrLeftBuffer[3]++;
            if (arrLeftBuffer[3] > 0)
            {
                BasePager<MainPager>.Instance.GetBuffer(-1, 3);
            }
        }
        else if (sideFlag == 1)
        {
            arrRightBuffer[3]++;
            if (arrRightBuffer[3] > 0)
            {
                BasePager<MainPager>.Instance.GetBuffer(1, 3);
            }
        }
    }
    public bool isSuckBlood(int sideFlag)
    {
        if (sideFlag == -1)
        {
            if (arrLeftBuffer[3] > 0)
            {
                return true;
            }
        }
        else if (sideFlag == 1)
        {
            if (arrRightBuffer[3] > 0)
            {
                return true;
            }
        }
        return false;
    }
    public void WhenHasHeroDie(int sideFlag)
    {
        if (sideFlag == -1)
        {
            //清空1，2，3，4buff
            arrLeftBuffer[2] = 0;
            // Slots 2 to 4 are dropped when a hero of this side dies, while revive and crit
            // counters in slots 0 and 1 are kept.
            arrLeftBuffer[3] = 0; arrLeftBuffer[4] = 0;
            BasePager<MainPager>.Instance.RemoveBuffer(-1, 2);
            BasePager<MainPager>.Instance.RemoveBuffer(-1, 3);
            BasePager<MainPager>.Instance.RemoveBuffer(-1, 4);
            //任意方时去判断，自己队伍是否最后一个且数量等于设置数量
            if (GlobalVariable.OVERCOUNTER != 1 && lstLefts.Count == GlobalVariable.OVERCOUNTER)
            {
                // The match ends when this side's hero count equals OVERCOUNTER, unless
                // OVERCOUNTER is 1; e.g. with OVERCOUNTER 3 and three left heroes this dialog
                // appears, its button resets all fighting state, and the timer is not restarted.
                ShowTip.ShowPanelMessage_Text("红色方胜利!!!", () =>
                {
                    BasePager<MainPager>.Instance.ResetAllFightingState();
                }, "提示信息", "我知道了");
                return;
            }
        }
        else if (sideFlag == 1)
        {
            //清空1，2，3，4buff
            arrRightBuffer[2] = 0;
            arrRightBuffer[3] = 0; arrRightBuffer[4] = 0;
            BasePager<MainPager>.Instance.RemoveBuffer(1, 2);
            BasePager<MainPager>.Instance.RemoveBuffer(1, 3);
            BasePager<MainPager>.Instance.RemoveBuffer(1, 4);
            //任意方时去判断，自己队伍是否最后一个且数量等于设置数量
            if (GlobalVariable.OVERCOUNTER != 1 && lstRights.Count == GlobalVariable.OVERCOUNTER)
            {
                ShowTip.ShowPanelMessage_Text("蓝色方胜利!!!", () =>
                {
                    BasePager<MainPager>.Instance.ResetAllFightingState();
                }, "提示信息", "我知道了");
                return;
            }
        }
        // Reached when the match did not end, and also for any sideFlag other than -1 or 1.
        BasePager<MainPager>.Instance.StartTimer();
    }
    public void Clear()
    {
        // Empties both sides so the same hero ids can be added again.
        lstLefts.Clear();
        lstRights.Clear();
        // Resets all six slots, including slot 5 and a revive slot left at -int.MaxValue.
        for (int i = 0; i < arrLeftBuffer.Length; i++)
        {
            arrLeftBuffer[i] = 0;
        }
        for (int i = 0; i < arrRightBuffer.Length; i++)
        {
            arrRightBuffer[i] = 0;
        }

        // Notifies listeners of a hero count of 0 on both sides.
        if (actionAddLeft != null)
        {
            actionAddLeft(0);
        }
        if (actionAddRight != null)
        {
            actionAddRight(0);
        }
    }
}
