// ShowTip's public calls, run as a caller runs them, against the module views that
// ShowTipViews builds (once per process, as a scene load would).
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

static class ShowTipScene
{
    /// <summary>
    /// Null until the first Load, then kept for the whole process, so every test class in the
    /// "Engine" collection works on the same views and sees what earlier tests left behind.
    /// </summary>
    static GameObject root;

    /// <summary>Builds the views under an inactive root and activates it, once per process.</summary>
    public static void Load()
    {
        // Later calls return at once, so the views are built only once; test classes that need a
        // clean start reset state in their own constructors instead.
        if (root != null) return;
        root = new GameObject("ShowTipScene");
        // Building under an inactive root keeps everything hidden until Build has returned; the
        // SetActive(true) below then activates the whole tree in one step.
        root.SetActive(false);
        root.AddComponent<RectTransform>();
        ShowTipViews.Build(root.transform);
        root.SetActive(true);
    }

    /// <summary>
    /// Transform.Find returns null for a path it cannot match, so a wrong path fails the test with
    /// a NullReferenceException rather than an assertion message.
    /// </summary>
    public static GameObject Obj(string path) { return root.transform.Find(path).gameObject; }
    public static Text Text(string path) { return root.transform.Find(path).GetComponent<Text>(); }

    /// <summary>Taps a button; asserts that no script threw.</summary>
    public static void Tap(string path)
    {
        // Exceptions from scripts during the tap are recorded in EngineHost.Exceptions rather than
        // thrown here, so the count is compared before and after the tap.
        int errors = EngineHost.Exceptions.Count;
        Assert.True(EngineHost.Tap(Obj(path)));
        Assert.Equal(errors, EngineHost.Exceptions.Count);
    }
}

/// <summary>
/// xUnit runs the classes of one collection one after another, which these classes need because
/// they share the static scene and the engine's frame loop.
/// </summary>
[Collection("Engine")]
public class ShowTipWaitingTests
{
    const string Panel = "WaitingModular/Panel";

    /// <summary>
    /// xUnit builds a new instance for each test, so this runs before every test and ends any waits
    /// an earlier test left open.
    /// </summary>
    public ShowTipWaitingTests() { ShowTipScene.Load(); ShowTip.EndWaitingALL(); }

    [Fact]
    public void StartShowsMessageAndEndCallsBack()
    {
        int ended = 0;
        // Arguments are the message, the end callback, the wait id and the title.
        ShowTip.StartWaiting("加载中...", () => ended++, 1, "标题");
        Assert.True(ShowTipScene.Obj(Panel).activeSelf);
        Assert.Equal("加载中...", ShowTipScene.Text(Panel + "/Box/Content").text);
        Assert.Equal("标题", ShowTipScene.Text(Panel + "/Box/Title").text);
        var icon = ShowTipScene.Obj(Panel + "/Box/WaitImage").transform;
        var before = icon.localEulerAngles.z;
        // Half a second of frames only has to move the WaitImage's z rotation; the angle it
        // reaches is not checked.
        TestEngine.Run(0.5f);
        Assert.NotEqual(before, icon.localEulerAngles.z);

        ShowTip.EndWaiting(1);
        Assert.Equal(1, ended);
        Assert.False(ShowTipScene.Obj(Panel).activeSelf);
    }

