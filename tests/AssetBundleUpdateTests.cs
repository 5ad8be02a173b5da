/*
 * Tests the asset hot update end to end. Each test copies the served files into its own temporary
 * folder, serves them from a loopback HTTP server, points GeneralVariable.serverHostAddress at
 * that server and sets a fresh persistent-data folder. Run then drives
 * AssetBundleManager.CheckUpdateList frame by frame until its all-over callback fires. The
 * callbacks write into fields that Run clears first, so every assertion sees only the latest run.
 * Between runs the tests edit the served list or files to check which bundles are fetched again,
 * and Dispose restores the host address and engine paths.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

/// <summary>
/// Asset hot update: AssetBundleManager.CheckUpdateList against a copy of stubs/server served
/// from the test on a loopback port, into a fresh persistent-data folder.
/// </summary>
[Collection("Engine")]
public class AssetBundleUpdateTests : IDisposable
{
    /// <summary>
    /// A GUID-named copy per test instance, so editing the list here never changes stubs/server or
    /// another test's copy.
    /// </summary>
    readonly string serverDir = Path.Combine(Path.GetTempPath(), "abs-server-" + Guid.NewGuid().ToString("N"));
    readonly FileServer server;
    readonly string persistent;
    readonly string oldHost = GeneralVariable.serverHostAddress;
    /// <summary>
    /// Taken before any run, so the first test can assert that the update added no engine
    /// exceptions.
    /// </summary>
    readonly int oldExceptions = EngineHost.Exceptions.Count;

    // what the callbacks reported in the last run
    readonly List<string> downloaded = new List<string>();
    /// <summary>
    /// Each entry is {now, all} from the one-over callback; with a list of 3 the first run expects
    /// [1,4] [2,4] [3,4] [4,4].
    /// </summary>
    readonly List<int[]> oneOver = new List<int[]>();
    readonly List<string> progressNames = new List<string>();
    /// <summary>
    /// Stays -1 if the first-start callback never fires.
    /// </summary>
    int firstStartCount = -1;
    bool allOver;

    /// <summary>
    /// Files are copied before the server starts, and the paths and host are set before any update,
    /// so downloads land in the fresh persistent folder.
    /// </summary>
    public AssetBundleUpdateTests()
    {
        CopyDir(FindServerFiles(), serverDir);
        server = new FileServer(serverDir);
        persistent = TestEngine.NewDir("abs");
        EngineHost.SetPaths(TestEngine.ResourcesRoot, TestEngine.StreamingAssets, persistent);
        GeneralVariable.serverHostAddress = "http://127.0.0.1:" + server.Port;
    }

    public void Dispose()
    {
        GeneralVariable.serverHostAddress = oldHost;
        server.Dispose();
        // Puts the shared engine paths back for the other tests in the "Engine" collection; a
        // failed folder delete is ignored so cleanup cannot fail a test.
        TestEngine.EnsurePaths();
        try { Directory.Delete(serverDir, true); } catch (IOException) { }
    }

    [Fact]
    public void FirstRunDownloadsEveryBundleAndTheList()
    {
        Run();

        var listed = ServerList();
        // Every listed bundle in list order, then the list itself last, so the local list is
        // written only after all bundles are saved.
        Assert.Equal(listed.Select(i => i.path).Concat(new[] { "/ABS/updatelist.json" }), downloaded);
        Assert.Equal(listed.Count + 1, firstStartCount);
        Assert.Equal(Enumerable.Range(1, listed.Count + 1), oneOver.Select(o => o[0]));
        Assert.All(oneOver, o => Assert.Equal(listed.Count + 1, o[1]));
        Assert.Contains("updatelist.json", progressNames);
        foreach (var path in downloaded)
            Assert.Equal(File.ReadAllText(serverDir + path), File.ReadAllText(persistent + path));
        Assert.Equal(oldExceptions, EngineHost.Exceptions.Count);
    }

    [Fact]
    public void SecondRunDownloadsOnlyChangedAndNewBundles()
    {
        Run();
        var list = ServerList();
        // Changing either crc or hash alone must cause a new download, while the untouched list[2]
        // must not.
        list[0].crc += "1";                       // changed crc
        list[1].hash += "1";                      // changed hash; list[2] unchanged
        // The new bundle file is put on the server before the list that names it.
        File.WriteAllText(Path.Combine(serverDir, "ABS", "extra"), "extra_item\n");
        list.Add(new AssetBundleItemInfo { name = "extra", path = "/ABS/extra", crc = "1", hash = "1", items = "extra_item" });
        WriteServerList(list);

        Run();

        Assert.Equal(new[] { list[0].path, list[1].path, "/ABS/extra", "/ABS/updatelist.json" }, downloaded);
        Assert.Equal("extra_item\n", File.ReadAllText(persistent + "/ABS/extra"));
        Assert.True(allOver);
    }

    [Fact]
    public void SecondRunDownloadsAMissingBundleFile()
    {
        Run();
        var list = ServerList();
        // The local list still matches the server, so only the missing file shows that this bundle
        // needs fetching.
        File.Delete(persistent + list[1].path);

        Run();

        Assert.Equal(new[] { list[1].path, "/ABS/updatelist.json" }, downloaded);
        Assert.True(File.Exists(persistent + list[1].path));
    }

    [Fact]
    public void APathOutsideThePersistentFolderIsSkipped()
    {
        var list = ServerList();
        // The "..". segments climb two folders above /ABS, out of the persistent folder.
        list.Insert(0, new AssetBundleItemInfo { name = "evil", path = "/ABS/../../evil", crc = "1", hash = "1", items = "x" });
        WriteServerList(list);
        // The server has a file to give, so the checks below show the entry was never requested
        // rather than merely failing.
        File.WriteAllText(Path.Combine(serverDir, "evil"), "evil");

        Run();

        Assert.DoesNotContain("/ABS/../../evil", downloaded);
        // The rest still download in order, so skipping one entry does not end the update.
        Assert.Equal(list.Skip(1).Select(i => i.path).Concat(new[] { "/ABS/updatelist.json" }), downloaded);
        // "/ABS/../../evil" joined to the persistent folder resolves to its parent folder, where
        // this looks.
        Assert.False(File.Exists(Path.Combine(Path.GetDirectoryName(persistent), "evil")));
        // The server log proves the entry is dropped before any HTTP request.
        Assert.DoesNotContain(server.Requests, r => r.Contains("evil"));
    }

    [Fact]
    public void AFailedDownloadSavesNothingAndEndsTheUpdate()
    {
        var list = ServerList();
        // The server now answers 404 for list[1].
        File.Delete(serverDir + list[1].path);
        Run();
        Assert.Equal(new[] { list[0].path }, downloaded);
        Assert.False(File.Exists(persistent + list[1].path));
        // Neither the failed bundle nor the list is saved, so the next run still sees every bundle
        // as out of date.
        Assert.False(File.Exists(persistent + "/ABS/updatelist.json"));
        // With the list itself gone from the server, the next run downloads nothing yet still
        // reaches its all-over callback, which Run asserts.
        File.Delete(Path.Combine(serverDir, "ABS", "updatelist.json"));
        Run();
        Assert.Empty(downloaded);
    }

    /// <summary>Runs CheckUpdateList until its all-over callback, in frames, while the HTTP runs on its task.</summary>
    void Run()
    {
        downloaded.Clear(); oneOver.Clear(); progressNames.Clear();
        firstStartCount = -1; allOver = false;
        var manager = SingleFramework<AssetBundleManager>.Instance;
        // Called with each path once it is saved.
        manager.action_OneDownload = path => downloaded.Add(path);
        manager.CheckUpdateList(null,
            (size, count) => firstStartCount = count,
            (name, req, now, all) => progressNames.Add(name),
            (now, all) => oneOver.Add(new[] { now, all }),
            () => allOver = true);
        // A 20-second limit makes a stuck update fail the assertion below instead of hanging; each
        // loop steps one frame and sleeps so the HTTP task can progress.
        var deadline = DateTime.UtcNow.AddSeconds(20);
        while (!allOver && DateTime.UtcNow < deadline)
        {
            EngineHost.Step(TestEngine.Frame);
            Thread.Sleep(2);
        }
        Assert.True(allOver, "the update did not finish");
    }

    List<AssetBundleItemInfo> ServerList()
    {
        return LitJson.JsonMapper.ToObject<List<AssetBundleItemInfo>>(File.ReadAllText(Path.Combine(serverDir, "ABS", "updatelist.json")));
    }

    void WriteServerList(List<AssetBundleItemInfo> list)
    {
        File.WriteAllText(Path.Combine(serverDir, "ABS", "updatelist.json"), LitJson.JsonMapper.ToJson(list));
    }

    /// <summary>
    /// Walks up from the test output folder to the first ancestor holding
    /// stubs/server/ABS/updatelist.json.
    /// </summary>
    static string FindServerFiles()
    {
        for (var dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
        {
            string s = Path.Combine(dir.FullName, "stubs", "server");
            if (File.Exists(Path.Combine(s, "ABS", "updatelist.json"))) return s;
        }
        throw new DirectoryNotFoundException("stubs/server");
    }

    /// <summary>
    /// Rebuilds the relative layout under the destination; File.Copy throws on an existing file,
    /// which a fresh folder avoids.
    /// </summary>
    static void CopyDir(string from, string to)
    {
        foreach (var f in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
        {
            string dest = Path.Combine(to, Path.GetRelativePath(from, f));
            Directory.CreateDirectory(Path.GetDirectoryName(dest));
            File.Copy(f, dest);
        }
    }

    /// <summary>A tiny loopback HTTP server: GET of the files under a folder, one request a connection.</summary>
    sealed class FileServer : IDisposable
    {
        /// <summary>
        /// Port 0 lets the system pick a free port, which Port reads back after Start.
        /// </summary>
        readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        readonly string root;
        /// <summary>
        /// Serve runs on pool threads while the test reads, so the log must be a concurrent queue.
        /// </summary>
        public readonly ConcurrentQueue<string> Requests = new ConcurrentQueue<string>();
        public int Port { get { return ((IPEndPoint)listener.LocalEndpoint).Port; } }

        public FileServer(string root)
        {
            this.root = Path.GetFullPath(root);
            listener.Start();
            Task.Run(Accept);
        }

        /// <summary>
        /// Loops until Stop makes AcceptTcpClientAsync throw; each connection is served on its own
        /// task.
        /// </summary>
        async Task Accept()
        {
            while (true)
            {
                TcpClient client;
                try { client = await listener.AcceptTcpClientAsync(); }
                catch (Exception) { return; }
                _ = Task.Run(() => Serve(client));
            }
        }

        void Serve(TcpClient client)
        {
            using (client)
            using (var stream = client.GetStream())
            {
                var head = new StringBuilder();
                int b;
                while (!head.ToString().EndsWith("\r\n\r\n") && (b = stream.ReadByte()) >= 0) head.Append((char)b);
                string path = Uri.UnescapeDataString(head.ToString().Split(' ')[1]);
                Requests.Enqueue(path);
                string file = Path.GetFullPath(Path.Combine(root, path.TrimStart('/')));
                // The resolved file must sit inside root plus a separator, so "/ABS/../../evil"
                // resolves above root and gets 404.
                bool ok = file.StartsWith(root + Path.DirectorySeparatorChar) && File.Exists(file);
                byte[] body = ok ? File.ReadAllBytes(file) : Encoding.ASCII.GetBytes("not found");
                // Content-Length and Connection: close tell the client where the body ends and
                // that the connection closes after one response.
                byte[] header = Encoding.ASCII.GetBytes((ok ? "HTTP/1.1 200 OK" : "HTTP/1.1 404 Not Found") +
                    "\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n");
                stream.Write(header, 0, header.Length);
                stream.Write(body, 0, body.Length);
            }
        }

        public void Dispose() { listener.Stop(); }
    }
}
