using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts the engine anew with its own save folder; a script's exception fails the test.
/// </summary>
public abstract class GameTest : IDisposable
{
    protected readonly string DataDir = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));

    protected GameTest()
    {
        Directory.CreateDirectory(DataDir);
        Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", DataDir);
        Engine.Reset();
        Engine.Rethrow = true;
        UnityEngine.Random.InitState(7);
        GameAssets.Load();
    }

    public void Dispose()
    {
        Engine.Reset();
        Directory.Delete(DataDir, true);
    }
}