    [Fact]
    public void SameIdTwiceIsIgnoredAndEndStopsOnlyItsId()
    {
        // Both A and B use id 1; the second start on a busy id is dropped, so B's callback is
        // never called and the panel keeps showing A even after C starts on id 2.
        int endA = 0, endB = 0, endC = 0;
        ShowTip.StartWaiting("A", () => endA++, 1);
        ShowTip.StartWaiting("B", () => endB++, 1);
        ShowTip.StartWaiting("C", () => endC++, 2);
        Assert.Equal("A", ShowTipScene.Text(Panel + "/Box/Content").text);

        ShowTip.EndWaiting(1);
        Assert.Equal(new[] { 1, 0, 0 }, new[] { endA, endB, endC });
        // Id 2 is still waiting, so ending id 1 calls only A's callback and leaves the panel up.
        Assert.True(ShowTipScene.Obj(Panel).activeSelf);
        // Ending an id that has already ended calls nothing.
        ShowTip.EndWaiting(1);
        Assert.Equal(new[] { 1, 0, 0 }, new[] { endA, endB, endC });

        ShowTip.EndWaiting(2);
        Assert.Equal(1, endC);
        Assert.False(ShowTipScene.Obj(Panel).activeSelf);

        // an end callback that starts the next wait on the same id
        ShowTip.StartWaiting("A", () => ShowTip.StartWaiting("D", null, 1), 1);
        // A's end callback starts D on id 1 while EndWaiting(1) runs, and the panel must end up
        // visible and showing D.
        ShowTip.EndWaiting(1);
        Assert.True(ShowTipScene.Obj(Panel).activeSelf);
        Assert.Equal("D", ShowTipScene.Text(Panel + "/Box/Content").text);
    }

    [Fact]
    public void TimeoutsCountFromEachStartAndCallTheTimeoutOnly()
    {
        int end = 0, outA = 0, outB = 0;
        // A times out 1 s after its own start, and its timeout handler also ends id 3.
        ShowTip.StartWaitingWithTimeOut("A", 1f, () => end++, () => { outA++; ShowTip.EndWaiting(3); }, 3);
        // A starts at 0 s and B at 0.6 s; at 0.8 s neither has reached its 1 s.
        TestEngine.Run(0.6f);
        ShowTip.StartWaitingWithTimeOut("B", 1f, () => end++, () => outB++, 4);
        TestEngine.Run(0.2f);
        Assert.Equal(0, outA);

        // A needs about 0.2 s more; RunUntil allows up to 2 s.
        Assert.True(TestEngine.RunUntil(() => outA > 0, 2f));
        Assert.Equal(1, outA);
        Assert.Equal(0, outB);
        // Id 4 is still waiting, so A's timeout alone does not hide the panel.
        Assert.True(ShowTipScene.Obj(Panel).activeSelf);
        // When A times out, B has run for about 0.4 s; 0.3 s more keeps B under its 1 s, and the
        // 0.7 s after that carries it past.
        TestEngine.Run(0.3f);
        Assert.Equal(0, outB);

        TestEngine.Run(0.7f);
        Assert.Equal(1, outB);
        // Ends stay at 0 even though A's timeout handler calls EndWaiting(3), so an id that times
        // out does not also get its end callback.
        Assert.Equal(0, end);
        Assert.False(ShowTipScene.Obj(Panel).activeSelf);
    }

    [Fact]
    public void EndAllCallsEveryEndAndHides()
    {
        int ended = 0;
        // An overload with no message; its end callback still counts.
        ShowTip.StartWaiting(() => ended++, 5);
        ShowTip.StartWaitingWithTimeOut("x", 0.5f, () => ended++, null, 6);
        ShowTip.EndWaitingALL();
        Assert.Equal(2, ended);
        Assert.False(ShowTipScene.Obj(Panel).activeSelf);
        // Running past id 6's 0.5 s timeout after EndWaitingALL calls no callback again.
        TestEngine.Run(1f);
        Assert.Equal(2, ended);
    }
}

[Collection("Engine")]
public class ShowTipPanelTests
{
    public ShowTipPanelTests() { ShowTipScene.Load(); }

    /// <summary>
    /// The misspelled module name must match the path built by ShowTipViews.
    /// </summary>
    const string Know = "PanelKonwModular/Panel", Result = "PanelResultModular/Panel";

    [Fact]
    public void TextPanelShowsItsTextsAndTheButtonHidesAndCallsBack()
    {
        int known = 0;
        // Arguments are the message, the callback, the title and the button text.
        ShowTip.ShowPanelMessage_Text("红色方胜利!!!", () => known++, "结果", "再来");
        Assert.True(ShowTipScene.Obj(Know).activeSelf);
        Assert.Equal("结果", ShowTipScene.Text(Know + "/Title").text);
        Assert.Equal("红色方胜利!!!", ShowTipScene.Text(Know + "/Content").text);
        Assert.Equal("再来", ShowTipScene.Text(Know + "/BtnKnow/Text").text);

        ShowTipScene.Tap(Know + "/BtnKnow");
        Assert.Equal(1, known);
        Assert.False(ShowTipScene.Obj(Know).activeSelf);
    }

