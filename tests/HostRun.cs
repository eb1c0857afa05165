using System;
using System.Diagnostics;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Runs the built host as a player runs it: a command script on standard input, a PlayerPrefs file of
// the test's own, and what the host prints as the result.
public sealed class HostRun : IDisposable
{
    public readonly string PrefsPath = Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid().ToString("N") + ".txt");

    public string Run(string script, string scene = null)
    {
        using Process process = Process.Start(Start(PrefsPath, scene));
        var error = process.StandardError.ReadToEndAsync();
        var output = process.StandardOutput.ReadToEndAsync();
        process.StandardInput.Write(script.Replace("; ", "\n") + "\n");
        process.StandardInput.Close();
        Assert.True(process.WaitForExit(300000), "the host did not end");
        string text = output.Result + error.Result;
        Assert.DoesNotContain("Exception", text);
        return text;
    }

    // The built host with that argument (a scene, or PhotonServer) and PlayerPrefs file, its input and output ours.
    public static ProcessStartInfo Start(string prefsPath, string argument)
    {
        ProcessStartInfo start = new ProcessStartInfo("dotnet")
        {
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
            RedirectStandardError = true,
            WorkingDirectory = AppContext.BaseDirectory,
        };
        start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "host.dll"));
        if (argument != null)
        {
            start.ArgumentList.Add(argument);
        }
        start.Environment["PLAYERPREFS_PATH"] = prefsPath;
        return start;
    }

    // The part of the output that the n-th `show` (counting from 1) printed.
    public static string Screen(string output, int n)
    {
        string[] screens = output.Split("scene ");
        return screens[n];
    }

    public void Dispose()
    {
        File.Delete(PrefsPath);
    }
}
