using System;
using System.Diagnostics;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Runs the program from its start (the host, in a process of its own) with a fresh data folder, feeding it commands.
public static class HostProcess
{
    public static string NewDataFolder()
    {
        string dir = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        return dir;
    }

    public static (int exitCode, string output) Run(string dataFolder, params string[] commands)
    {
        return RunOnline(dataFolder, "127.0.0.1:1", commands);
    }

    // The same, with the game's server at the given address (HOST:PORT).
    public static (int exitCode, string output) RunOnline(string dataFolder, string server, params string[] commands)
    {
        var psi = new ProcessStartInfo("dotnet", "\"" + typeof(Host).Assembly.Location + "\" --data \"" + dataFolder + "\" --server " + server)
        {
            RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true,
            StandardOutputEncoding = System.Text.Encoding.UTF8,
        };
        using Process p = Process.Start(psi);
        p.ErrorDataReceived += (s, e) => { };
        p.BeginErrorReadLine();
        foreach (string c in commands) p.StandardInput.WriteLine(c);
        p.StandardInput.Close();
        var output = p.StandardOutput.ReadToEndAsync();
        if (!p.WaitForExit(180000)) p.Kill(true);
        Assert.True(p.HasExited && output.Wait(10000), "the program did not end");
        return (p.ExitCode, output.Result);
    }
}