    [Fact]
    public void TextPanelDefaultsAndNullCallback()
    {
        // With no callback, the tap must still hide the panel, and Tap fails the test if a script
        // threw.
        ShowTip.ShowPanelMessage_Text("error");
        Assert.Equal("提示信息", ShowTipScene.Text(Know + "/Title").text);
        Assert.Equal("我知道了", ShowTipScene.Text(Know + "/BtnKnow/Text").text);
        ShowTipScene.Tap(Know + "/BtnKnow");
        Assert.False(ShowTipScene.Obj(Know).activeSelf);
    }

    [Fact]
    public void ResultPanelButtonsCallTheirOwnCallback()
    {
        int yes = 0, no = 0;
        ShowTip.ShowPanelMessage_Result("需要更新...", () => yes++, () => no++, "版本", "前往更新", "继续玩");
        Assert.Equal("版本", ShowTipScene.Text(Result + "/Title").text);
        Assert.Equal("需要更新...", ShowTipScene.Text(Result + "/Content").text);
        Assert.Equal("前往更新", ShowTipScene.Text(Result + "/BtnApply/Text").text);
        Assert.Equal("继续玩", ShowTipScene.Text(Result + "/BtnCancel/Text").text);
        ShowTipScene.Tap(Result + "/BtnApply");
        Assert.Equal(new[] { 1, 0 }, new[] { yes, no });
        Assert.False(ShowTipScene.Obj(Result).activeSelf);

        // Showing the panel again reuses it; Cancel calls only the second callback.
        ShowTip.ShowPanelMessage_Result("again", () => yes++, () => no++);
        ShowTipScene.Tap(Result + "/BtnCancel");
        Assert.Equal(new[] { 1, 1 }, new[] { yes, no });
        Assert.False(ShowTipScene.Obj(Result).activeSelf);
    }

    [Fact]
    public void ResultPanelDefaultsAndNullCallbacks()
    {
        // Both buttons are tapped with null callbacks, one per showing, and each must hide the
        // panel without throwing.
        ShowTip.ShowPanelMessage_Result("x");
        Assert.Equal("好的", ShowTipScene.Text(Result + "/BtnApply/Text").text);
        Assert.Equal("取消", ShowTipScene.Text(Result + "/BtnCancel/Text").text);
        ShowTipScene.Tap(Result + "/BtnCancel");
        Assert.False(ShowTipScene.Obj(Result).activeSelf);
        ShowTip.ShowPanelMessage_Result("y");
        ShowTipScene.Tap(Result + "/BtnApply");
        Assert.False(ShowTipScene.Obj(Result).activeSelf);
    }
}

[Collection("Engine")]
public class ShowTipFloatingTipsTests
{
    public ShowTipFloatingTipsTests() { ShowTipScene.Load(); }

