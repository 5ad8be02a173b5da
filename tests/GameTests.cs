/*
 * Plays the example game end to end: each run starts Example.dll as its own dotnet process and
 * feeds it a script of commands separated by semicolons (show, hide, tap, wait, screen). Standard
 * output is split into one snapshot per "screen" command, and assertions look up lines by object
 * path, reading counters, positions, texts, sounds and hit-point bar scales. The version check is
 * pointed at an unreachable loopback address by default, or at a local HTTP listener that serves a
 * fixed reply. Each run gets a fresh data folder unless a test passes one in to carry saved state
 * into a second run.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

/// <summary>The game's jobs, each run as a player would: the start (example/) as a process of its own with a script of commands.</summary>
public class GameTests
{
    /// <summary>
    /// Object paths in the snapshots: the tip buttons' canvas and the mode menu's container.
    /// </summary>
    const string Buttons = "/UIRoot_Horizontal/CanvasTips/";
    const string Container = "/MainPager/MainPage/Container/";
    /// <summary>
    /// Nothing is expected to answer on loopback port 9, so by default the version check fails and
    /// shows its failure tip.
    /// </summary>
    const string Unreachable = "http://127.0.0.1:9/update.html";

    /// <summary>Runs the start with the commands and returns its screens, in order.</summary>
    static string[] Play(string commands, string url = Unreachable, string data = null)
    {
        // A new temporary folder per run keeps saved state, such as the remembered info page, from
        // leaking between runs.
        data = data ?? Directory.CreateTempSubdirectory("game").FullName;
        var psi = new ProcessStartInfo("dotnet")
        {
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
            RedirectStandardError = true,
            StandardOutputEncoding = Encoding.UTF8,
        };
        foreach (var a in new[] { Path.Combine(AppContext.BaseDirectory, "Example.dll"), "--url", url, "--data", data })
            psi.ArgumentList.Add(a);
        using (var p = Process.Start(psi))
        {
            // Draining standard error asynchronously keeps the child from blocking on a full error
            // pipe while standard output is read.
            p.StandardError.ReadToEndAsync();
            // Semicolons become one command per line, and closing the input marks the end of the
            // script.
            p.StandardInput.Write(commands.Replace(";", "\n") + "\n");
            p.StandardInput.Close();
            string output = p.StandardOutput.ReadToEnd();
            // Two minutes of real time at most for the run.
            Assert.True(p.WaitForExit(120000));
            // Any output line that starts with "!" fails the run; the added leading newline also
            // catches a "!" on the first line.
            Assert.DoesNotContain("\n!", "\n" + output);
            // Text before the first marker is dropped, so index 0 is the first "screen" command.
            return output.Split("== screen").Skip(1).ToArray();
        }
    }

    /// <summary>Serves body as every page on a loopback port while the game runs.</summary>
    static T WithServer<T>(string body, Func<string, T> run)
    {
        // Binding port 0 lets the OS pick a free port, which is noted and released for the HTTP
        // listener.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        using (var http = new HttpListener())
        {
            http.Prefixes.Add("http://127.0.0.1:" + port + "/");
            http.Start();
            // Answers every request with the same body until the listener is disposed; GetContext
            // then throws and the empty catch ends the thread.
            var serving = new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        var ctx = http.GetContext();
                        var bytes = Encoding.UTF8.GetBytes(body);
                        ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
                        ctx.Response.Close();
                    }
                }
                catch (Exception) { }
            });
            // As a background thread, it cannot keep the test process alive.
            serving.IsBackground = true;
            serving.Start();
            // run is called inside the using block, so the listener serves for the whole game run.
            return run("http://127.0.0.1:" + port + "/update.html");
        }
    }

    static string Line(string screen, string path)
    {
        // The trailing space makes a path match only its own line and not its children's, and a
        // missing line yields "" so Contains fails with a readable message.
        return screen.Split('\n').FirstOrDefault(l => l.StartsWith(path + " ")) ?? "";
    }

    static float ScaleX(string screen, string hero)
    {
        // Reads the x scale of a hero's HP bar and returns -1 when the line is missing, as it is
        // for a hidden hero. The invariant culture parses the '.' decimal.
        var m = Regex.Match(Line(screen, "/AR_Modular/ImageTargets/" + hero + "/Content/" + hero + "/AttachModel/HpBar/HpValue"), @"scale \(([0-9.]+)");
        return m.Success ? float.Parse(m.Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture) : -1;
    }

    /// <summary>
    /// For example, Frames(3) appends three pairs of a 0.1 s wait and a snapshot; the leading ';'
    /// joins it to the preceding command.
    /// </summary>
    static string Frames(int count) { return string.Concat(Enumerable.Repeat(";wait 0.1;screen", count)); }

    static string Buff(string side, string name) { return "/MainPager/MainPage/BufferPanel/" + side + "/I_" + side + "_" + name; }

    [Fact]
    public void Start_LoadsTheMainPage()
    {
        var s = Play("screen")[0];
        // At start, both counters read 0, the buff icons sit at their resting positions, the menu
        // container is off screen at 1250, and no info page exists.
        Assert.Contains("tmp \"0\" pos (-200.0", Line(s, "/MainPager/MainPage/TopPanel/tmp_leftNum"));
        Assert.Contains("pos (-300.0, 200.0", Line(s, Buff("left", "crossDomain")));
        Assert.Contains("pos (300.0, -200.0", Line(s, Buff("right", "lockHP")));
        Assert.Contains("pos (1250.0", Line(s, "/MainPager/MainPage/Container"));
        Assert.DoesNotContain("/MainPager/MainPage/InfoPage", s);
    }

    [Fact]
    public void VersionCheck_NewerVersion_PromptsAndOpensTheAndroidLink()
    {
        // The served reply is version;Android link;iOS link, and 1.3 against the running 1.2
        // raises the update prompt.
        var s = WithServer("1.3;http://127.0.0.1/android;http://127.0.0.1/ios", url =>
            Play("screen;tap " + Buttons + "PanelResultModular/Panel/BtnApply;screen", url));
        Assert.Contains("Android当前版本:1.2  检测到新版本:1.3", s[0]);
        Assert.Contains("text \"前往更新\"", s[0]);
        Assert.Contains("text \"继续玩\"", s[0]);
        // Apply opens the Android link in the web view and closes the prompt.
        Assert.Contains("webview http://127.0.0.1/android", s[1]);
        Assert.DoesNotContain("前往更新", s[1]);
    }

    [Fact]
    public void VersionCheck_SameVersionSaysNothing_LaterClosesWithoutLink_FailureSaysSo()
    {
        // An equal version shows no tip canvas at all.
        var same = WithServer("1.2;http://127.0.0.1/android;ios", url => Play("screen", url));
        Assert.DoesNotContain("CanvasTips", same[0]);
        var later = WithServer("2.0;http://127.0.0.1/android;ios", url =>
            Play("tap " + Buttons + "PanelResultModular/Panel/BtnCancel;screen", url));
        Assert.DoesNotContain("CanvasTips", later[0]);
        Assert.DoesNotContain("webview", later[0]);
        // With the unreachable default URL, the failure tip appears and BtnKnow closes it.
        var failed = Play("screen;tap " + Buttons + "PanelKonwModular/Panel/BtnKnow;screen");
        Assert.Contains("链接服务器失败.请检查您的网络...", failed[0]);
        Assert.DoesNotContain("CanvasTips", failed[1]);
    }

    [Fact]
    public void Cards_ShowPutsTheHeroOn_HideReturnsItAndMovesTheWorldCentre()
    {
        // The first card shown becomes the world centre. Trace: h5 is at 3 while h2 is the centre;
        // hiding h2 makes h5 the centre at 0; h2 shown at 4 then sits at 4 - 3 = 1 relative to h5.
        var s = Play("show h2 0 0;show h5 3 0;screen;hide h2;screen;show h2 4 0;screen");
        Assert.Equal(1f, ScaleX(s[0], "h2"));
        Assert.Contains("card h2 at (0.0, 0.0, 0.0) world centre", s[0]);
        Assert.Contains("card h5 at (3.0, 0.0, 0.0)", s[0]);
        // A hidden hero has no HP bar line, so ScaleX gives -1.
        Assert.Equal(-1f, ScaleX(s[1], "h2"));
        Assert.Contains("card h5 at (0.0, 0.0, 0.0) world centre", s[1]);
        Assert.Contains("card h2 at (1.0, 0.0, 0.0)", s[2]);
        Assert.Equal(1f, ScaleX(s[2], "h2"));
    }

    [Fact]
    public void Heroes_SideBySide_FaceOffAndAttack()
    {
        // At distance 1 the heroes join opposite sides (one each on the counters), and after 3 s
        // both have lost some HP.
        var s = Play("show h2 0 0;show h5 1 0;screen;wait 3;screen");
        Assert.Contains("tmp \"1\"", Line(s[0], "/MainPager/MainPage/TopPanel/tmp_leftNum"));
        Assert.Contains("tmp \"1\"", Line(s[0], "/MainPager/MainPage/TopPanel/tmp_rightNum"));
        Assert.InRange(ScaleX(s[1], "h2"), 0.01f, 0.99f);
        Assert.InRange(ScaleX(s[1], "h5"), 0.01f, 0.99f);
        // At distance 2 no fight starts: h2 keeps full HP and the left counter stays 0.
        var apart = Play("show h2 0 0;show h5 2 0;wait 3;screen")[0];
        Assert.Equal(1f, ScaleX(apart, "h2"));
        Assert.Contains("tmp \"0\"", Line(apart, "/MainPager/MainPage/TopPanel/tmp_leftNum"));
    }

    [Fact]
    public void Attacks_SpawnEffectsPlaySoundsAndShowDamage()
    {

        // h1 strikes with a burst (type 1), h4 with a beam (type 4), each with its own sound.
        var s = Play("show h1 0 0;show h4 1 0" + Frames(30));
        var all = string.Join("", s);
        Assert.Contains("sound common 101", all);
        Assert.Contains("sound common 104", all);
        Assert.Matches(@"/h1/AttachModel/SubPos/tmp_sub tmp ""-\d+""", all);
        Assert.InRange(ScaleX(s[29], "h1"), 0.01f, 0.99f);
        Assert.InRange(ScaleX(s[29], "h4"), 0.01f, 0.99f);
    }

    [Fact]
    public void Damage_FollowsDefenceCritAndMiss()
    {

        // h10 (attack 60) on h8 (defence 2): 60 * (1 - 12/112) within +-5%, in two hits of its effect;
        // h8 always crits on h10 (defence 12): ceil(2 * 30 * (1 - 72/172) * [0.95, 1.05]); h9 is never hit.
        var s = string.Join("", Play("show h8 0 0;show h10 1 0" + Frames(20)));
        // Worked numbers: 60 * 100/112 is about 53.6, half of it per hit is about 26.8, and ±5%
        // gives about 25.5 to 28.1, hence 25 to 29. The crit is 60 * 100/172, about 34.9, times
        // 0.95 to 1.05 and rounded up, which gives 34 to 37, checked as 33 to 37.
        var sub = Regex.Match(s, @"/h8/AttachModel/SubPos/tmp_sub tmp ""-(\d+)""");
        Assert.InRange(int.Parse(sub.Groups[1].Value), 25, 29);
        var crit = Regex.Match(s, @"/h10/AttachModel/CritPos/tmp_crit tmp ""-(\d+)""");
        Assert.InRange(int.Parse(crit.Groups[1].Value), 33, 37);
        var miss = string.Join("", Play("show h8 0 0;show h9 1 0" + Frames(20)));
        Assert.Contains("/h9/AttachModel/MissPos/tmp_miss tmp \"MISS\"", miss);
        Assert.DoesNotContain("/h9/AttachModel/CritPos", miss);
    }

    [Fact]
    public void Buffs_ReviveOnceThenDie()
    {

        // h3 then h1 join the left: h1 brings the cross-domain buff, so it comes back once.
        var s = Play("show h3 0 0;show h10 1 0;wait 1.1;hide h3;show h1 0 0;wait 0.5;screen;wait 4;screen;wait 7;screen");
        Assert.Contains("pos (-48.0", Line(s[0], Buff("left", "crossDomain")));
        Assert.Contains("buff left_0 show", s[1]);
        Assert.InRange(ScaleX(s[1], "h1"), 0.5f, 1f);
        Assert.Equal(0f, ScaleX(s[2], "h1"));
        Assert.Contains("text \"", Line(s[2], "/MainPager/MainPage/TopPanel/TopBlock/Timer"));
    }

    [Fact]
    public void Buffs_CureAndSuckBloodWhenAFoeFalls()
    {

        // h3 (cure) on the left: when h10 beats h4, the left heals and shows its cure buff.
        var cure = Play("show h3 0 0;show h4 1 0;wait 1.1;hide h3;show h10 0 0;wait 7;screen");
        Assert.Contains("buff left_2 show", cure[0]);
        Assert.Equal(0f, ScaleX(cure[0], "h4"));
        // h10 (suck blood) beats h1: the right gains the suck-blood buff and heals on its next hits.
        var suck = Play("show h1 0 0;show h10 1 0;wait 8;screen;hide h1;show h2 0 0" + Frames(30));
        Assert.Contains("buff right_3 show", suck[0]);
        Assert.Contains("pos (48.0", Line(suck[0], Buff("right", "restriction")));
        var hp = suck.Skip(1).Select(x => ScaleX(x, "h10")).ToArray();
        // Each value minus the lowest value seen up to that point measures a rise after a drop. A
        // rise above 0.02 means h10's bar went up, that is, it healed.
        Assert.Contains(hp.Select((v, i) => v - hp.Take(i + 1).Min()), rise => rise > 0.02f);
        // each heal shows its "+N", the second as well as the first
        var shown = suck.Skip(1).Select(x => x.Contains("/h10/AttachModel/AddPos/tmp_add tmp \"+")).ToArray();
        // Counts the snapshots where the "+" text appears after being absent; at least two such
        // starts means two separate heals were shown.
        Assert.True(shown.Where((v, i) => v && (i == 0 || !shown[i - 1])).Count() >= 2);
    }

    [Fact]
    public void Buffs_PowerCourageAndClearing()
    {

        // Three power heroes on the left charge a deadly strike; two courage heroes in a row on the right.
        var s = Play("show h2 0 0;show h5 1 0;wait 1.1;hide h2;show h8 0 0;wait 1.1;hide h8;show h9 0 0;wait 0.5;screen;hide h5;show h7 1 0" + Frames(30));
        Assert.Contains("pos (-48.0", Line(s[0], Buff("left", "power")));
        var fight = string.Join("", s.Skip(1));
        Assert.Contains("buff left_1 show", fight);
        // The charged strike shows as a crit of 99999 on h7.
        Assert.Contains("/h7/AttachModel/CritPos/tmp_crit tmp \"-99999\"", fight);
        Assert.Contains("buff right_4 show", fight);
        // h6 joining the right clears the left's buffs: h1's cross-domain buff is gone.
        var clear = Play("show h3 0 0;show h4 1 0;wait 1.1;hide h3;show h1 0 0;wait 0.5;hide h4;show h6 1 0;wait 1;screen");
        Assert.Contains("buff right_5 show", clear[0]);
        // After h6 joins, the left's cross-domain icon is back at its resting -300.
        Assert.Contains("pos (-300.0", Line(clear[0], Buff("left", "crossDomain")));
    }

    [Fact]
    public void Death_In1v1_CountsDownAndResetsTheFight()
    {

        // h8 falls within 4 s. With h10 hidden, the timer shows between 10 and 15, and 16 s later
        // the fight is reset: the timer is gone, h8 has full HP and the counter is 0.
        var s = Play("show h8 0 0;show h10 1 0;wait 4;hide h10;screen;wait 16;screen");
        Assert.Equal(0f, ScaleX(s[0], "h8"));
        Assert.Matches("Timer text \"1[0-5]\"", s[0]);
        Assert.DoesNotContain("Timer", s[1]);
        Assert.Equal(1f, ScaleX(s[1], "h8"));
        Assert.Contains("tmp \"0\"", Line(s[1], "/MainPager/MainPage/TopPanel/tmp_leftNum"));
    }

    [Fact]
    public void Death_In5v5_TheFifthFallenBringsVictory()
    {
        string cmds = "tap " + Container + "switch;tap " + Container + "5v5;show h10 1 0";
        // Each left hero fights h10 for 9 s and is then hidden, so five heroes fall in turn.
        foreach (var h in new[] { "h1", "h2", "h3", "h5", "h7" }) cmds += ";show " + h + " 0 0;wait 9;hide " + h;
        var s = Play(cmds + ";screen;tap " + Buttons + "PanelKonwModular/Panel/BtnKnow;screen");
        Assert.Contains("红色方胜利!!!", s[0]);
        // Five heroes joined the left; h10, met again by each, counts once on the right.
        Assert.Contains("tmp \"5\"", Line(s[0], "/MainPager/MainPage/TopPanel/tmp_leftNum"));
        Assert.Contains("tmp \"1\"", Line(s[0], "/MainPager/MainPage/TopPanel/tmp_rightNum"));
        Assert.DoesNotContain("Timer", s[0]);
        // After BtnKnow dismisses the victory tip, the left counter is back to 0.
        Assert.Contains("tmp \"0\"", Line(s[1], "/MainPager/MainPage/TopPanel/tmp_leftNum"));
    }

    [Fact]
    public void ModeMenu_OpensClosesAndSetsTheMode()
    {
        // switch slides the container in to 450, and picking 5v5 slides it back to 1250 and moves
        // the top panel down by 168; 1v1 returns the panel to 0.
        var s = Play("tap " + Container + "switch;wait 1;screen;tap " + Container + "5v5;wait 1;screen;tap " + Container + "switch;tap " + Container + "1v1;wait 1;screen");
        Assert.Contains("pos (450.0", Line(s[0], "/MainPager/MainPage/Container"));
        Assert.Contains("pos (1250.0", Line(s[1], "/MainPager/MainPage/Container"));
        Assert.Contains("pos (0.0, -168.0", Line(s[1], "/MainPager/MainPage/TopPanel"));
        Assert.Contains("pos (0.0, 0.0", Line(s[2], "/MainPager/MainPage/TopPanel"));
    }

    [Fact]
    public void InfoPages_PauseBrowseWrapAndRememberThePage()
    {
        string data = Directory.CreateTempSubdirectory("game").FullName;
        var s = Play("show h8 0 0;show h10 1 0;wait 4;tap " + Container + "info;screen;wait 3;tap /MainPager/MainPage/InfoPage/right;screen;"
            + "tap /MainPager/MainPage/InfoPage/left;tap /MainPager/MainPage/InfoPage/left;screen;tap " + Container + "5v5;wait 2;screen", Unreachable, data);
        Assert.Contains("image page1", Line(s[0], "/MainPager/MainPage/InfoPage/page"));
        // The info page pauses the game: the timer line is unchanged after a 3 s wait.
        Assert.Equal(Line(s[0], "/MainPager/MainPage/TopPanel/TopBlock/Timer"), Line(s[1], "/MainPager/MainPage/TopPanel/TopBlock/Timer"));
        Assert.Contains("image page2", Line(s[1], "/MainPager/MainPage/InfoPage/page"));
        // Paging wraps: right goes from page1 to page2, and left twice goes to page1 and then
        // page3.
        Assert.Contains("image page3", Line(s[2], "/MainPager/MainPage/InfoPage/page"));
        Assert.DoesNotContain("InfoPage", s[3]);
        // The mode resets the fight and unpauses: the fallen h8 stands again and is fighting.
        Assert.InRange(ScaleX(s[3], "h8"), 0.01f, 0.99f);
        // Same data folder in a second run: the info page reopens on page3, the last one shown.
        var next = Play("tap " + Container + "info;screen", Unreachable, data);
        Assert.Contains("image page3", Line(next[0], "/MainPager/MainPage/InfoPage/page"));
    }

    [Fact]
    public void BladeLights_PlayTheirSound()
    {
        var s = Play("show h2 0 0;show h5 1 0;wait 2;screen");
        Assert.Contains("sound common2 dg_blade", s[0]);
    }
}
