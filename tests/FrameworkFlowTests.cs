/*
 * Tests the framework's flow pieces: DelayExecute timers, waits and queues driven by game time
 * through TestEngine.Run; the FSMCtrl state tree with its entry and exit order; SingleFramework
 * and BasePager singletons with their scene lookup rules; ExecutionPipeline ordering by
 * ExecuteOrderNum; ED_EventManager dispatch by event code; and the interface and subclass searches
 * of C_FindObjectsEX. Small helper classes log or count calls so the tests can assert order and
 * number. FrameworkFsmTests builds a fresh FSMCtrl for each test; the other test classes share the
 * "Engine" collection and reset paths in their constructors.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using UnityEngine;
using Xunit;

namespace Framework;

[Collection("Engine")]
public class FrameworkDelayTests
{
    readonly List<string> log = new List<string>();

    /// <summary>
    /// timeScale 1 makes game time equal the run time passed to TestEngine.Run.
    /// </summary>
    public FrameworkDelayTests() { TestEngine.EnsurePaths(); Time.timeScale = 1; }

    [Fact]
    public void DelayedActionsRunAtTheirGameTimes()
    {
        bool ready = false;
        // Schedule: once at 2 s; circle after 1 s, then every 2 s, three times; until when ready;
        // queue q1 after 0.5 s, then q2 1 s later, with q3 appended by q1.
        DelayExecute.TodoOnceDelay(() => log.Add("once"), 2);
        DelayExecute.TodoCircle(() => log.Add("circle"), 1, 2, 3);
        DelayExecute.Instance.DelayUntil(p => ready && (string)p == "key", "key", () => log.Add("until"));
        DelayExecute.EnQueue(() => { log.Add("q1"); DelayExecute.EnQueue(() => log.Add("q3"), 1); }, 0.5f);
        DelayExecute.EnQueue(() => log.Add("q2"), 1);
        DelayExecute.StartDelayQueues();
        TestEngine.Run(0.4f);
        Assert.Empty(log);
        // By 1.2 s q1 (0.5 s) and the first circle (1 s) have run.
        TestEngine.Run(0.8f);
        Assert.Equal("q1 circle", Fw.J(log));
        // By 2.2 s q2 (1.5 s) and once (2 s) have followed.
        TestEngine.Run(1f);
        Assert.Equal("q1 circle q2 once", Fw.J(log));
        ready = true;
        // until runs once ready is set, q3 runs 1 s after q2 at 2.5 s, and the second circle at 3
        // s.
        TestEngine.Run(1f);
        Assert.Equal("q1 circle q2 once until q3 circle", Fw.J(log));
        // The third and last circle at 5 s; nothing more follows.
        TestEngine.Run(5f);
        Assert.Equal("q1 circle q2 once until q3 circle circle", Fw.J(log));
    }

    [Fact]
    public void ARepeatForeverGoesOnWhileAnotherRepeatEnds()
    {
        int once = 0, forever = 0;
        // A count of 1 runs once; a count of 0 never stops, giving 4 runs in 3.5 s at a 1 s
        // interval.
        DelayExecute.TodoCircle(() => once++, 0, 0.5f, 1);
        DelayExecute.TodoCircle(() => forever++, 0, 1, 0);
        TestEngine.Run(3.5f);
        Assert.Equal(1, once);
        Assert.Equal(4, forever);
    }

    [Fact]
    public void OverlappingWaitsUntilEachRunWhenTheirConditionHolds()
    {
        bool x = false, y = false;
        // Two waits pending at once each fire only after their own flag turns true, so x comes
        // before y.
        DelayExecute.Instance.DelayUntil(p => x, null, () => log.Add("x"));
        DelayExecute.Instance.DelayUntil(p => y, null, () => log.Add("y"));
        TestEngine.Run(0.5f);
        x = true;
        TestEngine.Run(0.2f);
        y = true;
        TestEngine.Run(0.2f);
        Assert.Equal("x y", Fw.J(log));
    }
}

public class FrameworkFsmTests
{
    readonly List<string> log = new List<string>();
    readonly FSMCtrl fsm = new FSMCtrl(Fw.U("fsm"));

    /// <summary>
    /// Parent defaults to "root"; entering logs "name+" and exiting "name-".
    /// </summary>
    void Add(string name, string parent = "root")
    {
        fsm.AddState(name, () => log.Add(name + "+"), () => log.Add(name + "-"), parent);
    }

    /// <summary>
    /// Returns the log so far and clears it, so each assert sees only the last transition.
    /// </summary>
    string Take()
    {
        string s = Fw.J(log);
        log.Clear();
        return s;
    }

    [Fact]
    public void StatesStartAndEndThroughTheTreeInOrder()
    {
        // Tree: A, E under root; B, D under A; C under B.
        Add("A"); Add("B", "A"); Add("C", "B"); Add("D", "A"); Add("E");
        // Starting C enters its ancestors top-down first.
        fsm.StartState("C");
        Assert.Equal("A+ B+ C+", Take());
        Assert.Same(fsm.dicALLStates["C"], fsm.currentState);
        // Only the states below the common ancestor A exit, bottom-up, and A stays entered.
        fsm.StartState("D");
        Assert.Equal("C- B- D+", Take());
        fsm.StartState("B");
        Assert.Equal("D- B+", Take());
        // No common ancestor below root, so B and A both exit before E enters.
        fsm.StartState("E");
        Assert.Equal("B- A- E+", Take());
        // Stopping the current state returns control to rootState.
        fsm.StopState("E");
        Assert.Equal("E-", Take());
        Assert.Same(fsm.rootState, fsm.currentState);
    }

    [Fact]
    public void StoppingOrRemovingAStateEndsItsChildrenFirst()
    {
        Add("A"); Add("B", "A"); Add("C", "B"); Add("D");
        fsm.StartState("C");
        Take();
        // Stopping an ancestor exits the active chain from the bottom up.
        fsm.StopState("A");
        Assert.Equal("C- B- A-", Take());
        Assert.Same(fsm.rootState, fsm.currentState);

        fsm.StartState("C");
        Take();
        // Removing B exits and drops its whole subtree, C included, so starting C throws; A stays
        // entered, so the re-added B enters alone, and an unknown name is ignored.
        fsm.RemoveState("B");
        Assert.Equal("C- B-", Take());
        Assert.False(fsm.dicALLStates.ContainsKey("B") || fsm.dicALLStates.ContainsKey("C"));
        Assert.False(fsm.dicALLStates["A"].dicChilds.ContainsKey("B"));
        Assert.Throws<Exception>(() => fsm.StartState("C"));
        fsm.RemoveState("nothing");
        Add("B", "A");
        fsm.StartState("B");
        Assert.Equal("B+", Take());
    }

    [Fact]
    public void AddingAKnownStateMovesItAndAnUnknownParentIsRefused()
    {
        Add("A"); Add("B", "A"); Add("E");
        Assert.Throws<Exception>(() => fsm.AddState("X", null, null, "nowhere"));
        // Adding a known state moves it under the new parent and keeps its old callbacks, so
        // "ignored" never appears.
        fsm.AddState("B", () => log.Add("ignored"), null, "E");
        Assert.Equal("root/E/B", fsm.dicALLStates["B"].path);
        Assert.False(fsm.dicALLStates["A"].dicChilds.ContainsKey("B"));
        fsm.StartState("B");
        Assert.Equal("E+ B+", Take());
    }

    [Fact]
    public void ControllersAreKeptInTheBagByUniqueName()
    {
        // Any new FSMCtrlBags finds the controller by name; a duplicate name throws, as does an
        // unknown lookup.
        Assert.Same(fsm, new FSMCtrlBags()[fsm.ctrlName]);
        Assert.Throws<Exception>(() => new FSMCtrl(fsm.ctrlName));
        Assert.Throws<Exception>(() => new FSMCtrlBags()[Fw.U("none")]);
    }
}

/// <summary>
/// Counts Init calls so the tests can see that it runs once.
/// </summary>
abstract class FwSingle<T> : SingleFramework<T> where T : SingleFramework<T>
{
    public int inits;
    public override void Init() => inits++;
}
class FwMadeSingle : FwSingle<FwMadeSingle> { }
class FwFoundSingle : FwSingle<FwFoundSingle> { }
class FwTwinSingle : FwSingle<FwTwinSingle> { }
/// <summary>
/// Asks for a prefab that no test supplies, so Instance must throw.
/// </summary>
class FwPrefabSingle : FwSingle<FwPrefabSingle> { FwPrefabSingle() { isNeedPrefab = true; } }

abstract class FwPager<T> : BasePager<T> where T : BasePager<T>
{
    public readonly List<string> log = new List<string>();
    /// <summary>
    /// Logs the calling member's name, so the log lists lifecycle steps in call order.
    /// </summary>
    void L([CallerMemberName] string step = "") => log.Add(step);
    public override void InitComponent() => L();
    public override void BindingEvent() => L();
    public override void Init() => L();
    public override void BeforeShow() => L();
    public override void AfterShow() => L();
    public override void BeforeHide() => L();
    public override void AfterHide() => L();
}

/// <summary>
/// One pager type per test, since Instance keeps returning the same object for a type.
/// </summary>
class FwHomePager : FwPager<FwHomePager> { }
class FwMenuPager : FwPager<FwMenuPager> { }
class FwShopPager : FwPager<FwShopPager> { }
class FwBadNamePager : FwPager<FwBadNamePager> { }
class FwTwoKidsPager : FwPager<FwTwoKidsPager> { }
class FwBadKidPager : FwPager<FwBadKidPager> { }
class FwLonePager : FwPager<FwLonePager> { }
class FwTwinPager : FwPager<FwTwinPager> { }

[Collection("Engine")]
public class FrameworkSingletonTests
{
    public FrameworkSingletonTests() { TestEngine.EnsurePaths(); }

    /// <summary>
    /// Builds the pager object with inactive children named by kids, then adds the component.
    /// </summary>
    static T Page<T>(string objectName, params string[] kids) where T : Component
    {
        var go = new GameObject(objectName);
        foreach (string k in kids) Fw.Kid(go, k).SetActive(false);
        return go.AddComponent<T>();
    }

    [Fact]
    public void SingletonIsMadeWhenMissingAndInitsOnce()
    {
        // No object in the scene, so one is made named after the type and inited once.
        var made = FwMadeSingle.Instance;
        Assert.Equal("FwMadeSingle", made.gameObject.name);
        Assert.Same(made, FwMadeSingle.Instance);
        Assert.Equal(1, made.inits);
    }

    [Fact]
    public void SingletonInTheSceneIsFoundAndInitsOnFirstUse()
    {
        // The host is inactive while isInitOnAwake is cleared, so activation does not init; the
        // first Instance finds it, inits once, and makes no new object.
        var host = new GameObject(Fw.U("host"));
        host.SetActive(false);
        var single = host.AddComponent<FwFoundSingle>();
        single.isInitOnAwake = false;
        host.SetActive(true);
        Assert.Equal(0, single.inits);
        Assert.Same(single, FwFoundSingle.Instance);
        Assert.Same(single, FwFoundSingle.Instance);
        Assert.Equal(1, single.inits);
        Assert.Null(GameObject.Find("FwFoundSingle"));
    }

    [Fact]
    public void SingletonRefusesTwoInstancesAndAMissingPrefab()
    {
        var root = new GameObject(Fw.U("twins"));
        root.SetActive(false);
        // Two components of one type under a root make Instance throw with the type name; a
        // missing prefab throws and leaves no object behind.
        foreach (string n in new[] { "t1", "t2" }) Fw.Kid(root, n).AddComponent<FwTwinSingle>().isInitOnAwake = false;
        root.SetActive(true);
        Assert.Contains("FwTwinSingle", Assert.Throws<Exception>(() => FwTwinSingle.Instance).Message);
        Assert.Contains("FwPrefabSingle", Assert.Throws<Exception>(() => FwPrefabSingle.Instance).Message);
        Assert.Null(GameObject.Find("FwPrefabSingle"));
        Fw.Destroy(root);
    }

    [Fact]
    public void PagerInitsOnceThenShowsAndHidesItsContainer()
    {
        // Nothing runs before the first Show, which inits once, then shows and activates the only
        // child; repeated Show or Hide adds no log entries, and the pager is registered by class
        // name.
        var home = Page<FwHomePager>("FwHomePager", "FwHomePage");
        Assert.Empty(home.log);
        FwHomePager.Instance.Show();
        Assert.True(home.isActive);
        Assert.True(home.transform.GetChild(0).gameObject.activeSelf);
        home.Show();
        home.Hide();
        Assert.False(home.isActive);
        home.Hide();
        Assert.Equal("InitComponent BindingEvent Init BeforeShow AfterShow BeforeHide AfterHide", Fw.J(home.log));
        Assert.Same(home, FwHomePager.dicPagersALL["FwHomePager"]);
    }

    [Fact]
    public void PagerGoesBackToThePreviousPage()
    {
        var menu = Page<FwMenuPager>("FwMenuPager", "FwMenuPage");
        var shop = Page<FwShopPager>("FwShopPager", "FwShopPage");
        // Back2LastPager hides shop and shows menu again, the page shown before it.
        menu.Show();
        menu.Hide();
        shop.Show();
        shop.Back2LastPager();
        Assert.False(shop.isActive);
        Assert.True(menu.isActive);
    }

    [Fact]
    public void PagerRefusesBrokenNamingAndMissingOrTwinObjects()
    {
        // Rules checked: the object carries the pager's class name, has exactly one child named
        // after the class minus its final r (FwBadKidPager needs FwBadKidPage), exists at all, and
        // exists only once.
        Page<FwBadNamePager>("Wrong", "FwBadNamePage");
        Assert.Contains("同名", Assert.Throws<Exception>(() => FwBadNamePager.Instance).Message);
        Page<FwTwoKidsPager>("FwTwoKidsPager", "FwTwoKidsPage", "Extra");
        Assert.Contains("有且仅有一个", Assert.Throws<Exception>(() => FwTwoKidsPager.Instance).Message);
        Page<FwBadKidPager>("FwBadKidPager", "Container");
        Assert.Contains("FwBadKidPage命名", Assert.Throws<Exception>(() => FwBadKidPager.Instance).Message);
        Assert.Contains("不存在", Assert.Throws<Exception>(() => FwLonePager.Instance).Message);
        Page<FwTwinPager>("FwTwinPager", "FwTwinPage");
        Page<FwTwinPager>("FwTwinPager", "FwTwinPage");
        Assert.Contains("多个", Assert.Throws<Exception>(() => FwTwinPager.Instance).Message);
    }
}

/// <summary>
/// Logs its type name when initialised; subclasses change only the order number.
/// </summary>
class FwOrder : MonoBehaviour, IExecOrder
{
    public static readonly List<string> log = new List<string>();
    public virtual int ExecuteOrderNum => 0;
    public void OrderInit() => log.Add(GetType().Name);
}
class FwOrderLate : FwOrder { public override int ExecuteOrderNum => 5; }
class FwOrderEarly : FwOrder { public override int ExecuteOrderNum => -3; }
class FwOrderMid : FwOrder { public override int ExecuteOrderNum => 1; }
/// <summary>
/// Keeps order 0 but sits on an inactive object in the test.
/// </summary>
class FwOrderHidden : FwOrder { }

class FwListener : MonoBehaviour, ED_IEventTrigger
{
    public ED_EventCode code;
    public readonly List<object[]> got = new List<object[]>();
    public ED_EventCode ed_EventCodeEnum => code;
    public void ResponseEvent(params object[] data) => got.Add(data);
}

class FwOtherListener : MonoBehaviour, ED_IEventTrigger
{
    public readonly List<object[]> got = new List<object[]>();
    public ED_EventCode ed_EventCodeEnum => Fw.Second;
    public void ResponseEvent(params object[] data) => got.Add(data);
}

interface IFwMark { }
interface IFwMarkMore : IFwMark { }
class FwMarkA : MonoBehaviour, IFwMark { }
class FwMarkB : FwMarkA { }
class FwMarkC : MonoBehaviour, IFwMarkMore { }

[Collection("Engine")]
public class FrameworkPipelineTests
{
    public FrameworkPipelineTests() { TestEngine.EnsurePaths(); }

    [Fact]
    public void PipelineRunsOrderInitByExecuteOrderNum()
    {
        var root = new GameObject(Fw.U("orders"));
        root.SetActive(false);
        Fw.Kid(root, "late").AddComponent<FwOrderLate>();
        Fw.Kid(root, "early").AddComponent<FwOrderEarly>();
        Fw.Kid(root, "late2").AddComponent<FwOrderLate>();
        Fw.Kid(root, "mid").AddComponent<FwOrderMid>();
        var hidden = Fw.Kid(root, "hidden");
        hidden.AddComponent<FwOrderHidden>();
        hidden.SetActive(false);
        // The log is cleared after LoadScene so only calls made by the pipeline count.
        EngineHost.LoadScene(root);
        FwOrder.log.Clear();
        var pipe = new GameObject(Fw.U("pipe")).AddComponent<ExecutionPipeline>();
        Fw.Destroy(root, pipe.gameObject);
        // Sorted by ExecuteOrderNum (-3, 1, 5); the two FwOrderLate components give one entry and
        // the inactive FwOrderHidden none.
        Assert.Equal(new[] { "FwOrderEarly", "FwOrderMid", "FwOrderLate" }, FwOrder.log);
    }

    [Fact]
    public void EventsReachOnlyTheTriggersOfTheirCode()
    {
        var root = new GameObject(Fw.U("events"));
        root.SetActive(false);
        var none = Fw.Kid(root, "none").AddComponent<FwListener>();
        var second = Fw.Kid(root, "second").AddComponent<FwListener>();
        second.code = Fw.Second;
        EngineHost.LoadScene(root);
        var mgr = ED_EventManager.Instance;
        Fw.Destroy(root);
        // Data reaches the listener with code None unchanged; Second's listener gets an empty
        // array, and an unused code 99 reaches nobody.
        mgr.TriggerEvent(ED_EventCode.None, 7, "x");
        Assert.Equal(new object[] { 7, "x" }, Assert.Single(none.got));
        Assert.Empty(second.got);
        mgr.TriggerEvent(Fw.Second);
        Assert.Empty(Assert.Single(second.got));
        mgr.TriggerEvent((ED_EventCode)99, 1);
        Assert.Single(none.got);
    }

    [Fact]
    public void TriggersSharingAnObjectEachGetTheirOwnCode()
    {
        var host = new GameObject(Fw.U("both"));
        var first = host.AddComponent<FwListener>();
        var other = host.AddComponent<FwOtherListener>();
        var mgr = new GameObject(Fw.U("mgr")).AddComponent<ED_EventManager>();
        Fw.Destroy(host, mgr.gameObject);
        // Two triggers on one object each answer only their own code.
        mgr.TriggerEvent(ED_EventCode.None);
        mgr.TriggerEvent(Fw.Second);
        Assert.Single(first.got);
        Assert.Single(other.got);
    }

    [Fact]
    public void ImplementersOfAnInterfaceAreFoundAmongActiveObjects()
    {
        var root = new GameObject(Fw.U("marks"));
        var a = root.AddComponent<FwMarkA>();
        var hidden = Fw.Kid(root, "hidden");
        hidden.AddComponent<FwMarkC>();
        hidden.SetActive(false);
        var find = C_FindObjectsEX.Instance;
        // Only active objects count, so the hidden FwMarkC is left out until it is activated.
        var active = find.FindMonoBehavioursInterfaceOfT<IFwMark>();
        hidden.SetActive(true);
        var all = find.FindObjectsInterfaceOfT<IFwMark>();
        Fw.Destroy(root);
        Assert.Equal(new MonoBehaviour[] { a }, active);
        Assert.Equal(2, all.Count);
        // The type search includes FwMarkB through its base class and FwMarkC through the derived
        // interface; the subclass search excludes FwMarkA itself.
        Assert.Equal(new[] { typeof(FwMarkA), typeof(FwMarkB), typeof(FwMarkC) },
            find.GetAllClassInterfaceOfT<IFwMark>().OrderBy(t => t.Name));
        Assert.Equal(new[] { typeof(FwMarkB) }, find.GetAllSubclassOfT<FwMarkA>());
    }

    [Fact]
    public void AnImplementerWhoseClassIsSubclassedIsFoundOnce()
    {
        var root = new GameObject(Fw.U("marks"));
        // FwMarkB matches both as an FwMarkA subclass and an IFwMark implementer, yet each search
        // lists it once.
        var b = root.AddComponent<FwMarkB>();
        var found = C_FindObjectsEX.Instance.FindMonoBehavioursInterfaceOfT<IFwMark>();
        var objects = C_FindObjectsEX.Instance.FindObjectsInterfaceOfT<IFwMark>();
        Fw.Destroy(root);
        Assert.Equal(new MonoBehaviour[] { b }, found);
        Assert.Equal(new UnityEngine.Object[] { b }, objects);
    }
}
