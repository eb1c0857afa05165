using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Xunit;

// Online play as players play it: the Photon server stand-in and one host per player, each its own
// process, all at a free port of this run's own (PHOTON_SERVER). Hosts run frames only when told, so a
// test drives each one command at a time and reads the screens it prints; it never sleeps.
public sealed class OnlineRun : IDisposable
{
    readonly string server;
    readonly List<OnlineProcess> processes = new List<OnlineProcess>();

    public OnlineRun()
    {
        TcpListener free = new TcpListener(IPAddress.Loopback, 0);
        free.Start();
        server = "localhost:" + ((IPEndPoint)free.LocalEndpoint).Port;
        free.Stop();
    }

    public OnlineProcess Server()
    {
        OnlineProcess process = Start("PhotonServer");
        process.WaitForLine("listening on");
        return process;
    }

    public OnlineProcess Host()
    {
        return Start(null);
    }

    // Both hosts run in turns, a step each, for that much game time or until the first shows the text;
    // returns what each showed meanwhile.
    public static (string, string) Together(OnlineProcess first, OnlineProcess second, float seconds, float step = 0.1f, string until = null)
    {
        StringBuilder one = new StringBuilder(), two = new StringBuilder();
        for (float t = 0; t < seconds - 0.001f; t += step)
        {
            string shown = first.Step(step);
            one.Append(shown);
            two.Append(second.Step(step));
            if (until != null && shown.Contains(until))
            {
                return (one.ToString(), two.ToString());
            }
        }
        Assert.True(until == null, "never shown: " + until);
        return (one.ToString(), two.ToString());
    }

    OnlineProcess Start(string argument)
    {
        OnlineProcess process = new OnlineProcess(server, argument);
        processes.Add(process);
        return process;
    }

    public void Dispose()
    {
        foreach (OnlineProcess process in processes)
        {
            process.Dispose();
        }
    }
}

public sealed class OnlineProcess : IDisposable
{
    static readonly TimeSpan Patience = TimeSpan.FromSeconds(60);

    readonly Process process;
    readonly string prefsPath = Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid().ToString("N") + ".txt");
    readonly StringBuilder output = new StringBuilder();
    // Each show ends with its audio line; the screens printed so far and how many the test has read.
    readonly List<string> screens = new List<string>();
    int screensRead;
    int screenStart = -1;
    bool exception;

    public OnlineProcess(string server, string argument)
    {
        ProcessStartInfo start = HostRun.Start(prefsPath, argument);
        start.Environment["PHOTON_SERVER"] = server;
        process = Process.Start(start);
        process.OutputDataReceived += (sender, e) => Received(e.Data);
        process.ErrorDataReceived += (sender, e) => Received(e.Data);
        process.BeginOutputReadLine();
        process.BeginErrorReadLine();
    }

    public string Output
    {
        get { lock (output) { return output.ToString(); } }
    }

    void Received(string line)
    {
        if (line == null)
        {
            return;
        }
        lock (output)
        {
            if (line.StartsWith("scene "))
            {
                screenStart = output.Length;
            }
            exception |= line.Contains("Exception");
            output.AppendLine(line);
            if (line.StartsWith("audio: ") && screenStart >= 0)
            {
                screens.Add(output.ToString(screenStart, output.Length - screenStart));
            }
        }
    }

    public void Send(string commands)
    {
        foreach (string command in commands.Split("; "))
        {
            process.StandardInput.WriteLine(command);
        }
        process.StandardInput.Flush();
    }

    public string Show()
    {
        Send("show");
        return NextScreen();
    }

    // Runs frames for that much game time and returns the screen shown then.
    public string Step(float seconds)
    {
        Send("wait " + seconds.ToString(System.Globalization.CultureInfo.InvariantCulture) + "; show");
        return NextScreen();
    }

    // Repeats `wait 0.1` and `show` until a screen shows the text, and returns that screen.
    public string WaitFor(string text)
    {
        Stopwatch clock = Stopwatch.StartNew();
        while (clock.Elapsed < Patience)
        {
            string screen = Step(0.1f);
            if (screen.Contains(text))
            {
                return screen;
            }
        }
        throw new Xunit.Sdk.XunitException("never shown: " + text + "\n" + Output);
    }

    public void WaitForLine(string text)
    {
        Stopwatch clock = Stopwatch.StartNew();
        while (!Output.Contains(text))
        {
            Assert.True(clock.Elapsed < Patience && !process.HasExited, "never printed: " + text + "\n" + Output);
            process.WaitForExit(10);
        }
    }

    // The input ends, as when the player closes the game; the process ends.
    public void End()
    {
        process.StandardInput.Close();
        Assert.True(process.WaitForExit(60000), "did not end");
    }

    string NextScreen()
    {
        Stopwatch clock = Stopwatch.StartNew();
        while (true)
        {
            lock (output)
            {
                if (screens.Count > screensRead)
                {
                    Assert.False(exception, output.ToString());
                    return screens[screensRead++];
                }
            }
            Assert.True(clock.Elapsed < Patience && !process.HasExited, "no screen\n" + Output);
            process.WaitForExit(1);
        }
    }

    public void Dispose()
    {
        if (!process.HasExited)
        {
            process.Kill();
            process.WaitForExit();
        }
        File.Delete(prefsPath);
    }
}
