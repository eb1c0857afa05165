using System;
using System.IO;
using System.Reflection;
using UnityEngine;

// For the rule tests that build the few objects they need in this process: a fresh engine with the
// host's layers, prefabs and scenes, and a PlayerPrefs file of the test's own.
public abstract class InProcess : IDisposable
{
    readonly string prefsPath = Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid().ToString("N") + ".txt");

    protected InProcess()
    {
        Engine.Reset();
        Program.Setup();
        PlayerPrefs.FilePath = prefsPath;
        // The fresh engine holds none of the objects that the game keeps across scenes, so it may make them again.
        BindingFlags hidden = BindingFlags.NonPublic | BindingFlags.Static;
        typeof(LevelGenerator).GetField("created", hidden).SetValue(null, false);
        typeof(DisconnectChecker).GetField("disconnectCheckerCreated", hidden).SetValue(null, false);
    }

    public void Dispose()
    {
        Engine.Reset();
        File.Delete(prefsPath);
    }
}
