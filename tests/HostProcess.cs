using System;
using System.Diagnostics;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Runs the program from its start (the host, in a process of its own) with a fresh data folder, feeding it commands.
public static class HostProcess
{
    // A fresh data folder, its path without '-' (a game saved under a path with '-' counts as someone else's:
    // GameInfoData.CanEdit).
    public static string NewDataFolder()
    {
        // The "N" format writes the Guid as 32 hex digits without '-', which keeps the path free
        // of '-'.
        string dir = Path.Combine(Path.GetTempPath(), "gametest" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        return dir;
    }

    // Starts the program in this process, offline (for tests that reach into the game's objects). The game's connection
    // threads are process-wide: those that earlier starts in this process left running (each fails after ~6 s of real
    // time and then shows an info box that pauses play) are stopped, and a failure one of them already reported is dropped.
    public static void StartInProcess(string dataFolder)
    {
        Host.Start(dataFolder, "127.0.0.1:1");
        ClientControl.Close(true);
        System.Threading.Thread.Sleep(150);// a connecting thread sees the stop within 100 ms
        // Private static field reached by reflection: renaming it in ClientControl breaks this
        // line only when it runs.
        typeof(ClientControl).GetField("isConnectMainServerError", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, false);
    }

    public static (int exitCode, string output) Run(string dataFolder, params string[] commands)
    {
        return RunOnline(dataFolder, "127.0.0.1:1", commands);
    }

    // The same, with the game's server at the given address (HOST:PORT).
    public static (int exitCode, string output) RunOnline(string dataFolder, string server, params string[] commands)
    {
        return RunAs(null, dataFolder, server, commands);
    }

    // The same, started as the phone player (Android), offline.
    public static (int exitCode, string output) RunPhone(string dataFolder, params string[] commands)
    {
        return RunAs("Android", dataFolder, "127.0.0.1:1", commands);
    }

    static (int exitCode, string output) RunAs(string platform, string dataFolder, string server, string[] commands)
    {
        // The assembly path and data folder are quoted because temp paths can hold spaces. The
        // server address is passed as is.
        var psi = new ProcessStartInfo("dotnet", "\"" + typeof(Host).Assembly.Location + "\" --data \"" + dataFolder + "\" --server " + server
            + (platform == null ? "" : " --platform " + platform))
        {
            RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true,
            StandardOutputEncoding = System.Text.Encoding.UTF8,
        };
        using Process p = Process.Start(psi);
        // Standard error is read and thrown away, so a full error pipe can never block the
        // program.
        p.ErrorDataReceived += (s, e) => { };
        p.BeginErrorReadLine();
        foreach (string c in commands) p.StandardInput.WriteLine(c);
        // Closing input tells the program that no more commands will come after the last one.
        p.StandardInput.Close();
        // Output is read asynchronously before the wait. Otherwise a full output pipe would block
        // the program and the wait would run into its timeout.
        var output = p.StandardOutput.ReadToEndAsync();
        // 180000 ms is three minutes; Kill(true) also ends any processes the program started.
        if (!p.WaitForExit(180000)) p.Kill(true);
        // The output read gets 10 more seconds to finish after exit. The assert fails if either
        // the exit or the read is missing.
        Assert.True(p.HasExited && output.Wait(10000), "the program did not end");
        return (p.ExitCode, output.Result);
    }
}
