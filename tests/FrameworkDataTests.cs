/*
 * Tests the framework's data helpers and transform extensions: C_PlayerPrefs storage and key
 * rules, Func_FileHelper file listing, repeat-name lookup, path cutting and text I/O,
 * Func_DataTypeTranser number parsing, ColorHelper colour differences, and the transform and child
 * extension methods. The test classes that touch engine state join the "Engine" collection and
 * call TestEngine.EnsurePaths in their constructors. FrameworkFileTests works in a temporary
 * folder of six files that is built for each test and deleted in Dispose.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Framework;

[Collection("Engine")]
public class FrameworkPrefsTests
{
    /// <summary>
    /// Sets the engine paths so C_PlayerPrefs writes under TestEngine.Persistent.
    /// </summary>
    public FrameworkPrefsTests() { TestEngine.EnsurePaths(); }

    [Fact]
    public void PlayerPrefsKeepStringsAndObjectsInPersistentData()
    {
        var prefs = C_PlayerPrefs.Instance;
        string key = Fw.U("page"), okey = Fw.U("obj");
        // The shorter second value must replace the longer first one entirely, and the value is
        // kept as a file named after the key in cache_playerprefs.
        prefs.SetString(key, "第三页 and a longer text");
        prefs.SetString(key, "3");
        Assert.Equal("3", prefs.GetString(key));
        Assert.True(File.Exists(Path.Combine(TestEngine.Persistent, "cache_playerprefs", key)));
        // An unset key reads as an empty string rather than throwing.
        Assert.Equal("", prefs.GetString(Fw.U("unset")));
        // Objects round-trip through SetTObject and GetTObject, here a dictionary holding an int
        // array.
        prefs.SetTObject(okey, new Dictionary<string, int[]> { ["orc"] = new[] { 1, 2 } });
        Assert.Equal(new[] { 1, 2 }, prefs.GetTObject<Dictionary<string, int[]>>(okey)["orc"]);
    }

    [Fact]
    public void PlayerPrefsRefuseKeysWithIllegalCharacters()
    {
        var prefs = C_PlayerPrefs.Instance;
        // Each of / \ : * ? " < > | and comma makes both set and get throw, while letters, digits,
        // - _ + and . are accepted.
        foreach (string bad in new[] { "a/b", "a\\b", "c:d", "x*", "q?", "\"q\"", "<a>", "a|b", "a,b" })
        {
            Assert.Throws<Exception>(() => prefs.SetString(bad, "v"));
            Assert.Throws<Exception>(() => prefs.GetString(bad));
        }
        Assert.Throws<Exception>(() => prefs.SetTObject("a/b", 1));
        Assert.Throws<Exception>(() => prefs.GetTObject<int>("a:b"));
        prefs.SetString("ok-key_1+2.v", "fine");
        Assert.Equal("fine", prefs.GetString("ok-key_1+2.v"));
    }
}

public class FrameworkFileTests : IDisposable
{
    readonly string root = Path.Combine(Path.GetTempPath(), Fw.U("fwfiles"));

    public FrameworkFileTests()
    {
        // Three top-level files, a sub folder that repeats the name b.png, and a skipme folder for
        // the folder filter.
        foreach (var f in new[] { "a.txt", "b.png", "c.meta", "sub/d.txt", "sub/b.png", "skipme/e.txt" })
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(root, f)));
            File.WriteAllText(Path.Combine(root, f), f);
        }
    }

    public void Dispose() => Directory.Delete(root, true);

    /// <summary>
    /// Relative, ordinally sorted names, so the asserts do not depend on the order of the listing.
    /// </summary>
    string[] Rel(List<string> files) =>
        files.Select(f => Path.GetRelativePath(root, f)).OrderBy(f => f, StringComparer.Ordinal).ToArray();

    [Fact]
    public void FilesAreListedWithExtensionAndFolderFilters()
    {
        List<string> top = new List<string>(), wanted = new List<string>(), rest = new List<string>();
        // With no more arguments only the top folder is listed.
        Func_FileHelper.GetAllFiles(root, top);
        Assert.Equal(new[] { "a.txt", "b.png", "c.meta" }, Rel(top));
        // Recursive with the include filter "txt|png"; the folder filter "SKIPME" still drops
        // skipme, so the folder match ignores case.
        Func_FileHelper.GetAllFiles(root, wanted, true, "txt|png", "", "SKIPME");
        Assert.Equal(new[] { "a.txt", "b.png", "sub/b.png", "sub/d.txt" }, Rel(wanted));
        // The exclude filter "meta|TXT" drops the .meta and .txt files, so the extension match
        // also ignores case.
        Func_FileHelper.GetAllFiles(root, rest, true, "", "meta|TXT");
        Assert.Equal(new[] { "b.png", "sub/b.png" }, Rel(rest));
        // Results are appended to the list, so its 2 entries plus 3 top-level files make 5.
        Func_FileHelper.GetAllFiles(root, rest);
        Assert.Equal(5, rest.Count);
    }

    [Fact]
    public void RepeatedFileNamesKeepTheFirstUnderItsNameAndTheOthersUnderUniqueKeys()
    {
        var lst = new List<string> { "stale" };
        // "stale" is gone afterwards: the list holds exactly the two png paths. The first b.png
        // keeps its bare name as key and the other is keyed by the first's full path plus a dot
        // and a suffix.
        var rep = Func_FileHelper.GetRepeatFiles(root, lst, "png", "");
        string first = Path.Combine(root, "b.png");
        Assert.Equal(2, lst.Count);
        Assert.Equal(2, rep.Count);
        Assert.Equal(first, rep["b.png"]);
        var other = rep.Single(p => p.Key != "b.png");
        Assert.StartsWith(first + ".", other.Key);
        Assert.Equal(Path.Combine(root, "sub", "b.png"), other.Value);
        // No txt name repeats, so the result is empty.
        Assert.Empty(Func_FileHelper.GetRepeatFiles(root, lst, "txt", ""));
    }

    [Fact]
    public void PathsAreCutToTheRelativeTopAndToAssets()
    {
        // The path is cut from "Assets" on; a path without it throws.
        Assert.Equal("Assets/Tex/a.png", Func_FileHelper.GetRelativePath("/p/Proj/Assets/Tex/a.png", "Assets"));
        Assert.ThrowsAny<ArgumentOutOfRangeException>(() => Func_FileHelper.GetRelativePath("/p/x.png", "Assets"));
        // The cut happens at the first "Assets", so a nested Assets folder stays; paths already
        // starting with Assets or lacking it come back unchanged.
        Assert.Equal("Assets/Tex/Assets/a.png", Func_FileHelper.DealFilePath2Assets("C:/Proj/Assets/Tex/Assets/a.png"));
        Assert.Equal("Assets/Tex/a.png", Func_FileHelper.DealFilePath2Assets("Assets/Tex/a.png"));
        Assert.Equal("/p/x.png", Func_FileHelper.DealFilePath2Assets("/p/x.png"));
    }

    [Fact]
    public void TextIsWrittenAndReadBackAndExtensionsChecked()
    {
        string file = Path.Combine(root, "note.txt"), missing = file + ".missing";
        // 0 on success; -1 when the folder is missing, which is not created; a missing file reads
        // as "".
        Assert.Equal(0, Func_FileHelper.WrittingText2File(file, "héllo\n世界"));
        Assert.Equal("héllo\n世界", Func_FileHelper.ReadingTextFromFile(file));
        Assert.Equal(-1, Func_FileHelper.WrittingText2File(Path.Combine(root, "no", "dir", "x.txt"), "x"));
        Assert.Equal("", Func_FileHelper.ReadingTextFromFile(missing));
        Assert.True(Func_FileHelper.CheckIsExist(file) && !Func_FileHelper.CheckIsExist(missing));
        Assert.True(Func_FileHelper.IsDirectoryAndExists(root) && !Func_FileHelper.IsDirectoryAndExists(file));
        // The extension must include the dot and match case.
        Assert.True(Func_FileHelper.CheckExtension("a/b.PNG", ".PNG"));
        Assert.False(Func_FileHelper.CheckExtension("a/b.png", ".PNG"));
        Assert.False(Func_FileHelper.CheckExtension("a/b.png", "png"));
    }

    [Fact]
    public void StringsConvertToNumbersStrictOrForced()
    {
        // Invariant culture so "2.5" and "0.25" parse with a dot whatever the machine's culture.
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        Assert.Equal(42, Func_DataTypeTranser.str_2_int("42"));
        Assert.Throws<ArgumentNullException>(() => Func_DataTypeTranser.str_2_int(null));
        // The true flag turns null into 0 but still throws on malformed text such as "4x".
        Assert.Equal(0, Func_DataTypeTranser.str_2_int(null, true));
        Assert.Throws<FormatException>(() => Func_DataTypeTranser.str_2_int("4x", true));
        Assert.Equal(2.5f, Func_DataTypeTranser.str_2_float("2.5"));
        Assert.Equal(0.25, Func_DataTypeTranser.str_2_double("0.25"));
        Assert.Throws<FormatException>(() => Func_DataTypeTranser.str_2_double("x", true));
    }

    [Fact]
    public void ColourDifferencesAreSquaredPerChannel()
    {
        // Channel differences (0.3, 0, -0.5, 1) square to 0.09, 0, 0.25 and 1; the single value
        // sums only RGB to 0.34, so alpha alone changes nothing, while the weighted form returns
        // all four.
        Color a = new Color(0.5f, 1f, 0f, 1f), b = new Color(0.2f, 1f, 0.5f, 0f);
        Assert.Equal(0.34f, ColorHelper.CalcColorDifference(a, b), 5);
        Assert.Equal(0f, ColorHelper.CalcColorDifference(a, new Color(0.5f, 1f, 0f, 0.2f)));
        var q = ColorHelper.CalcColorDifference4Weight(a, b);
        Assert.Equal(new[] { 0.09f, 0f, 0.25f, 1f }, new[] { q.x, q.y, q.z, q.w }.Select(v => (float)Math.Round(v, 5)));
    }
}

[Collection("Engine")]
public class FrameworkTransformTests
{
    public FrameworkTransformTests() { TestEngine.EnsurePaths(); }

    [Fact]
    public void TransformSettersPlaceOneAxisOrTheWholePose()
    {
        var parent = new GameObject(Fw.U("p")).transform;
        // A moved, scaled and rotated parent shows that the setters write local values.
        parent.position = new Vector3(10, 0, 0);
        parent.localScale = Vector3.one * 2;
        parent.localEulerAngles = new Vector3(0, 90, 0);
        var t = new GameObject(Fw.U("t")).transform;
        t._SetTransformInfo(parent, new Vector3(1, 2, 3), new Vector3(3, 3, 3), new Vector3(0, 45, 0));
        Assert.Same(parent, t.parent);
        Fw.Near(new Vector3(1, 2, 3), t.localPosition);
        Fw.Near(new Vector3(3, 3, 3), t.localScale);
        Fw.Near(new Vector3(0, 45, 0), t.localEulerAngles);
        // A null parent keeps the current one, and each scalar sets all three axes.
        t._SetTransformInfo(null, 2, 3, 5);
        Assert.Same(parent, t.parent);
        Fw.Near(Vector3.one * 2, t.localPosition);
        Fw.Near(Vector3.one * 3, t.localScale);
        Fw.Near(Vector3.one * 5, t.localEulerAngles);

        // Each call sets one world axis and leaves the other two, giving (7, -1, 4) after three
        // calls.
        t._SetPositionX(7);
        t._SetPositionY(-1);
        t._SetPositionZ(4);
        Fw.Near(new Vector3(7, -1, 4), t.position);
        t._SetLocalPositionX(5);
        t._SetLocalPositionY(6);
        t._SetLocalPositionZ(8);
        Fw.Near(new Vector3(5, 6, 8), t.localPosition);
        var v = new Vector3(1, 2, 3);
        // The named axes are kept and the third becomes 0.
        Fw.Near(new Vector3(1, 2, 0), v._GetNewVector3WithXY());
        Fw.Near(new Vector3(1, 0, 3), v._GetNewVector3WithXZ());
        Fw.Near(new Vector3(0, 2, 3), v._GetNewVector3WithYZ());
    }

    [Fact]
    public void ChildrenAreFoundDepthFirstSwitchedAndDestroyed()
    {
        var root = new GameObject(Fw.U("root"));
        var a = Fw.Kid(root, "A");
        var ax = Fw.Kid(a, "X");
        var deep = Fw.Kid(ax, "deep");
        var b = Fw.Kid(root, "B");
        Fw.Kid(b, "X");
        deep.SetActive(false);
        // A's X is returned before B's X, the root matches its own name, and an inactive object is
        // still found.
        Assert.Same(ax.transform, root.transform._FindFirstChildWithName("X"));
        Assert.Same(root.transform, root.transform._FindFirstChildWithName(root.name));
        Assert.Same(deep.transform, root.transform._FindFirstChildWithName("deep"));
        Assert.Null(root.transform._FindFirstChildWithName("none"));
        // Only direct children switch: A's X stays active when A is turned off, and deep stays off
        // when they are turned back on.
        root.transform._SwitchActiveAllChilds(false);
        Assert.False(a.activeSelf || b.activeSelf);
        Assert.True(ax.activeSelf);
        root.transform._SwitchActiveAllChilds(true);
        Assert.True(a.activeSelf && b.activeSelf);
        Assert.False(deep.activeSelf);
        root.transform._DestoryAllChilds();
        // Destruction waits for the frame to end, so both children remain until the step; after it
        // deep compares equal to null while root survives.
        Assert.Equal(2, root.transform.childCount);
        EngineHost.Step(TestEngine.Frame);
        Assert.Equal(0, root.transform.childCount);
        Assert.True(deep == null && root != null);
    }
}