    /// <summary>Adds five tips to three labels and follows them: order shown, time first shown, labels busy at once.</summary>
    static void FollowTips(string module, Action<string> add, float seconds, float moveTime, Func<Vector3, float> axis)
    {
        var tips = ShowTipScene.Obj(module + "/Tips");
        // Passing true includes inactive labels, so all three are found while idle.
        var labels = tips.GetComponentsInChildren<Text>(true);
        Assert.Equal(3, labels.Length);
        var names = new[] { "t1", "t2", "t3", "t4", "t5" };
        // Five tips are added in the same frame to three labels, so at least two must wait in a
        // queue.
        foreach (var n in names) add(n);
        Assert.True(tips.activeSelf);

        var firstSeen = new Dictionary<string, float>();
        int busiest = 0;
        bool moved = false;
        // t is the game time before each step, so firstSeen records when a tip first became
        // visible.
        for (float t = 0; t < seconds; t += TestEngine.Frame)
        {
            EngineHost.Step(TestEngine.Frame);
            int busy = 0;
            foreach (var l in labels)
            {
                // A label that is active in the hierarchy counts as busy showing a tip.
                if (!l.gameObject.activeInHierarchy) continue;
                busy++;
                if (!firstSeen.ContainsKey(l.text)) firstSeen[l.text] = t;
                // Any offset on the chosen axis shows that the labels move.
                if (axis(l.transform.localPosition) != 0) moved = true;
            }
            busiest = Math.Max(busiest, busy);
        }
        var order = new List<string>(firstSeen.Keys);
        // Sorting texts by first-seen time must give back the order the tips were added.
        order.Sort((a, b) => firstSeen[a].CompareTo(firstSeen[b]));
        Assert.Equal(names, order);
        // t4 can only appear once a label is free again, at least moveTime after the start, with
        // 0.1 s of slack; for the left tips that is 4.9 s.
        Assert.True(firstSeen["t4"] >= moveTime - 0.1f, "t4 waits for the first label");
        // Three labels are in use at once at some point, and never more.
        Assert.Equal(3, busiest);
        Assert.True(moved);
        // Once every tip has finished, the container itself is hidden.
        Assert.False(tips.activeSelf);
    }

    [Fact]
    public void TipsUpShownInTurnAndQueuedWhenEveryLabelIsBusy()
    {
        // Up tips move along y; t4 waits about 2.5 s and the run lasts 7 s.
        FollowTips("TipUpADDModular", ShowTip.TipAddUp, 7f, 2.5f, p => p.y);
    }

    [Fact]
    public void TipsLeftShownInTurnAndQueuedWhenEveryLabelIsBusy()
    {
        // Left tips move along x; t4 waits about 5 s and the run lasts 13 s.
        FollowTips("TipLeftADDModular", ShowTip.TipAddLeft, 13f, 5f, p => p.x);
    }
}

[Collection("Engine")]
public class ShowTipDelayHideTests
{
    public ShowTipDelayHideTests() { ShowTipScene.Load(); }

    const string Panel = "TipDelayHideModular/Panel";

    [Fact]
    public void MessageShowsFadesAndHides()
    {
        ShowTip.ShowDelayHideMessage("已保存", 1f);
        var group = ShowTipScene.Obj(Panel).GetComponent<CanvasGroup>();
        Assert.True(ShowTipScene.Obj(Panel).activeSelf);
        Assert.Equal("已保存", ShowTipScene.Text(Panel + "/Text").text);
        // Alpha is full at once and falls during the 1 s.
        Assert.Equal(1f, group.alpha);
        TestEngine.Run(0.5f);
        Assert.InRange(group.alpha, 0.01f, 0.99f);
        // 1.1 s in total is past the 1 s duration, so the panel is hidden.
        TestEngine.Run(0.6f);
        Assert.False(ShowTipScene.Obj(Panel).activeSelf);
        // a second message before the first has faded: the first fade no longer hides it
        ShowTip.ShowDelayHideMessage("一", 1f);
        TestEngine.Run(0.5f);
        ShowTip.ShowDelayHideMessage("二", 1f);
        // 1.2 s after the first message but only 0.7 s after the second.
        TestEngine.Run(0.7f);
        Assert.True(ShowTipScene.Obj(Panel).activeSelf);
    }

