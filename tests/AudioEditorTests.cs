/*
 * A test that starts the program in this process on a fresh data folder and drives its UI with
 * host commands: it saves a game named sounds, writes a 3-second wav into that game's Audio
 * folder, and refreshes and picks the clip in the sound library. It then checks the printed length
 * and play time, plays for 60 steps and pauses, and compares the PlaySlider's value and the
 * PlayTime line before and after 60 more steps.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

// The editor's sound library: a wav put into the saved game's Audio/ folder is imported and plays in the preview.
public class AudioEditorTests
{
    // A mono 16-bit PCM wav of the given seconds at 8000 Hz (a quiet sawtooth).
    static void Wav(string path, int seconds)
    {
        // For 3 seconds n is 24000 samples, so the data chunk holds 48000 bytes.
        int rate = 8000, n = rate * seconds;
        using var w = new BinaryWriter(File.Create(path));
        // The RIFF size counts everything after this field: the 36 header bytes that follow it
        // plus the data, 48036 for 3 seconds.
        w.Write("RIFF"u8.ToArray()); w.Write(36 + n * 2); w.Write("WAVE"u8.ToArray());
        // A 16-byte fmt chunk: format 1 (PCM), 1 channel, the sample rate, a byte rate of rate * 2
        // (16000), a block align of 2 and 16 bits per sample.
        w.Write("fmt "u8.ToArray()); w.Write(16); w.Write((short)1); w.Write((short)1); w.Write(rate); w.Write(rate * 2); w.Write((short)2); w.Write((short)16);
        w.Write("data"u8.ToArray()); w.Write(n * 2);
        // Samples rise 0, 50, … 4950 and wrap every 100 samples, an 80 Hz ramp at 8000 Hz.
        for (int i = 0; i < n; i++) w.Write((short)(i % 100 * 50));
    }

    [Fact]
    public void AudioInTheGamesAudioFolder_IsImported_AndPlaysInThePreview()
    {
        // The program then runs inside this test's process, so its static UnityEngine objects are
        // read directly below.
        UnityEngine.EngineLoop.Reset();
        string data = HostProcess.NewDataFolder();
        HostProcess.StartInProcess(data);
        // Saves a first game so that the AG_* folder exists before the wav is written into it,
        // then opens the editor's sound library.
        foreach (string c in new[] { "click 游戏编辑器", "step 30", "click 取消", "click Top/Save", "type SaveGamePanel/Name sounds", "click 保存游戏", "step 20", "click 对象库", "click 声音" })
            Host.Run(c);
        // Single throws unless the save made exactly one AG_* folder; CreateDirectory also works
        // if Audio already exists.
        string audio = Directory.CreateDirectory(Path.Combine(Directory.GetDirectories(Path.Combine(data, "GameFile", "我的游戏"), "AG_*").Single(), "Audio")).FullName;
        Wav(Path.Combine(audio, "jump.wav"), 3);
        // 刷新音乐 makes the library read the folder again, which is why the wav is written first; the
        // clip is then chosen by its file name without extension.
        foreach (string c in new[] { "rclick ObjectSelect/Content/UI_ButtonNode(Clone)/Button", "click 刷新音乐", "step 10", "click jump", "step 2" }) Host.Run(c);
        string chosen = Host.Show();
        // The 3.00 comes from the 3 seconds written by Wav; nothing has played yet, so PlayTime is
        // 0.
        Assert.Contains("AudioEditor/Player/PlayMaxTime: 3.00", chosen);
        Assert.Contains("AudioEditor/Player/PlayTime: 0.00", chosen);
        // The slider is found once by name and read after each phase.
        UnityEngine.UI.Slider slider = UnityEngine.GameObject.Find("PlaySlider").GetComponent<UnityEngine.UI.Slider>();
        Host.Run("click AudioEditor/Player/Play");
        Host.Run("step 60");
        string playing = Host.Show();
        float at = slider.value;
        // The second Play click has to stop progress: the asserts below need the slider and
        // PlayTime unchanged after 60 more steps.
        Host.Run("click AudioEditor/Player/Play");
        Host.Run("step 60");
        Assert.Matches(@"AudioEditor/Player/PlayTime: 1\.[0-2]\d", playing);
        // 0.33 to 0.4 of the 3-second clip is 1.0 to 1.2 seconds, in line with the PlayTime
        // checked above.
        Assert.InRange(at, 0.33f, 0.4f);
        Assert.Equal(at, slider.value);
        // The PlayTime line printed while playing must still be on the screen after the pause.
        Assert.Contains(playing.Split('\n').Single(l => l.Contains("PlayTime")), Host.Show());
    }
}
