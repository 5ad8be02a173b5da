// The host's part of the start: it stands in for Unity loading the game's scene and its prefab
// assets, which are engine files and not part of the scripts. Art is blank.
using System.Collections.Generic;
using System.IO;
using LitJson;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Vuforia;

/// <summary>
/// Filled by Load in creation order left_0, right_0, left_1 and so on to right_5, twelve in all. It
/// stays empty until Load runs, so anything that subscribes to these animators has to come after
/// Load.
/// </summary>
public static class GameScene
{
    /// <summary>Buff animators (BufferEffects' children); the host reports the ones that play.</summary>
    public static readonly List<Animator> BuffAnimators = new List<Animator>();

    /// <summary>Registers the prefabs that CoolInitialization pools: heroes, floating numbers, effects.</summary>
    public static void RegisterPrefabs(string resourcesRoot)
    {
        // Hero.json and Effect.json are read from under resourcesRoot with LitJson, and a missing
        // file or bad JSON throws here before any prefab is registered.
        var heroes = JsonMapper.ToObject<List<Hero>>(File.ReadAllText(Path.Combine(resourcesRoot, "Json/Hero.json")));
        var effects = JsonMapper.ToObject<List<Effect>>(File.ReadAllText(Path.Combine(resourcesRoot, "Json/Effect.json")));
        // Keeps only the effects whose id, compared as a string, is not any effect's
        // suf_prefabname. With ids 1, 2 and 3, where effect 1 names "3", the attack list is 1 and
        // 2.
        var attackEffects = effects.FindAll(e => !effects.Exists(x => x.suf_prefabname == e.id.ToString()));
        // Heroes take attack effects in turn by index, so five heroes over ids 1 and 2 get 1, 2,
        // 1, 2, 1. The list needs at least one entry, since i % 0 throws.
        for (int i = 0; i < heroes.Count; i++)
            EngineHost.RegisterAsset("Prefabs/" + heroes[i].tag, HeroPrefab(heroes[i], attackEffects[i % attackEffects.Count].id));
        foreach (var n in new[] { "tmp_sub", "tmp_add", "tmp_crit", "tmp_miss" })
        {
            // Each floating-number prefab is a bare asset with a TextMeshPro component, registered
            // under Prefabs/ beside the heroes.
            var go = Asset(n);
            go.AddComponent<TextMeshPro>();
            EngineHost.RegisterAsset("Prefabs/" + n, go);
        }
        // Every effect gets its own prefab under Effects/ plus its prefabname, including the
        // follow-up effects left out of the attack list above.
        foreach (var e in effects)
            EngineHost.RegisterAsset("Effects/" + e.prefabname, EffectPrefab(e));
    }

    /// <summary>
    /// Top-level prefab objects go through the host's MakeAsset; children made with Child are not
    /// passed to it.
    /// </summary>
    static GameObject Asset(string name)
    {
        var go = new GameObject(name);
        EngineHost.MakeAsset(go);
        return go;
    }

