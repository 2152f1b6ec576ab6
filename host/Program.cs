// The program's start: does the Unity player's part. Sets the data folder and the game server's address, registers
// one builder per scene, loads "MainMenu", runs frames and reads plain commands from standard input.
using System;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Host
{
    public const float FrameTime = 1f / 60f;

    public static int Main(string[] args)
    {
        Console.OutputEncoding = Encoding.UTF8;
        Start(Setting(args, "--data", "GAME_DATA", Path.Combine(AppContext.BaseDirectory, "GameData")),
              Setting(args, "--server", "GAME_SERVER", "127.0.0.1:8888"));
        string line;
        while (!Application.quitRequested && (line = Console.ReadLine()) != null)
        {
            try { Console.Write(Run(line)); }
            catch (Exception e) { Console.WriteLine("error: " + e.Message); }
        }
        return 0;
    }

    static string Setting(string[] args, string option, string env, string fallback)
    {
        int i = Array.IndexOf(args, option);
        if (i >= 0 && i + 1 < args.Length) return args[i + 1];
        return Environment.GetEnvironmentVariable(env) ?? fallback;
    }

    // Sets the folders and the server address, registers the scenes and opens the main menu.
    public static void Start(string dataFolder, string server)
    {
        Application.SetDataFolder(dataFolder);
        LayerMask.layerNames[8] = "Unit";// the project's own layers (Unity's tag manager)
        LayerMask.layerNames[9] = "Player";
        string[] hostPort = server.Split(':');
        ClientControl.mainServerIp = hostPort[0];
        if (hostPort.Length > 1) ClientControl.mainServerPort = int.Parse(hostPort[1]);
        Scenes.Register();
        SceneManager.LoadScene("MainMenu");
        EngineLoop.Step(FrameTime);
        EngineLoop.Run(30, FrameTime);
    }

    // One command: step [n] | click <path or label> | key down|up <KeyCode> | type <path> <text> | show | quit
    public static string Run(string line)
    {
        string[] w = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
        if (w.Length == 0) return "";
        string rest = w.Length > 1 ? w[1].Trim() : "";
        switch (w[0])
        {
            case "step":
                EngineLoop.Run(rest == "" ? 1 : int.Parse(rest), FrameTime);
                return "";
            case "click":
                Button b = Find<Button>(rest);
                if (b == null) return "no button: " + rest + "\n";
                b.OnPointerClick(new PointerEventData(EventSystem.current));
                EngineLoop.Run(10, FrameTime);
                return "";
            case "key":
                string[] k = rest.Split(' ');
                Input.SetKey((KeyCode)Enum.Parse(typeof(KeyCode), k[1]), k[0] == "down");
                EngineLoop.Run(2, FrameTime);
                return "";
            case "type":
                string[] t = rest.Split(' ', 2);
                InputField f = Find<InputField>(t[0]);
                if (f == null) return "no input field: " + t[0] + "\n";
                f.text = t.Length > 1 ? t[1] : "";
                f.onEndEdit.Invoke(f.text);
                EngineLoop.Run(2, FrameTime);
                return "";
            case "show":
                return Show();
            case "quit":
                Application.Quit();
                return "";
        }
        return "commands: step [n] | click <path or label> | key down|up <KeyCode> | type <path> <text> | show | quit\n";
    }

    static string PathOf(Transform t) { return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name; }

    // A component by its object's path ("Canvas/Panel/Button") or by the text of a Text under it.
    static T Find<T>(string key) where T : Component
    {
        T[] all = UnityEngine.Object.FindObjectsOfType<T>();
        return all.FirstOrDefault(c => PathOf(c.transform) == key || PathOf(c.transform).EndsWith("/" + key))
            ?? all.FirstOrDefault(c => c.GetComponentsInChildren<Text>().Any(x => x.text == key));
    }

    // The screen: each active object with a text, by path.
    public static string Show()
    {
        var sb = new StringBuilder("scene: " + SceneManager.GetActiveScene().name + "\n");
        foreach (Text x in UnityEngine.Object.FindObjectsOfType<Text>().Where(x => x.enabled && !string.IsNullOrEmpty(x.text)))
            sb.Append(PathOf(x.transform)).Append(": ").Append(x.text.Replace("\n", " / ")).Append('\n');
        foreach (InputField x in UnityEngine.Object.FindObjectsOfType<InputField>())
            sb.Append(PathOf(x.transform)).Append(" [input]: ").Append(x.text).Append('\n');
        return sb.ToString();
    }
}
