using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// The engine's state is static, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts from a cleared scene and records the log.
/// </summary>
public abstract class SceneTest : IDisposable
{
    protected readonly List<(LogType type, string text)> log = new List<(LogType, string)>();

    protected SceneTest()
    {
        Host.NewScene();
        Host.printLog = false;
        Application.logMessageReceived += Record;
    }

    void Record(string condition, string stackTrace, LogType type) => log.Add((type, condition));

    public void Dispose() => Application.logMessageReceived -= Record;
}