    /// <summary>
    /// With SetParent(parent, false) the new object sits at the parent's origin, so offsets set
    /// afterwards are relative to the parent.
    /// </summary>
    static GameObject Child(Transform parent, string name)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent, false);
        return go;
    }

    /// <summary>
    /// Adds a RectTransform before T so the component lives on a UI object. x and y become its
    /// local position with z at 0, and the method returns the added component rather than the
    /// object.
    /// </summary>
    static T Ui<T>(Transform parent, string name, float x = 0, float y = 0) where T : Component
    {
        var go = Child(parent, name);
        go.AddComponent<RectTransform>();
        go.transform.localPosition = new Vector3(x, y, 0);
        return go.AddComponent<T>();
    }

    /// <summary>A hero model: idle, a looping attack whose clip calls NewEvent and show_dg, and die.</summary>
    static GameObject HeroPrefab(Hero hero, int effectId)
    {
        var go = Asset(hero.tag);
        // Attack speed is the clip length in seconds, parsed with invariant culture. For example,
        // "1.5" gives a 1.5 s looping clip with show_dg at 0.3 s and NewEvent at 0.75 s.
        float clip = float.Parse(hero.attackspeed, System.Globalization.CultureInfo.InvariantCulture);
        var ctrl = new RuntimeAnimatorController { name = hero.tag };
        ctrl.states.Add(new AnimatorState { name = "idle", length = 1, loop = true });
        var attack = new AnimatorState { name = "attack", length = clip, loop = true };
        attack.events.Add(new AnimationEvent { time = clip * 0.2f, functionName = "show_dg", intParameter = 0 });
        // NewEvent carries this hero's assigned attack effect id as its int parameter, while
        // show_dg gets 0.
        attack.events.Add(new AnimationEvent { time = clip * 0.5f, functionName = "NewEvent", intParameter = effectId });
        ctrl.states.Add(attack);
        ctrl.states.Add(new AnimatorState { name = "die", length = 1, loop = false });
        // The die and reset transitions list no from state, while attack names idle as its only
        // from state.
        ctrl.transitions.Add(new AnimatorTransition { trigger = "die", to = "die" });
        ctrl.transitions.Add(new AnimatorTransition { trigger = "reset", to = "idle" });
        ctrl.transitions.Add(new AnimatorTransition { trigger = "attack", from = "idle", to = "attack" });

        // AttachModel's children are made in this order: HpBar (at 1.2 high, with HpValue inside),
        // then SubPos, AddPos, CritPos and MissPos, all 1.5 above the model.
        var attach = Child(go.transform, "AttachModel");
        var bar = Child(attach.transform, "HpBar");
        bar.transform.localPosition = new Vector3(0, 1.2f, 0);
        Ui<Image>(bar.transform, "HpValue");
        foreach (var n in new[] { "SubPos", "AddPos", "CritPos", "MissPos" })
            Child(attach.transform, n).transform.localPosition = new Vector3(0, 1.5f, 0);
        // The AttachModel component is added only after all its children exist.
        attach.AddComponent<AttachModel>();
        var blades = Child(go.transform, "BladeLights");
        var blade = Child(blades.transform, "dg_blade").AddComponent<ParticleSystem>();
        // The blade particles do not start on their own and run for 0.3 s when played.
        blade.playOnAwake = false;
        var main = blade.main;
        main.duration = 0.3f;
        var shot = Child(go.transform, "ShotPos");
        shot.transform.localPosition = new Vector3(0, 0.5f, 0.3f);
        var suf = Child(go.transform, "SufPos");
        suf.transform.localPosition = new Vector3(0, 0.6f, 0);

        // The Animator and its controller are in place before MyAI and AnimationEvents are added.
        // ShotPos and SufPos are handed to MyAI directly rather than looked up.
        go.AddComponent<Animator>().runtimeAnimatorController = ctrl;
        var ai = go.AddComponent<MyAI>();
        ai.shotpos = shot.transform;
        ai.sufpos = suf.transform;
        go.AddComponent<AnimationEvents>();
        return go;
    }

    /// <summary>An effect: particles that play when spawned and return to the pool when finished.</summary>
    static GameObject EffectPrefab(Effect e)
    {
        var go = Asset(e.prefabname);
        var ps = go.AddComponent<ParticleSystem>();
        var main = ps.main;
        main.duration = 0.5f;
        // Type 3 effects count as projectiles: they play at once, loop and are not flagged for
        // auto return to the pool. All other types wait to be played and are flagged for auto
        // return.
        bool projectile = e.type == 3;
        ps.playOnAwake = projectile;
        main.loop = projectile;
        go.AddComponent<ParticleAutoReturnPool>().isAutoReturnPool = !projectile;
        return go;
    }

    /// <summary>Builds the scene the scripts expect and loads it.</summary>
    public static void Load(string resourcesRoot)
    {
        var roots = new List<GameObject>();
        // Every root is created inactive and kept in creation order, and LoadScene receives all of
        // them at the end. This matches the ShowTipViews rule of building views under an inactive
        // root.
        System.Func<string, GameObject> root = n =>
        {
            var go = new GameObject(n);
            go.SetActive(false);
            roots.Add(go);
            return go;
        };

        var uiRoot = root("UIRoot_Horizontal");
        Child(uiRoot.transform, "UI_NineCellCamera").AddComponent<Camera>();
        var canvas = Child(uiRoot.transform, "CanvasDynamic");
        canvas.AddComponent<RectTransform>();
        Ui<RectTransform>(canvas.transform, "gps");
        var tips = Child(uiRoot.transform, "CanvasTips");
        tips.AddComponent<RectTransform>();
        // The tip modules are built under CanvasTips while its root is still inactive.
        ShowTipViews.Build(tips.transform);

        BuildMainPager(root("MainPager"));

        var ar = root("AR_Modular");
        var targets = Child(ar.transform, "ImageTargets");
        var arCamera = Child(ar.transform, "ARCamera");
        // Tagged MainCamera, placed at (0, 6, -6) and turned to face the origin.
        arCamera.tag = "MainCamera";
        arCamera.AddComponent<Camera>();
        arCamera.transform.position = new Vector3(0, 6, -6);
        arCamera.transform.LookAt(Vector3.zero);
        // Hero.json is read a second time here. Each hero's tag names an image target, and that is
        // the name Program's show and hide commands look up.
        var heroes = JsonMapper.ToObject<List<Hero>>(File.ReadAllText(Path.Combine(resourcesRoot, "Json/Hero.json")));
        foreach (var hero in heroes)
        {
            var card = Child(targets.transform, hero.tag);
            // Content starts inactive, and TrackableBehaviour is added before MyTrackabler on the
            // same card.
            Child(card.transform, "Content").SetActive(false);
            card.AddComponent<TrackableBehaviour>();
            card.AddComponent<MyTrackabler>();
        }
        ar.AddComponent<AR_Modular>();

        var web = root("WebView");
        web.tag = "webview";
        web.AddComponent<UniWebView>();

        var audio = root("AudioControl");
        // The three sources named bg, common and common2 exist before AudioControl is added.
        foreach (var n in new[] { "bg", "common", "common2" }) Child(audio.transform, n).AddComponent<AudioSource>();
        audio.AddComponent<AudioControl>();

        var buffs = root("BufferEffects");
        var show = new RuntimeAnimatorController { name = "buff" };
        show.states.Add(new AnimatorState { name = "idle", length = 1, loop = true });
        // The show state lasts 1 and names idle as next. All twelve buff animators share this one
        // controller.
        show.states.Add(new AnimatorState { name = "show", length = 1, next = "idle" });
        for (int i = 0; i < 6; i++)
            foreach (var side in new[] { "left", "right" })
            {
                var anim = Child(buffs.transform, side + "_" + i).AddComponent<Animator>();
                anim.runtimeAnimatorController = show;
                BuffAnimators.Add(anim);
            }
        buffs.AddComponent<BufferEffects>();

        // These four script roots are created last, after every view they read.
        root("JsonDatas").AddComponent<JsonDatas>();
        root("CoolInitialization").AddComponent<CoolInitialization>();
        root("GameControler").AddComponent<GameControler>();
        root("Sample_Cool").AddComponent<Sample_Cool>();

        // Roots are handed over in creation order, from UIRoot_Horizontal through to Sample_Cool.
        EngineHost.LoadScene(roots.ToArray());
    }

    /// <summary>MainPager > MainPage > TopPanel, buffer panel, InfoPage, Container, as InitComponent reads them.</summary>
    static void BuildMainPager(GameObject pager)
    {
        pager.AddComponent<RectTransform>();
        var page = Ui<RectTransform>(pager.transform, "MainPage");
        // TopPanel sits 300 above the page. Inside it, TopBlock with Timer starts inactive, and
        // the two counters at x -200 and 200 start at "0".
        var top = Ui<Image>(page, "TopPanel", 0, 300).transform;
        var block = Ui<RectTransform>(top, "TopBlock");
        Ui<Text>(block, "Timer");
        block.gameObject.SetActive(false);
        Ui<TextMeshProUGUI>(top, "tmp_leftNum", -200).text = "0";
        Ui<TextMeshProUGUI>(top, "tmp_rightNum", 200).text = "0";

        var buffers = Ui<RectTransform>(page, "BufferPanel");
        // Gives six images per side, named like I_left_power. Index 0 sits at y 200 and index 5 at
        // y -200, with left at x -300 and right at x 300.
        string[] names = { "crossDomain", "power", "restriction", "doubleHealth", "doubledamage", "lockHP" };
        foreach (var side in new[] { "left", "right" })
        {
            var panel = Ui<RectTransform>(buffers, side);
            for (int i = 0; i < names.Length; i++)
                Ui<Image>(panel, "I_" + side + "_" + names[i], side == "left" ? -300 : 300, 200 - 80 * i);
        }

        var info = Ui<RectTransform>(page, "InfoPage");
        Ui<Image>(info, "page");
        Ui<Image>(info, "left", -500);
        Ui<Image>(info, "right", 500);
        // InfoPage, with its page, left and right images, starts hidden.
        info.gameObject.SetActive(false);

        // Container sits at (1250, -300) and holds four buttons in the order switch, 1v1, 5v5,
        // info. Each button gets an Image and a Text child showing its own name.
        var container = Ui<Image>(page, "Container", 1250, -300).transform;
        foreach (var n in new[] { "switch", "1v1", "5v5", "info" })
        {
            var btn = Ui<Button>(container, n);
            btn.gameObject.AddComponent<Image>();
            Ui<Text>(btn.transform, "Text").text = n;
        }
        // Only the first button, switch, is turned 180 degrees about z.
        container.GetChild(0).localEulerAngles = new Vector3(0, 0, 180);
        // MainPager is added last, with isInitOnAwake set, once the page tree it reads exists.
        pager.AddComponent<MainPager>().isInitOnAwake = true;
    }
}
