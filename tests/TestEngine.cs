using System;
using System.IO;
using UnityEngine;

/// <summary>
/// Shared helper for tests of the engine stand-in: one set of paths for the process (the test
/// output's Resources and StreamingAssets, a temp persistent-data folder) and game-time loops.
/// </summary>
public static class TestEngine
{
    public const float Frame = 1 / 30f;
    static readonly string persistent = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));

    public static string ResourcesRoot => Path.Combine(AppContext.BaseDirectory, "Resources");
    public static string StreamingAssets => Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
    public static string Persistent => persistent;

    /// <summary>Points the engine at the shared folders (again, if another test moved them).</summary>
    public static void EnsurePaths()
    {
        Directory.CreateDirectory(persistent);
        EngineHost.SetPaths(ResourcesRoot, StreamingAssets, persistent);
    }

    /// <summary>A new empty folder under the persistent folder.</summary>
    public static string NewDir(string prefix)
    {
        EnsurePaths();
        string dir = Path.Combine(persistent, prefix + "_" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        return dir;
    }

    /// <summary>Frames of 1/30 s until that much game time has passed.</summary>
    public static void Run(float seconds)
    {
        int frames = (int)Math.Ceiling(seconds / Frame - 1e-3);
        for (int i = 0; i < frames; i++) EngineHost.Step(Frame);
    }

    /// <summary>Frames until the condition holds (true) or maxSeconds of game time pass (false).</summary>
    public static bool RunUntil(Func<bool> condition, float maxSeconds)
    {
        for (float t = 0; t <= maxSeconds; t += Frame)
        {
            if (condition()) return true;
            EngineHost.Step(Frame);
        }
        return condition();
    }
}
