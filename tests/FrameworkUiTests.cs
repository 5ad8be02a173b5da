/*
 * Tests the UI and rendering components in a test engine. Each test builds fresh objects with
 * unique names, changes a setting and reads back the resulting mesh vertices, colours, events or
 * renderer state. Text meshes are read as streams of 6 vertices per visible glyph (two triangles),
 * so glyph n owns vertices 6n to 6n+5. Expected values are mostly derived from the unmodified mesh
 * or from the text's own bounds rather than fixed coordinates. Objects that keep acting after a
 * test are destroyed through Fw.Destroy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Framework;

[Collection("Engine")]
public class FrameworkUiTests
{
    static readonly Color Red = new Color(1, 0, 0, 1), Blue = new Color(0, 0, 1, 1);

    public FrameworkUiTests() { TestEngine.EnsurePaths(); Time.timeScale = 1; }

    /// <summary>
    /// A fixed font size keeps glyph geometry and line heights stable; the spacing and height
    /// checks below depend on size 20.
    /// </summary>
    static Text NewText(string text)
    {
        var t = new GameObject(Fw.U("text")).AddComponent<Text>();
        t.fontSize = 20;
        t.text = text;
        return t;
    }

    static void Same(Color expected, Color actual, string where) =>
        Assert.True(expected == actual, where + ": " + expected + " != " + actual);

    [Fact]
    public void LetterSpacingShiftsLettersPerAlignment()
    {
        var text = NewText("abc\nde");
        var spacing = text.gameObject.AddComponent<LetterSpacing>();
        // The unspaced x positions are read before spacing is set, so every expected value is an
        // offset from them.
        float[] plain = text.meshVertices.Select(v => v.position.x).ToArray();
        spacing.spacing = 10;
        // Offsets are per glyph (vertex index / 6) and step by 2 between letters. Left alignment
        // pins the first letter, right alignment pins the last, and centre alignment pins the
        // middle letter, so the two-letter line splits into -1 and +1.
        var cases = new Dictionary<TextAnchor, float[]>
        {
            { TextAnchor.MiddleLeft, new float[] { 0, 2, 4, 0, 2 } },
            { TextAnchor.UpperCenter, new float[] { -2, 0, 2, -1, 1 } },
            { TextAnchor.LowerRight, new float[] { -4, -2, 0, -2, 0 } },
        };
        foreach (var c in cases)
        {
            text.alignment = c.Key;
            // "abc\nde" yields 30 vertices for 5 glyphs: the newline adds no quad.
            Assert.Equal(30, text.meshVertices.Count);
            for (int v = 0; v < 30; v++)
                Assert.Equal(plain[v] + c.Value[v / 6], text.meshVertices[v].position.x, 3);
        }

        // On an Image, which is not text, LetterSpacing leaves every vertex where it was.
        var image = new GameObject(Fw.U("image")).AddComponent<Image>();
        var before = image.meshVertices.Select(v => v.position).ToList();
        image.gameObject.AddComponent<LetterSpacing>().spacing = 10;
        Assert.Equal(before, image.meshVertices.Select(v => v.position));
    }

    [Fact]
    public void GradientColoursTheWholeTextOrEachGlyphByDirection()
    {
        var text = NewText("ab");
        // The half-transparent base colour multiplies every gradient colour, which is why the
        // expected values below include text.color.
        text.color = new Color(1, 1, 1, 0.5f);
        var gradient = text.gameObject.AddComponent<C_Gradient>();
        var verts = text.meshVertices;
        float top = verts.Max(v => v.position.y), bottom = verts.Min(v => v.position.y);
        float left = verts.Min(v => v.position.x), right = verts.Max(v => v.position.x);
        // These checks run in the default mode, where t spans the whole text. For example, a
        // vertex at the top gets t 0 (pure red) and one at the bottom gets t 1 (pure blue). The
        // diagonal is expected to follow the vertical formula here.
        foreach (var dir in new[] { GradientDir.Vertical, GradientDir.Horizontal, GradientDir.DiagonalLeftToRight })
        {
            gradient.SetBaseInfo(Red, Blue, dir);
            // SetBaseInfo alone does not rebuild the mesh; dirtying the vertices makes the new
            // colours appear.
            text.SetVerticesDirty();
            Assert.Equal(12, text.meshVertices.Count);
            for (int i = 0; i < 12; i++)
            {
                var p = text.meshVertices[i].position;
                float t = dir == GradientDir.Horizontal ? (p.x - left) / (right - left) : (top - p.y) / (top - bottom);
                Same(text.color * Color.Lerp(Red, Blue, t), text.meshVertices[i].color, dir + " vertex " + i);
            }
        }
        Assert.Equal(GradientDir.Vertical, gradient.gradientDir);

        // Per quad, by stream index of a glyph (top-left, top-right, bottom-right twice, bottom-left,
        // top-left): 1 the start colour, 2 the end colour, m the blend.
        text.color = Color.white;
        // Local mode colours each glyph's quad on its own, and a white base colour leaves the
        // colours unscaled.
        gradient.gradientMode = GradientMode.Local;
        var cases = new Dictionary<GradientDir, string>
        {
            { GradientDir.Vertical, "112221" },
            { GradientDir.Horizontal, "122211" },
            { GradientDir.DiagonalLeftToRight, "1m22m1" },
            { GradientDir.DiagonalRightToLeft, "2m11m2" },
        };
        foreach (var c in cases)
        {
            gradient.SetBaseInfo(Red, Blue, c.Key);
            text.SetVerticesDirty();
            // The corner blend is Lerp 0.6 toward the end colour for left-to-right and 0.4 for
            // right-to-left.
            Color mix = Color.Lerp(Red, Blue, c.Key == GradientDir.DiagonalLeftToRight ? 0.6f : 0.4f);
            for (int i = 0; i < 12; i++)
            {
                char k = c.Value[i % 6];
                Same(k == '1' ? Red : k == '2' ? Blue : mix, text.meshVertices[i].color, c.Key + " vertex " + i);
            }
        }
    }

    [Fact]
    public void EventTriggerCallsTheCallbacksOfATappedObject()
    {
        var go = new GameObject(Fw.U("button"));
        var log = new List<string>();
        // The first registration adds the trigger component, and later ones reuse it.
        C_EventTrigger.Add_PointEvent(go, C_TriggerType_Point.PointerDown, d => log.Add("down"));
        C_EventTrigger.Add_PointEvent(go, C_TriggerType_Point.PointerClick, d => log.Add("click"));
        C_EventTrigger.Add_PointEvent(go, C_TriggerType_Point.PointerClick, d => log.Add("click2"));
        Assert.True(EngineHost.Tap(go));
        // Tap delivers down and then click, and the two click callbacks run in the order they were
        // added.
        Assert.Equal("down click click2", Fw.J(log));
        Assert.Single(go.GetComponents<C_EventTrigger>());
    }

    [Fact]
    public void EventTriggerBaseAndAxisEventsReachOnlyTheirEntries()
    {
        var go = new GameObject(Fw.U("field"));
        BaseEventData submitted = null;
        AxisEventData moved = null;
        int pointer = 0;
        C_EventTrigger.Add_BaseEvent(go, C_TriggerType_Base.Submit, d => submitted = d);
        C_EventTrigger.Add_AxisEvent(go, C_TriggerType_Axis.Move, d => moved = d);
        C_EventTrigger.Add_PointEvent(go, C_TriggerType_Point.Drag, d => pointer++);
        var trigger = go.GetComponent<C_EventTrigger>();
        var data = new BaseEventData();
        // Cancel and Select have no entries, so these calls must leave the callbacks untouched.
        trigger.OnCancel(data);
        trigger.OnSelect(data);
        Assert.Null(submitted);
        trigger.OnSubmit(data);
        // The same data object reaches the submit callback.
        Assert.Same(data, submitted);
        var axis = new AxisEventData { moveVector = new Vector2(1, 0) };
        trigger.OnMove(axis);
        Assert.Same(axis, moved);
        // Only the Drag entry counts, so BeginDrag adds nothing and the counter ends at 1.
        trigger.OnBeginDrag(new PointerEventData());
        trigger.OnDrag(new PointerEventData());
        Assert.Equal(1, pointer);
    }

    [Fact]
    public void CTextReportsEachChangeOfItsHeight()
    {
        var go = new GameObject(Fw.U("ctext"));
        var text = go.AddComponent<CText>();
        // The size fitter makes the height follow the text, which is the height the callback
        // reports.
        go.AddComponent<ContentSizeFitter>();
        text.fontSize = 20;
        var changes = new List<float>();
        text.actionTextHeightChange = h => changes.Add(h);
        text.text = "a\nb";
        text.text = "c\nd";
        text.alignment = TextAnchor.MiddleCenter;
        text.text = "x";
        // The reports are height differences at font size 20: +20 for one line to two lines,
        // nothing for same-height text or an alignment change, and -20 for the return to one line.
        Assert.Equal(new[] { 20f, -20f }, changes);
    }

    /// <summary>
    /// Each renderer is a child named after its type, carries a material whose shader has the given
    /// name, and starts disabled so the test can see SetRenderers turn it on.
    /// </summary>
    static T Rend<T>(GameObject root, string shader) where T : Renderer
    {
        var r = Fw.Kid(root, typeof(T).Name).AddComponent<T>();
        r.sharedMaterials = new[] { new Material(new Shader { name = shader }) };
        r.enabled = false;
        return r;
    }

    [Fact]
    public void ShaderMounterSwapsShadersPreloadedFirstThenSystemElseFallbackPerRendererType()
    {
        Shader toon = new Shader { name = "Custom/Toon" }, standard = new Shader { name = "Standard" };
        var mounter = ShaderMounter.Instance;
        mounter.PreLoadShaders(new[] { toon, standard });
        var root = new GameObject(Fw.U("model"));
        var mesh = Rend<MeshRenderer>(root, "Missing/A");
        var skin = Rend<SkinnedMeshRenderer>(root, "Unlit/Color");
        var particles = Rend<ParticleSystemRenderer>(root, "Custom/Toon");
        var trail = Rend<TrailRenderer>(root, "Standard");
        // The flags of this call select the mesh and skinned renderers: they get swapped shaders
        // and are switched on, while the particle and trail renderers are left unchanged.
        mounter.SetRenderers(root, true, true, true, false, false);
        Assert.True(mesh.enabled && skin.enabled);
        Assert.False(particles.enabled || trail.enabled);
        // An unknown shader name falls back to the preloaded toon shader, on the instance
        // materials only; sharedMaterials keeps the original.
        Assert.Same(toon, mesh.materials[0].shader);
        Assert.Equal("Missing/A", mesh.sharedMaterials[0].shader.name);
        // A name that was not preloaded is resolved through Shader.Find.
        Assert.Same(Shader.Find("Unlit/Color"), skin.materials[0].shader);
        // The particle shader is only named Custom/Toon; it is not yet the preloaded object.
        Assert.NotSame(toon, particles.materials[0].shader);

        // This call swaps the particle and trail shaders to the preloaded ones by name but leaves
        // both renderers disabled.
        mounter.SetRenderers(root, false, false, false, true, true);
        Assert.False(particles.enabled || trail.enabled);
        Assert.Same(toon, particles.materials[0].shader);
        Assert.Same(standard, trail.materials[0].shader);
        // Asking for Unity's error shader returns the same fallback.
        Assert.Same(toon, mounter._GetShaderWithName("Hidden/InternalErrorShader"));

        var any = Rend<MeshRenderer>(new GameObject(Fw.U("other")), "Missing/B");
        // SetRenderer on an unrelated root enables and swaps that hierarchy's renderers with the
        // same rules.
        mounter.SetRenderer(any.transform.parent.gameObject, true);
        Assert.True(any.enabled);
        Assert.Same(toon, any.materials[0].shader);
    }

    [Fact]
    public void ParticleAndAnimationPlayLoopedOnceAndStop()
    {
        var root = new GameObject(Fw.U("effect"));
        var both = root.AddComponent<ParticleAndAnimation>();
        var p1 = Fw.Particles(root, 1);
        var child = Fw.Kid(root, "spark");
        var p2 = Fw.Particles(child, 1);
        var anim = child.AddComponent<Animation>();
        // PlayLoop reaches the particle systems on the root and on the child, plus the child's
        // Animation.
        both.PlayLoop();
        // After 3 s, past the 1 s duration, looping keeps everything playing.
        TestEngine.Run(3);
        Assert.True(p1.isPlaying && p2.isPlaying && p1.main.loop && p2.main.loop);
        Assert.True(anim.isPlaying);
        Assert.Equal(WrapMode.Loop, anim.wrapMode);
        both.PlayOnce();
        Assert.Equal(WrapMode.Once, anim.wrapMode);
        TestEngine.Run(0.5f);
        // After PlayOnce the systems run one more cycle: still playing at 0.5 s and stopped by 1.5
        // s.
        Assert.True(p1.isPlaying && p2.isPlaying);
        TestEngine.Run(1);
        Assert.False(p1.isPlaying || p2.isPlaying);
        both.PlayLoop();
        both.StopPlay();
        Assert.False(p1.isPlaying || p2.isPlaying || anim.isPlaying);
        // StopPlay stops everything and also clears the loop flags.
        Assert.False(p1.main.loop || p2.main.loop);
        Fw.Destroy(root);
    }

    /// <summary>
    /// Compares rotations by where they send forward and up, because q and -q are the same rotation
    /// with different components.
    /// </summary>
    static void SameRotation(Quaternion a, Quaternion b)
    {
        Fw.Near(a * Vector3.forward, b * Vector3.forward);
        Fw.Near(a * Vector3.up, b * Vector3.up);
    }

    [Fact]
    public void Face2ViewTurnsWithTheMainCameraOrItsGivenView()
    {
        // Reuses the scene's main camera or creates one tagged MainCamera so that Camera.main
        // finds it.
        var cam = Camera.main ?? new GameObject(Fw.U("camera")) { tag = "MainCamera" }.AddComponent<Camera>();
        var face = new GameObject(Fw.U("face")).AddComponent<Face2View>();
        cam.transform.rotation = Quaternion.Euler(10, 20, 0);
        // One frame lets the component copy the camera's rotation.
        EngineHost.Step(TestEngine.Frame);
        SameRotation(cam.transform.rotation, face.transform.rotation);

        var view = new GameObject(Fw.U("view")).transform;
        view.rotation = Quaternion.Euler(0, 90, 0);
        var host = new GameObject(Fw.U("face2"));
        // Unity delays Awake and OnEnable on an inactive object, so the view is assigned before
        // the component first runs.
        host.SetActive(false);
        host.AddComponent<Face2View>().transformCameraView = view;
        host.SetActive(true);
        EngineHost.Step(TestEngine.Frame);
        // With a view set, the object follows that view's rotation, not the camera's.
        SameRotation(view.rotation, host.transform.rotation);
        Fw.Destroy(face.gameObject, host, view.gameObject);
    }

    [Fact]
    public void WebViewShowsAStreamingAssetsPageByItsUrl()
    {
        // The URL points at the sprite list file under streaming assets, which contains btn_ok, so
        // fetching it proves the URL resolves.
        string url = UniWebViewHelper.streamingAssetURLForPath("ABS/sprites/uis");
        var www = new WWW(url);
        Assert.True(TestEngine.RunUntil(() => www.isDone, 1));
        Assert.Null(www.error);
        Assert.Contains("btn_ok", www.text);

        var web = new GameObject(Fw.U("web")).AddComponent<UniWebView>();
        web.url = url;
        web.Load();
        web.Show();
        // The web view reports the URL it shows, which must be the one it was given.
        Assert.Equal(url, web.shownUrl);
        Fw.Destroy(web.gameObject);
    }
}
