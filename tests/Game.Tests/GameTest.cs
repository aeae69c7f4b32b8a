using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts on a fresh engine and an empty save folder of its own.
/// </summary>
public abstract class GameTest : IDisposable
{
    protected GameTest()
    {
        EngineLoop.Reset();
        string folder = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        Environment.SetEnvironmentVariable("GAME_DATA_PATH", folder);
        PlayerPrefs.DeleteAll();
        Time.timeScale = 1;
    }

    /// <summary>
    /// The start's first scene, woken and run for one frame.
    /// </summary>
    protected static void Boot()
    {
        BootScene.Build();
        EngineLoop.Frame();
    }

    public void Dispose()
    {
        EngineLoop.Reset();
    }
}