    [Fact]
    public void PanelGrowsAndShrinksWithTheTextHeight()
    {
        var panel = (RectTransform)ShowTipScene.Obj(Panel).transform;
        var text = (RectTransform)ShowTipScene.Obj(Panel + "/Text").transform;
        ShowTip.ShowDelayHideMessage("one line");
        float oneLine = panel.sizeDelta.y;
        // 20 padding above and below the text
        Assert.Equal(text.sizeDelta.y + 40, oneLine);
        ShowTip.ShowDelayHideMessage("one\ntwo\nthree");
        // Three lines make the text exactly three font sizes tall; with a font size of 24 that is
        // 72, and the panel is 112.
        Assert.Equal(3 * ShowTipScene.Text(Panel + "/Text").fontSize, text.sizeDelta.y);
        Assert.Equal(text.sizeDelta.y + 40, panel.sizeDelta.y);
        ShowTip.ShowDelayHideMessage("one line again");
        // The panel shrinks back to the one-line height, not just grows.
        Assert.Equal(oneLine, panel.sizeDelta.y);
        // 3.5 s of frames lets the default duration of the last message run out and hide the
        // panel.
        TestEngine.Run(3.5f);
        Assert.False(panel.gameObject.activeSelf);
    }
}

[Collection("Engine")]
public class ShowTipLoadingTests
{
    public ShowTipLoadingTests() { ShowTipScene.Load(); }

    const string Panel = "LoadingModular/Panel";

    [Fact]
    public void LoadingShowsTipAndProgressAndEndCallsBack()
    {
        int ended = 0;
        ShowTip.StartLoading("正在加载资源", () => ended++);
        var fill = ShowTipScene.Obj(Panel + "/Fill").transform;
        Assert.True(ShowTipScene.Obj(Panel).activeSelf);
        Assert.Equal("正在加载资源", ShowTipScene.Text(Panel + "/Tip").text);
        Assert.Equal(0f, fill.localScale.x);
        Assert.Equal("0%", ShowTipScene.Text(Panel + "/Percent").text);

        // 0.42 scales the fill to 0.42 (checked to 3 decimals) and shows "42%".
        ShowTip.UpdateLoadingProcess(0.42f);
        Assert.Equal(0.42f, fill.localScale.x, 3);
        Assert.Equal("42%", ShowTipScene.Text(Panel + "/Percent").text);
        // Values above 1 are clamped: scale 1 and "100%".
        ShowTip.UpdateLoadingProcess(1.5f);
        Assert.Equal(1f, fill.localScale.x);
        Assert.Equal("100%", ShowTipScene.Text(Panel + "/Percent").text);

        ShowTip.EndLoading();
        Assert.Equal(1, ended);
        Assert.False(ShowTipScene.Obj(Panel).activeSelf);
        // A second EndLoading does not call the callback again.
        ShowTip.EndLoading();
        Assert.Equal(1, ended);
    }

    [Fact]
    public void LoadingDefaultTipAndNoCallback()
    {
        ShowTip.StartLoading();
        Assert.Equal("这里是温馨提示~", ShowTipScene.Text(Panel + "/Tip").text);
        ShowTip.EndLoading();
        Assert.False(ShowTipScene.Obj(Panel).activeSelf);
    }
}

[Collection("Engine")]
public class ShowTipDownloadTests
{
    public ShowTipDownloadTests() { ShowTipScene.Load(); }

    const string Panel = "LoadingProcessModular/Panel";

    [Fact]
    public void DownloadBoxRunsInItsOrderOfUse()
    {
        int ended = 0;
        var fill = ShowTipScene.Obj(Panel + "/Fill").transform;
        // Calls follow the box's order of use: open, set the total (2048 K over 4 files), update,
        // end.
        ShowTip.StartProcessLoading();
        Assert.True(ShowTipScene.Obj(Panel).activeSelf);
        ShowTip.StartFirstProcess(2048, 4);
        Assert.Equal("0/2048K", ShowTipScene.Text(Panel + "/Data").text);
        Assert.Equal("0/4  0%", ShowTipScene.Text(Panel + "/Num").text);
        Assert.Equal(0f, fill.localScale.x);

        // Data progress sets the fill to 512/2048 = 0.25.
        ShowTip.UpdateDataProcess(512, 2048);
        Assert.Equal("512/2048K", ShowTipScene.Text(Panel + "/Data").text);
        Assert.Equal(0.25f, fill.localScale.x, 3);
        // The file count then sets the fill to 3/4 = 0.75, so the latest update decides the fill.
        ShowTip.UpdateNumProcess(3, 4);
        Assert.Equal("3/4  75%", ShowTipScene.Text(Panel + "/Num").text);
        Assert.Equal(0.75f, fill.localScale.x, 3);
        ShowTip.ChangeTip("正在解压");
        Assert.Equal("正在解压", ShowTipScene.Text(Panel + "/Tip").text);

        // EndProcess calls back, hides the box and passes its text to the delay-hide panel.
        ShowTip.EndProcess("下载完成", () => ended++);
        Assert.Equal(1, ended);
        Assert.False(ShowTipScene.Obj(Panel).activeSelf);
        Assert.True(ShowTipScene.Obj("TipDelayHideModular/Panel").activeSelf);
        Assert.Equal("下载完成", ShowTipScene.Text("TipDelayHideModular/Panel/Text").text);
        // Lets that delay-hide message run out before another test uses the shared panel.
        TestEngine.Run(3.5f);
    }

