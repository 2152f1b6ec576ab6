// The program's start: does the Unity player's part. Sets the data folder, the game server's address and the platform, registers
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
        string platform = Setting(args, "--platform", "GAME_PLATFORM", null);// e.g. Android: the phone player
        if (platform != null) Application.platform = (RuntimePlatform)Enum.Parse(typeof(RuntimePlatform), platform, true);
        Start(Setting(args, "--data", "GAME_DATA", Path.Combine(AppContext.BaseDirectory, "GameData")),
              Setting(args, "--server", "GAME_SERVER", "127.0.0.1:8888"));
        string line;
        while (!Application.quitRequested && (line = Console.ReadLine()) != null)
        {
            try { Console.Write(Run(line)); }
            catch (Exception e) { Console.WriteLine("error: " + e.Message); }
        }
        Console.Out.Flush();
        Environment.Exit(0);// the player's quit ends the process, with the game's own threads (ClientControl's blocking reads)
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
        Application.version = "1.241"; // the build's version: the newest the code knows (the editor's save marks files 1.241)
        InstallStreamingAssets();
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

    // The player ships StreamingAssets with the program: the files beside the program go to Application.streamingAssetsPath.
    static void InstallStreamingAssets()
    {
        string from = Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
        if (!Directory.Exists(from)) return;
        foreach (string file in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
        {
            string to = Path.Combine(Application.streamingAssetsPath, Path.GetRelativePath(from, file));
            Directory.CreateDirectory(Path.GetDirectoryName(to));
            File.Copy(file, to, true);
        }
    }

    // Runs n frames. While the game is connecting to or connected with its server, each frame takes its real time (as in
    // the player), so that the server's replies arrive between frames.
    static readonly System.Reflection.FieldInfo[] online = new[] { "isConnectState", "isRunSuccessfully" }
        .Select(f => typeof(ClientControl).GetField(f, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static)).ToArray();
    static void Frames(int n)
    {
        for (int i = 0; i < n; i++)
        {
            var clock = System.Diagnostics.Stopwatch.StartNew();
            EngineLoop.Step(FrameTime);
            if (online.Any(f => (bool)f.GetValue(null)))
                System.Threading.Thread.Sleep(Math.Max(0, (int)(FrameTime * 1000 - clock.ElapsedMilliseconds)));
        }
    }

    // The objects that press holds, with their fingers.
    static readonly System.Collections.Generic.Dictionary<GameObject, PointerEventData> pressed = new System.Collections.Generic.Dictionary<GameObject, PointerEventData>();

    // One command: step [n] | click <path or label> | rclick <path or label> | drag <from> <to> | press <path or label> [dx dy] | release <path or label> | key down|up <KeyCode> | type <path> <text> | pointer <x> <y> (screen pixels) | show | quit
    public static string Run(string line)
    {
        string[] w = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
        if (w.Length == 0) return "";
        string rest = w.Length > 1 ? w[1].Trim() : "";
        switch (w[0])
        {
            case "step":
                Frames(rest == "" ? 1 : int.Parse(rest));
                return "";
            case "click":
                PointerEventData click = new PointerEventData(EventSystem.current);
                IPointerClickHandler b = (IPointerClickHandler)Find<Button>(rest) ?? Find<Toggle>(rest) ?? (IPointerClickHandler)Find<Dropdown>(rest) ?? FindLink(rest, click);
                Component part = b == null ? FindPressable(rest) : null;// else a part pressed where the pointer is (the minimap)
                if (b == null && part == null) return "no button: " + rest + "\n";
                if (b != null) b.OnPointerClick(click);
                else
                {
                    click.position = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
                    foreach (IPointerDownHandler h in part.GetComponents<IPointerDownHandler>()) h.OnPointerDown(click);
                    foreach (IPointerUpHandler h in part.GetComponents<IPointerUpHandler>()) h.OnPointerUp(click);
                }
                Frames(10);
                return "";
            case "rclick":// the right mouse button (pointer id -2) pressed and released on an object
                Component r = FindPointable(rest);
                if (r == null) return "no object: " + rest + "\n";
                PointerEventData right = new PointerEventData(EventSystem.current) { pointerId = -2 };
                foreach (IPointerDownHandler h in r.GetComponents<IPointerDownHandler>()) h.OnPointerDown(right);
                foreach (IPointerUpHandler h in r.GetComponents<IPointerUpHandler>()) h.OnPointerUp(right);
                Frames(10);
                return "";
            case "drag":// the left button pressed on one object, moved, and let go over the middle of another
                string[] d = SplitAfterName(rest, x => FindPointable(x) != null);
                Component from = FindPointable(d[0]), to = d.Length < 2 ? null : FindPointable(d[1]);
                if (from == null || to == null) return "no object: " + rest + "\n";
                RectTransform over = (RectTransform)to.transform;
                Vector3 at = over.TransformPoint(over.rect.center);
                PointerEventData drag = new PointerEventData(EventSystem.current) { position = new Vector2(at.x, at.y) };
                foreach (IPointerDownHandler h in from.GetComponents<IPointerDownHandler>()) h.OnPointerDown(drag);
                foreach (IDragHandler h in from.GetComponents<IDragHandler>()) h.OnDrag(drag);
                foreach (IPointerUpHandler h in from.GetComponents<IPointerUpHandler>()) h.OnPointerUp(drag);
                Frames(10);
                return "";
            case "press":// a finger put on an object (at its middle, or dx dy pixels from it) and held there until release
                string[] pr = SplitAfterName(rest, x => FindPressable(x) != null);
                Component on = FindPressable(pr[0]);
                if (on == null) return "no object: " + pr[0] + "\n";
                RectTransform ort = (RectTransform)on.transform;
                Vector3 mid = ort.TransformPoint(ort.rect.center);
                string[] by = pr.Length > 1 ? pr[1].Split(' ') : new[] { "0", "0" };
                PointerEventData finger = new PointerEventData(EventSystem.current) { position = new Vector2(mid.x + float.Parse(by[0]), mid.y + float.Parse(by[1])), pointerId = pressed.Count };
                pressed[on.gameObject] = finger;
                foreach (IPointerDownHandler h in on.GetComponents<IPointerDownHandler>()) h.OnPointerDown(finger);
                foreach (IPointerEnterHandler h in on.GetComponents<IPointerEnterHandler>()) h.OnPointerEnter(finger);
                Frames(2);
                return "";
            case "release":// the finger of press lifted
                Component off = FindPressable(rest);
                if (off == null || !pressed.Remove(off.gameObject, out PointerEventData lift)) return "not pressed: " + rest + "\n";
                foreach (IPointerUpHandler h in off.GetComponents<IPointerUpHandler>()) h.OnPointerUp(lift);
                foreach (IPointerExitHandler h in off.GetComponents<IPointerExitHandler>()) h.OnPointerExit(lift);
                Frames(2);
                return "";
            case "key":
                string[] k = rest.Split(' ');
                Input.SetKey((KeyCode)Enum.Parse(typeof(KeyCode), k[1]), k[0] == "down");
                Frames(2);
                return "";
            case "type":
                string[] t = SplitAfterName(rest, x => Find<InputField>(x) != null);
                InputField f = Find<InputField>(t[0]);
                if (f == null) return "no input field: " + t[0] + "\n";
                f.text = t.Length > 1 ? t[1] : "";
                f.onEndEdit.Invoke(f.text);
                Frames(2);
                return "";
            case "pointer":
                string[] xy = rest.Split(' ');
                Input.SetMousePosition(new Vector3(float.Parse(xy[0]), float.Parse(xy[1]), 0));
                EngineLoop.Run(2, FrameTime);
                return "";
            case "show":
                return Show();
            case "quit":
                Application.Quit();
                return "";
        }
        return "commands: step [n] | click <path or label> | rclick <path or label> | drag <from> <to> | press <path or label> [dx dy] | release <path or label> | key down|up <KeyCode> | type <path> <text> | pointer <x> <y> | show | quit\n";
    }

    // "name rest" split after the shortest leading run of words that names an object (a path or label may hold spaces).
    static string[] SplitAfterName(string line, Func<string, bool> names)
    {
        string[] parts = line.Split(' ', 2);
        for (int sp = line.IndexOf(' '); !names(parts[0]) && (sp = line.IndexOf(' ', sp + 1)) > 0;)
            parts = new[] { line.Substring(0, sp), line.Substring(sp + 1) };
        return parts;
    }

    // What the pointer can press: a button, else a text, by path or label.
    static Component FindPointable(string key) { return (Component)Find<Button>(key) ?? Find<Text>(key); }

    // What a finger can press and hold: an object that takes pointer down or enter (a virtual key, the rocker, a button).
    static Component FindPressable(string key) { return Find<MonoBehaviour>(key, c => c is IPointerDownHandler || c is IPointerEnterHandler); }

    static string PathOf(Transform t) { return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name; }

    // A component by its object's path ("Canvas/Panel/Button") or by the text of a Text under it.
    static T Find<T>(string key, Func<T, bool> can = null) where T : Component
    {
        T[] all = UnityEngine.Object.FindObjectsOfType<T>().Where(c => can == null || can(c)).ToArray();
        return all.FirstOrDefault(c => PathOf(c.transform) == key || PathOf(c.transform).EndsWith("/" + key))
            ?? all.FirstOrDefault(c => c.GetComponentsInChildren<Text>().Any(x => x.text == key))
            ?? all.FirstOrDefault(c => BesideLabel(c.transform, key));
    }

    // "label/name": the object named name beside a text reading label (e.g. "怪物/ShrinkButton", the + of the 怪物 node);
    // "part/label": the object inside the part of the screen named part whose own text reads label (e.g. "ObjectSelect/史莱姆").
    static bool BesideLabel(Transform t, string key)
    {
        int i = key.LastIndexOf('/');
        if (i < 0 || t.parent == null) return false;
        string a = key.Substring(0, i), b = key.Substring(i + 1);
        foreach (Transform s in t.parent)
            if (t.name == b && s.GetComponent<Text>() != null && s.GetComponent<Text>().text == a) return true;
        foreach (Transform s in t)
            if (PathOf(t).Contains("/" + a + "/") && s.GetComponent<Text>() != null && s.GetComponent<Text>().text == b) return true;
        return false;
    }

    // A link "<a href=x>label</a>" in a clickable text, by its label: the pointer goes to the middle of the label, the
    // text's characters taken as spread evenly over its rect.
    static IPointerClickHandler FindLink(string label, PointerEventData e)
    {
        var link = new System.Text.RegularExpressions.Regex(@"<a href=[^>\s]+>(.*?)</a>");
        var tag = new System.Text.RegularExpressions.Regex(@"<[^>]*>");
        foreach (Text t in UnityEngine.Object.FindObjectsOfType<Text>().Where(x => x.enabled && x is IPointerClickHandler))
            foreach (System.Text.RegularExpressions.Match m in link.Matches(t.text))
            {
                if (tag.Replace(m.Groups[1].Value, "").Trim() != label) continue;
                int start = tag.Replace(t.text.Substring(0, m.Index), "").Length, len = tag.Replace(t.text, "").Length;
                int mid = start + tag.Replace(m.Groups[1].Value, "").Length / 2;
                Rect rc = t.rectTransform.rect;
                Vector3 p = t.rectTransform.TransformPoint(new Vector3(rc.x + (mid + 0.5f) / len * rc.width, rc.center.y, 0));
                e.position = new Vector2(p.x, p.y);
                return (IPointerClickHandler)t;
            }
        return null;
    }

    // The screen: the main camera, each active object with a text, by path.
    public static string Show()
    {
        var sb = new StringBuilder("scene: " + SceneManager.GetActiveScene().name + "\n");
        if (Camera.main != null)
            sb.Append("camera: ").Append(Camera.main.transform.position.x.ToString("0.##")).Append(", ").Append(Camera.main.transform.position.y.ToString("0.##"))
              .Append(" size ").Append(Camera.main.orthographicSize.ToString("0.##")).Append('\n');
        foreach (Text x in UnityEngine.Object.FindObjectsOfType<Text>().Where(x => x.enabled && !string.IsNullOrEmpty(x.text)))
            sb.Append(PathOf(x.transform)).Append(": ").Append(x.text.Replace("\n", " / ")).Append('\n');
        foreach (InputField x in UnityEngine.Object.FindObjectsOfType<InputField>())
            sb.Append(PathOf(x.transform)).Append(" [input]: ").Append(x.text).Append('\n');
        foreach (SpriteRenderer x in UnityEngine.Object.FindObjectsOfType<SpriteRenderer>().Where(x => x.enabled && x.sprite != null))
            sb.Append(PathOf(x.transform)).Append(" [sprite]: ").Append(x.sprite.name).Append(" at ")
              .Append(x.transform.position.x.ToString("0.##")).Append(", ").Append(x.transform.position.y.ToString("0.##"))
              .Append(Mathf.RoundToInt(x.transform.eulerAngles.z) % 360 != 0 ? " turned " + Mathf.RoundToInt(x.transform.eulerAngles.z) : "")
              .Append(x.flipX ? " flipped x" : "").Append(x.flipY ? " flipped y" : "")
              .Append(x.color.a < 1 ? " alpha " + x.color.a.ToString("0.##") : "").Append('\n');
        foreach (LineRenderer x in UnityEngine.Object.FindObjectsOfType<LineRenderer>().Where(x => x.enabled && x.positionCount > 1))
            sb.Append(PathOf(x.transform)).Append(" [line]: ").Append(string.Join(" to ", Enumerable.Range(0, x.positionCount)
              .Select(i => x.GetPosition(i).x.ToString("0.##") + ", " + x.GetPosition(i).y.ToString("0.##")))).Append('\n');
        foreach (Toggle x in UnityEngine.Object.FindObjectsOfType<Toggle>())
            sb.Append(PathOf(x.transform)).Append(" [toggle]: ").Append(x.isOn ? "on" : "off").Append('\n');
        return sb.ToString();
    }
}
