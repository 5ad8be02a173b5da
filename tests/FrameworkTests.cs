/*
 * Tests the framework's object pool, asset-bundle loader and async-load pipeline against a
 * scripted engine host, with Fw supplying the shared builders. Every test class belongs to the
 * xUnit "Engine" collection, so no two of them run in parallel, and they share singletons such as
 * C_Pool.Instance and LoadAssetBundle.Instance. Each constructor restores the test paths and sets
 * timeScale to 1 before a test starts. Pools and assets are registered under names from Fw.U so
 * that names left over from earlier tests never clash. Time only advances through TestEngine.Run
 * and EngineHost.Step, so every duration in an assertion is simulated seconds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

namespace Framework;

/// <summary>Small builders shared by the framework tests.</summary>
static class Fw
{
    /// <summary>A second event code (the game names only None).</summary>
    public const ED_EventCode Second = (ED_EventCode)1;

    /// <summary>
    /// Appends the first 10 of the 32 hex digits of a fresh GUID ("N" format has no hyphens), for
    /// example "fx_" followed by 10 hex digits. Singletons keep their pools between tests, so a
    /// repeated name would make Add2Pool throw.
    /// </summary>
    public static string U(string prefix) => prefix + "_" + Guid.NewGuid().ToString("N").Substring(0, 10);

    /// <summary>A prefab asset (out of the scene).</summary>
    public static GameObject Prefab(string name)
    {
        var go = new GameObject(name);
        EngineHost.MakeAsset(go);
        return go;
    }

    public static GameObject Kid(GameObject parent, string name)
    {
        var go = new GameObject(name);
        // Passing false for worldPositionStays keeps the new object's local transform, so the
        // child sits at its parent's origin.
        go.transform.SetParent(parent.transform, false);
        return go;
    }

    public static ParticleSystem Particles(GameObject go, float duration)
    {
        var ps = go.AddComponent<ParticleSystem>();
        // main is a struct that proxies the particle system, so a setting written through this
        // local copy still reaches the system.
        var main = ps.main;
        // The duration is the length of one cycle, and the tests time their assertions against it:
        // for example, 1 s for a root and 2 s for a child trail.
        main.duration = duration;
        return ps;
    }

    /// <summary>
    /// Compares by the length of the difference with a 0.001 tolerance, so float noise from
    /// transforms doesn't fail the check, and both vectors are put in the message.
    /// </summary>
    public static void Near(Vector3 expected, Vector3 actual) =>
        Assert.True((expected - actual).magnitude < 1e-3f, expected + " != " + actual);

    public static string J(IEnumerable<string> items) => string.Join(" ", items);

    /// <summary>Destroys scene objects (at the end of one frame), so later searches don't meet them.</summary>
    public static void Destroy(params UnityEngine.Object[] objs)
    {
        foreach (var o in objs) UnityEngine.Object.Destroy(o);
        EngineHost.Step(TestEngine.Frame);
    }
}

/// <summary>A caller's loader: a load in AsyncLoadManager's pipeline that is over after a while.</summary>
class FwLoader : MonoBehaviour
{
    public void Load(int id, float seconds)
    {
        // The info is created first and its coroutine field set afterwards, so Wait changes the
        // state of the same object the caller's pipeline holds.
        var info = new CoroutineInfo(id);
        info.coroutine = StartCoroutine(Wait(info, seconds));
    }

    IEnumerator Wait(CoroutineInfo info, float seconds)
    {
        yield return new WaitForSeconds(seconds);
        // Over is the only signal this loader gives; the async tests expect the all-over callback
        // once every such info has reached it.
        info.coroutineState = CoroutineState.Over;
    }
}

[Collection("Engine")]
public class FrameworkPoolTests
{
    /// <summary>
    /// C_Pool.Instance is a process-wide singleton, so pools from earlier tests are still in it.
    /// </summary>
    readonly C_Pool pool;

    public FrameworkPoolTests() { TestEngine.EnsurePaths(); Time.timeScale = 1; pool = C_Pool.Instance; }

    /// <summary>
    /// Registers the info and then reads the item back through the indexer by TargetName; the
    /// indexer throws for an unknown name.
    /// </summary>
    C_Pool.PoolItem Add(PoolItemInfo info)
    {
        pool.Add2Pool(info);
        return pool[info.TargetName];
    }

    [Fact]
    public void PooledEffectReturnsWhenAllItsParticlesEndAndIsTakenAgain()
    {
        var prefab = Fw.Prefab(Fw.U("fx"));
        prefab.AddComponent<ParticleAutoReturnPool>().isAutoReturnPool = true;
        Fw.Particles(prefab, 1);
        Fw.Particles(Fw.Kid(prefab, "trail"), 2);
        var plain = Fw.Prefab(Fw.U("plain"));
        plain.AddComponent<ParticleAutoReturnPool>();
        Fw.Particles(plain, 1);
        // No PreloadNums is set, so the first DePool below is what produces the effect object.
        var item = Add(new PoolItemInfo { TargetName = prefab.name, Target = prefab });
        var fx = item.DePool();
        var stay = Add(new PoolItemInfo { TargetName = plain.name, Target = plain }).DePool();
        // At 1.5 s the 1 s root system has ended but the 2 s trail has not, so the effect must
        // still be out of the pool.
        TestEngine.Run(1.5f);
        Assert.True(fx.activeSelf);
        // At 2.5 s both systems have ended, so the auto-return takes the effect back: it is
        // deactivated and moved under gameObjectPools.
        TestEngine.Run(1f);
        Assert.False(fx.activeSelf);
        Assert.Same(pool.gameObjectPools.transform, fx.transform.parent);
        // plain never set isAutoReturnPool, so its ended particles leave it active.
        Assert.True(stay.activeSelf);
        // A returned object is handed out again instead of a new clone, so the item still holds
        // one object, and taking it out restarts its particles.
        Assert.Same(fx, item.DePool());
        Assert.Single(item.LstOffs);
        Assert.True(fx.GetComponent<ParticleSystem>().isPlaying);
    }

    [Fact]
    public void PoolRefusesNoNameNoSourceTwiceAndAMissingPrefab()
    {
        string name = Fw.U("err"), missing = Fw.U("missing");
        // A missing TargetName is refused even when a Target is given.
        Assert.Throws<Exception>(() => pool.Add2Pool(new PoolItemInfo { Target = Fw.Prefab("x") }));
        // A name with neither a Target nor a ResourcesDirectory has nothing to load from.
        Assert.Throws<Exception>(() => pool.Add2Pool(new PoolItemInfo { TargetName = name }));
        Add(new PoolItemInfo { TargetName = name, Target = Fw.Prefab(name), PreloadNums = 0 });
        // A second add under an existing name throws, and its message names the pool.
        var twice = Assert.Throws<Exception>(() => pool.Add2Pool(new PoolItemInfo { TargetName = name, Target = Fw.Prefab(name) }));
        Assert.Contains(name, twice.Message);
        // Throws<Exception> requires that exact type; the failing resource load is checked with
        // ThrowsAny so any derived exception passes. The failed add must also leave no pool
        // behind.
        Assert.ThrowsAny<Exception>(() => pool.Add2Pool(new PoolItemInfo { TargetName = missing, ResourcesDirectory = "Nowhere/" }));
        Assert.False(pool.ContainsPool(missing));
        Assert.Throws<Exception>(() => pool[missing]);
    }

    [Fact]
    public void PoolAtItsLimitHandsOutTheOldestObjectInTurn()
    {
        string name = Fw.U("ring");
        // The asset is registered under directory plus name, which is how a pool with only a
        // ResourcesDirectory finds its source.
        EngineHost.RegisterAsset("FwPool/" + name, Fw.Prefab(name));
        // LimitNums 2 with no preload: the first two DePool calls create objects, and later calls
        // reuse them.
        var item = Add(new PoolItemInfo { TargetName = name, ResourcesDirectory = "FwPool/", LimitNums = 2, PreloadNums = 0 });
        var a = item.DePool();
        var b = item.DePool();
        Assert.NotSame(a, b);
        // At the limit, the oldest object is handed out again, then the next one, in a ring: a, b,
        // a, b. The item never grows past 2.
        Assert.Same(a, item.DePool());
        Assert.Same(b, item.DePool());
        Assert.Equal(2, item.LstOffs.Count);
    }

    [Fact]
    public void PoolShrinksIdleObjectsOverTimeDownToItsStayCount()
    {
        string name = Fw.U("gc"), keep = Fw.U("nogc");
        // Trace: 5 preloaded and 2 collected per 10 s round, so the count goes from 5 at 9 s, to 3
        // at 11 s, to 1 at 21 s. Only the object in use survives the last round.
        var item = Add(new PoolItemInfo { TargetName = name, Target = Fw.Prefab(name), PreloadNums = 5, OneShotGCNum = 2, IntervalTimeGC = 10 });
        // IntervalTimeGC 0 keeps this pool out of collection, so its 3 objects stay and no GC
        // coroutine starts.
        var kept = Add(new PoolItemInfo { TargetName = keep, Target = Fw.Prefab(keep), PreloadNums = 3, IntervalTimeGC = 0 });
        var idle = new List<GameObject>(item.LstOffs);
        var used = item.DePool();
        // Taking an object out is what starts the collection coroutine.
        Assert.True(item.IsGCCoroutining);
        Assert.False(kept.IsGCCoroutining);
        TestEngine.Run(9);
        Assert.Equal(5, item.LstOffs.Count);
        TestEngine.Run(2);
        Assert.Equal(3, item.LstOffs.Count);
        // Unity's overloaded == reports destroyed objects as null, so this confirms that the first
        // round destroyed the idle objects at list positions 1 and 2.
        Assert.True(idle[1] == null && idle[2] == null);
        TestEngine.Run(10);
        Assert.Equal(new[] { used }, item.LstOffs);
        Assert.True(used != null && used.activeSelf);
        // Once only the object in use is left, the coroutine ends, and the next DePool starts it
        // again.
        Assert.False(item.IsGCCoroutining);
        Assert.Equal(3, kept.LstOffs.Count);
        item.DePool();
        Assert.True(item.IsGCCoroutining);
    }

    [Fact]
    public void CoolInitializationPoolsResourcesEffectsAndPrefabs()
    {
        string fx = Fw.U("fx"), pf = Fw.U("pf");
        EngineHost.RegisterAsset("Effects/" + fx, Fw.Prefab(fx));
        EngineHost.RegisterAsset("Prefabs/" + pf, Fw.Prefab(pf));
        // Reading the instance triggers the initialization that pools the assets under Effects/
        // and Prefabs/.
        Assert.NotNull(CoolInitialization.Instance);
        var effects = pool[fx];
        // The effects pool is preloaded with one inactive object.
        Assert.False(Assert.Single(effects.LstOffs).activeSelf);
        var e1 = effects.DePool();
        // The effects pool alternates between two objects: e1, a second one, then e1 again.
        Assert.NotSame(e1, effects.DePool());
        Assert.Same(e1, effects.DePool());
        var prefabs = pool[pf];
        // The prefabs pool starts empty, hands out an object named exactly after the asset, and
        // gives back that same object on the next DePool.
        Assert.Empty(prefabs.LstOffs);
        var p = prefabs.DePool();
        Assert.Equal(pf, p.name);
        Assert.Same(p, prefabs.DePool());
    }
}

[Collection("Engine")]
public class FrameworkBundleTests
{
    public FrameworkBundleTests() { TestEngine.EnsurePaths(); Time.timeScale = 1; }

    /// <summary>Writes a file of lines under the bundle folder (a stand-in bundle: one asset name a line).</summary>
    static void Abs(string persistent, string pack, params string[] names)
    {
        // The file goes to persistent root plus buildPathDir plus the package name, and the
        // directory is created first because a package name may contain slashes.
        string file = persistent + GeneralVariable.buildPathDir + pack;
        Directory.CreateDirectory(Path.GetDirectoryName(file));
        File.WriteAllText(file, string.Join("\n", names));
    }

    [Fact]
    public void BundleAssetsLoadInstantiatedOrNotAndPooled()
    {
        string pack = Fw.U("pack"), hero = Fw.U("Hero"), orc = Fw.U("Orc");
        Abs(TestEngine.Persistent, pack, hero, orc, "icon");
        var lab = LoadAssetBundle.Instance;
        // With the default arguments, the asset is instantiated and active, so it gets Unity's
        // "(Clone)" suffix.
        var clone = lab.LoadAssetWithPath<GameObject>(pack, hero);
        Assert.Equal(hero + "(Clone)", clone.name);
        Assert.True(clone.activeInHierarchy);
        // With both flags false, the asset itself is returned: it keeps its own name and is not
        // active in the hierarchy.
        var asset = lab.LoadAssetWithPath<GameObject>(pack, hero, false, false);
        Assert.Equal(hero, asset.name);
        Assert.False(asset.activeInHierarchy);
        // The asset name lookup ignores case: "Icon" finds the line "icon".
        Assert.Equal("icon", lab.LoadAssetWithPath<Sprite>(pack, "Icon", false, false).name);

        // The first pooled load creates the pool for orc with two objects, so p2 comes from the
        // same pool.
        var p1 = lab.LoadAssetGameobjectWithPool(pack, orc);
        Assert.Equal(2, C_Pool.Instance[orc].LstOffs.Count);
        var p2 = lab.LoadAssetGameobjectWithPool(pack, orc);
        Assert.Equal(orc, p1.name);
        Assert.True(p1.activeSelf && p2.activeSelf && p1 != p2);
        // Pooled objects are parented under the pool root and keep the plain asset name.
        Assert.Same(C_Pool.Instance.gameObjectPools.transform, p1.transform.parent);
        lab.LoadAssetGameobjectWithPool(pack, orc);
        // A third request with both objects out grows the pool to 3.
        Assert.Equal(3, C_Pool.Instance[orc].LstOffs.Count);
    }

    [Fact]
    public void BundleLoadsFailForAMissingAssetOrPackage()
    {
        string pack = Fw.U("pack"), ghost = Fw.U("ghost");
        Abs(TestEngine.Persistent, pack, "only");
        var lab = LoadAssetBundle.Instance;
        Assert.ThrowsAny<Exception>(() => lab.LoadAssetWithPath<GameObject>(pack, "other"));
        // Both an unknown asset in a known package and an unknown package make the load throw.
        Assert.ThrowsAny<Exception>(() => lab.LoadAssetWithPath<GameObject>(Fw.U("nopack"), "only"));
        // The pooled variant throws an exception that names the asset and registers no pool for
        // it.
        Assert.Contains(ghost, Assert.Throws<Exception>(() => lab.LoadAssetGameobjectWithPool(Fw.U("nopack"), ghost)).Message);
        Assert.False(C_Pool.Instance.ContainsPool(ghost));
    }

    [Fact]
    public void BundlePackagePathsComeFromTheUpdateList()
    {
        // The list is read once per process: this test keeps it in a persistent folder of its own.
        string dir = TestEngine.NewDir("updatelist");
        // Points the persistent path at the fresh directory; the finally block restores the shared
        // paths even when an assertion fails.
        EngineHost.SetPaths(TestEngine.ResourcesRoot, TestEngine.StreamingAssets, dir);
        try
        {
            // The list is a JSON array of package paths, each with its asset names separated by
            // '|'.
            Abs(dir, GeneralVariable.updateListAddress,
                "[{\"path\":\"/ABS/units/heroes\",\"items\":\"Orc|Goblin\"},{\"path\":\"/ABS/uis\",\"items\":\"btn_ok|bg_main\"}]");
            Abs(dir, "units/heroes", "Orc", "Goblin");
            var lab = LoadAssetBundle.Instance;
            // Package names match the last path segment regardless of case.
            Assert.Equal("/ABS/units/heroes", lab.GetAssetPackageFullPathWithPackageName("Heroes"));
            // The WithOutMe variants drop the last segment and keep the trailing slash.
            Assert.Equal("/ABS/units/", lab.GetAssetPackageWithOutMePathWithPackageName("heroes"));
            Assert.Equal("/ABS/uis", lab.GetAssetPackageFullPathWithObjectName("BG_Main"));
            Assert.Equal("/ABS/", lab.GetAssetPackageWithOutMePathWithObjectName("btn_ok"));
            // Object names must match a whole item regardless of case: "gob" does not match
            // Goblin, and a miss returns "" rather than throwing.
            Assert.Equal("", lab.GetAssetPackageFullPathWithObjectName("gob"));
            Assert.Equal("", lab.GetAssetPackageWithOutMePathWithPackageName("nothing"));
            string path = lab.GetAssetPackageFullPathWithObjectName("goblin");
            // Stripping buildPathDir's length turns the list's full path into the package name
            // written above, "units/heroes", and the lowercase "goblin" still loads the asset
            // named Goblin.
            var goblin = lab.LoadAssetWithPath<GameObject>(path.Substring(GeneralVariable.buildPathDir.Length), "goblin", false, false);
            Assert.Equal("Goblin", goblin.name);
        }
        finally { TestEngine.EnsurePaths(); }
    }
}

[Collection("Engine")]
public class FrameworkAsyncLoadTests
{
    public FrameworkAsyncLoadTests() { TestEngine.EnsurePaths(); Time.timeScale = 1; }

    [Fact]
    public void UiSpritesLoadIntoTheCacheByNameThenAllOverIsCalled()
    {
        int over = 0;
        // Registers the all-over callback before the sprite cache starts loading, so the callback
        // sees the load finish.
        AsyncLoadManager.Instance.OnAllOverCallBack(() => over++);
        new GameObject("Sample_Cool").AddComponent<Sample_Cool>();
        // Adding the component is what starts the sprite load; RunUntil allows 2 s of simulated
        // time.
        Assert.True(TestEngine.RunUntil(() => over > 0, 2));
        var cache = Sample_Cool.Instance;
        Assert.Equal("btn_ok", cache.GetSpriteByName("btn_ok").sprite.name);
        Assert.Equal(3, cache.GetSpriteByName("icon_hero").sprite_ID);
        // The cache is keyed by sprite name and holds the 4 lines of the list, and an unknown name
        // gives null.
        Assert.Equal(4, cache.dicSprites.Count);
        Assert.Null(cache.GetSpriteByName("nothing"));
        TestEngine.Run(0.5f);
        // Half a second later the count is still 1, so one finished batch calls the callback once.
        Assert.Equal(1, over);

        // a failed load shows its error and is over as well
        ShowTipScene.Load();
        // Points streaming assets at an empty folder so the reload in Init fails; the paths are
        // restored before anything else reads them.
        EngineHost.SetPaths(TestEngine.ResourcesRoot, TestEngine.NewDir("none"), TestEngine.Persistent);
        cache.Init();
        Assert.True(TestEngine.RunUntil(() => over > 1, 2));
        TestEngine.EnsurePaths();
        // A failed load still ends the batch, so the callback fires a second time, and the error
        // text appears on the tip panel.
        Assert.StartsWith("error:", ShowTipScene.Text("PanelKonwModular/Panel/Content").text);
    }

    [Fact]
    public void AllOverIsCalledOnceWhenEveryLoadIsOverThenCountsAgain()
    {
        var mgr = AsyncLoadManager.Instance;
        // Loads from earlier tests may still be running, so the test waits for the counter to
        // reach 0 first.
        Assert.True(TestEngine.RunUntil(() => mgr.pipeLineAllCounter == 0, 3));
        int over = 0;
        mgr.OnAllOverCallBack(() => over++);
        var loader = new GameObject(Fw.U("loader")).AddComponent<FwLoader>();
        loader.Load(9101, 1);
        loader.Load(9102, 2);
        // At 1.5 s the 1 s load is over but the 2 s load is not, so the callback has not fired
        // yet.
        TestEngine.Run(1.5f);
        Assert.Equal(0, over);
        TestEngine.Run(1);
        // At 2.5 s both loads are over: one call, and the counter is back to 0.
        Assert.Equal(1, over);
        Assert.Equal(0, mgr.pipeLineAllCounter);
        loader.Load(9103, 0.5f);
        TestEngine.Run(1);
        // The callback stays registered: a new 0.5 s load forms a new batch and calls it again.
        Assert.Equal(2, over);
        Fw.Destroy(loader.gameObject);
    }
}
