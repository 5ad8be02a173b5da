// The start: the host's part of the game. It loads the scene and prefabs the scripts expect, runs
// the player loop in frames of 1/30 s of game time and turns a player's typed commands into engine
// events (see README).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Vuforia;

public static class Program
{
    /// <summary>
    /// One frame of game time. Show, hide and tap each advance one frame, and wait turns its
    /// seconds into frames.
    /// </summary>
    const float Frame = 1 / 30f;
    /// <summary>
    /// Names of buff animators that entered show since the last screen command; Screen prints them
    /// and then empties the list.
    /// </summary>
    static readonly List<string> buffsPlayed = new List<string>();

    public static int Main(string[] args)
    {
        Console.OutputEncoding = Encoding.UTF8;
        // Invariant culture applies to every parse and format, so "0.5" reads as one half whatever
        // the machine's locale.
        CultureInfo.DefaultThreadCurrentCulture = CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        string url = "http://127.0.0.1:8000/update.html";
        string data = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "ARCardGame");
        // Arguments are read in pairs and a trailing lone argument is ignored. Any unknown flag
        // prints usage and exits with 2.
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            if (args[i] == "--url") url = args[i + 1];
            else if (args[i] == "--data") data = args[i + 1];
            else { Console.Error.WriteLine("usage: Example [--url VERSION_URL] [--data PERSISTENT_DIR]"); return 2; }
        }
        // The persistent folder is created before it is handed to the host.
        Directory.CreateDirectory(data);
        string baseDir = AppContext.BaseDirectory;
        string resources = Path.Combine(baseDir, "Resources");
        EngineHost.SetPaths(resources, Path.Combine(baseDir, "StreamingAssets"), data);
        GlobalVariable.URL = url;

        // Prefabs are registered before the scene is loaded, and Load fills BuffAnimators, which
        // the next loop needs.
        GameScene.RegisterPrefabs(resources);
        GameScene.Load(resources);
        foreach (var anim in GameScene.BuffAnimators)
        {
            // Copies the loop variable so each handler records its own animator's name when that
            // animator enters show.
            var a = anim;
            a.onStateEntered += state => { if (state == "show") buffsPlayed.Add(a.name); };
        }
        // One frame runs before any input, so the scene has stepped once before the first command.
        EngineHost.Step(Frame);

        string line;
        while ((line = Console.ReadLine()) != null)
        {
            // Lines are split on spaces, and blank lines or lines starting with # are skipped. A
            // failing command, such as show with too few words, prints "! " and its message, and
            // reading goes on.
            var parts = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0 || parts[0].StartsWith("#")) continue;
            try { Run(parts); }
            catch (Exception e) { Console.WriteLine("! " + e.Message); }
        }
        // When input ends, exceptions the host collected from scripts go to standard error, and
        // the exit code is still 0.
        foreach (var e in EngineHost.Exceptions) Console.Error.WriteLine("script exception: " + e);
        return 0;
    }

    static void Run(string[] c)
    {
        switch (c[0])
        {
            case "show":
                // show NAME X Z reports the card as tracked at (X, 0, Z); hide reports no pose at
                // the origin.
                Card(c[1]).HostReport(TrackableBehaviour.Status.TRACKED, new Vector3(Num(c[2]), 0, Num(c[3])));
                EngineHost.Step(Frame);
                break;
            case "hide":
                Card(c[1]).HostReport(TrackableBehaviour.Status.NO_POSE, Vector3.zero);
                EngineHost.Step(Frame);
                break;
            case "tap":
                // A leading slash is added when missing, so "MainPager/MainPage" is searched from
                // the scene roots.
                var t = GameObject.Find(c[1].StartsWith("/") ? c[1] : "/" + c[1]);
                if (t == null || !EngineHost.Tap(t)) Console.WriteLine("! nothing to tap at " + c[1]);
                EngineHost.Step(Frame);
                break;
            case "wait":
                // Seconds become whole frames by rounding: wait 1 runs 30 frames, and wait 0.01
                // runs none.
                int frames = (int)Math.Round(Num(c[1]) / Frame);
                for (int i = 0; i < frames; i++) EngineHost.Step(Frame);
                break;
            case "screen":
                Screen();
                break;
            default:
                Console.WriteLine("! unknown command " + c[0] + " (show, hide, tap, wait, screen)");
                break;
        }
    }

    static float Num(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

    static TrackableBehaviour Card(string name)
    {
        var t = GameObject.Find("/AR_Modular/ImageTargets/" + name);
        if (t == null) throw new Exception("no card " + name);
        return t.GetComponent<TrackableBehaviour>();
    }

    /// <summary>What a player sees and hears: visible texts and images, buff animations, sounds, the web page.</summary>
    static void Screen()
    {
        Console.WriteLine("== screen at " + UnityEngine.Time.time.ToString("F1", CultureInfo.InvariantCulture) + "s");
        foreach (var g in UnityEngine.Object.FindObjectsOfType<Graphic>())
        {
            // Graphics that are inactive, disabled or almost fully transparent (alpha under 0.01)
            // are skipped. Only Text, TMP text and Image are printed.
            if (!g.isActiveAndEnabled || g.color.a < 0.01f) continue;
            string what;
            // Newlines in Text are escaped so each graphic stays on one output line.
            if (g is Text) what = "text \"" + ((Text)g).text.Replace("\r", "").Replace("\n", "\\n") + "\"";
            else if (g is TMP_Text) what = "tmp \"" + ((TMP_Text)g).text + "\"";
            else if (g is Image) what = "image " + (((Image)g).sprite != null ? ((Image)g).sprite.name : "-");
            else continue;
            Console.WriteLine(PathOf(g.transform) + " " + what + " pos " + g.transform.localPosition + " scale " + Scale(g.transform.localScale));
        }
        // Tracked cards print their world position, and the one the AR controller holds as world
        // centre is marked.
        foreach (var card in UnityEngine.Object.FindObjectsOfType<TrackableBehaviour>())
            if (card.CurrentStatus == TrackableBehaviour.Status.TRACKED)
                Console.WriteLine("card " + card.name + " at " + card.transform.position
                    + (VuforiaARController.Instance.WorldCenter == card ? " world centre" : ""));
        foreach (var b in buffsPlayed) Console.WriteLine("buff " + b + " show");
        // Buff names and played clips are cleared after printing, so each screen lists only what
        // happened since the previous one.
        buffsPlayed.Clear();
        foreach (var src in UnityEngine.Object.FindObjectsOfType<AudioSource>())
        {
            foreach (var clip in src.playedClips) Console.WriteLine("sound " + src.name + " " + clip.name);
            src.playedClips.Clear();
        }
        foreach (var web in UnityEngine.Object.FindObjectsOfType<UniWebView>())
            if (!string.IsNullOrEmpty(web.shownUrl)) Console.WriteLine("webview " + web.shownUrl);
        Console.WriteLine("== end");
    }

    static string Scale(Vector3 s)
    {
        // Prints two decimals in invariant culture, for example (1.00, 0.50, 1.00).
        return string.Format(CultureInfo.InvariantCulture, "({0:F2}, {1:F2}, {2:F2})", s.x, s.y, s.z);
    }

    static string PathOf(Transform t)
    {
        string p = t.name;
        // Walks up to the root, putting each parent's name in front, for example
        // "/MainPager/MainPage/TopPanel".
        for (var x = t.parent; x != null; x = x.parent) p = x.name + "/" + p;
        return "/" + p;
    }
}