    [Fact]
    public void CloseProcessClosesAtOnceAndNothingToDownloadIsFull()
    {
        ShowTip.StartProcessLoading();
        // Zero files out of zero reads as 100% rather than failing on the division.
        ShowTip.UpdateNumProcess(0, 0);
        Assert.Equal("0/0  100%", ShowTipScene.Text(Panel + "/Num").text);
        // Closes at once, with no EndProcess message or callback.
        ShowTip.CloseProcess();
        Assert.False(ShowTipScene.Obj(Panel).activeSelf);
    }
}

[Collection("Engine")]
public class ShowTipDebugTests
{
    public ShowTipDebugTests() { ShowTipScene.Load(); }

    const string Panel = "DebugModular/Panel";

    static string Logged(Action a)
    {
        // Console.Error is swapped for a StringWriter and restored in finally, even if the action
        // throws.
        var old = Console.Error;
        var w = new StringWriter();
        Console.SetError(w);
        try { a(); } finally { Console.SetError(old); }
        return w.ToString();
    }

    [Fact]
    public void PanelShowsTheLatestMatchingLinesUpToTheCap()
    {
        // Only lines matching "net" are kept, and at most 2 of them.
        ShowTip.TurnOnDebug("net", 2);
        var log = Logged(() =>
        {
            ShowTip.Debug("net a");
            ShowTip.Debug("net b");
            ShowTip.Debug("ui c");
            ShowTip.Debug("net d");
        });
        Assert.True(ShowTipScene.Obj(Panel).activeSelf);
        // "net a" is pushed out by the cap of 2 and "ui c" is filtered out.
        Assert.Equal("net b\nnet d", ShowTipScene.Text(Panel + "/Log").text);
        // Filtered-out lines are still written to the error stream.
        Assert.Contains("ui c", log);
    }

    [Fact]
    public void EmptyFilterShowsEveryLine()
    {
        ShowTip.TurnOnDebug();
        ShowTip.Debug("first");
        // Non-string values are shown as their text.
        ShowTip.Debug(42);
        Assert.Equal("first\n42", ShowTipScene.Text(Panel + "/Log").text);
    }
}

[Collection("Engine")]
public class ShowTipFpsTests
{
    public ShowTipFpsTests() { ShowTipScene.Load(); }

    [Fact]
    public void ShowsFramesPerSecondEvenWhenPausedAndStops()
    {
        var fps = ShowTipScene.Text("FPSModular/Fps");
        ShowTip.StartFpsCheck();
        Assert.True(fps.gameObject.activeSelf);
        // One second of 1/30 s frames gives 30 frames.
        TestEngine.Run(1f);
        Assert.Equal("FPS:30", fps.text);
        float scale = Time.timeScale;
        // With timeScale 0, sixty 1/60 s steps still read as 60, so frames are counted in unscaled
        // time; the scale is restored in finally so later tests are not frozen.
        Time.timeScale = 0;
        try { for (int i = 0; i < 60; i++) EngineHost.Step(1 / 60f); }
        finally { Time.timeScale = scale; }
        Assert.Equal("FPS:60", fps.text);

        ShowTip.StopFpsCheck();
        Assert.False(fps.gameObject.activeSelf);
    }
}
