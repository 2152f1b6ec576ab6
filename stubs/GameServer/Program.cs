// Stand-in for the game's online server (not in the project): listens on this machine, reads the client's frames
// ("[L]" + 4-byte little-endian length + UTF-8 "[T]{..}[T]" + JsonTI JSON, as SocketReceive/ClientControl send them),
// answers each request from its store folder with one frame of JsonTI JSON, one request at a time. Game_Online's
// NetMessage frames (after its "[CI]") go to Ghosts, which relays them to the other players of the same level.
//   dotnet GameServer.dll [--port 8888] [--store ./ServerData]
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Newtonsoft.Json.Linq;

public class GameServer
{
    static readonly byte[] LengthSymbol = Encoding.UTF8.GetBytes("[L]");
    readonly Requests requests;
    readonly Ghosts ghosts = new Ghosts();
    TcpListener listener;

    public int Port { get; private set; }

    public GameServer(string storeFolder)
    {
        requests = new Requests(new Store(storeFolder));
    }

    public static int Main(string[] args)
    {
        Console.OutputEncoding = Encoding.UTF8;
        int port = int.Parse(Setting(args, "--port", "8888"));
        string store = Setting(args, "--store", Path.Combine(Directory.GetCurrentDirectory(), "ServerData"));
        GameServer server = new GameServer(store);
        server.Start(port);
        Console.WriteLine("game server on port " + server.Port + ", store " + Path.GetFullPath(store));
        Thread.Sleep(Timeout.Infinite);
        return 0;
    }

    static string Setting(string[] args, string option, string fallback)
    {
        int i = Array.IndexOf(args, option);
        return i >= 0 && i + 1 < args.Length ? args[i + 1] : fallback;
    }

    // Starts listening (port 0 = a free one) and returns at once.
    public void Start(int port)
    {
        listener = new TcpListener(IPAddress.Any, port);
        listener.Start();
        Port = ((IPEndPoint)listener.LocalEndpoint).Port;
        new Thread(Accept) { IsBackground = true }.Start();
    }

    public void Stop()
    {
        listener.Stop();
    }

    void Accept()
    {
        while (true)
        {
            Socket s;
            try { s = listener.AcceptSocket(); }
            catch (Exception) { return; }
            new Thread(() => Serve(s)) { IsBackground = true }.Start();
        }
    }

    // One connection: frames in, one reply frame per request.
    void Serve(Socket s)
    {
        var buffer = new List<byte>();
        var session = new Requests.Session { address = ((IPEndPoint)s.LocalEndPoint).Address.MapToIPv4().ToString(), port = Port };
        byte[] chunk = new byte[65536];
        try
        {
            while (true)
            {
                int n = s.Receive(chunk);
                if (n <= 0) break;
                for (int i = 0; i < n; i++) buffer.Add(chunk[i]);
                string payload;
                while ((payload = TakeFrame(buffer)) != null)
                {
                    JObject q = Request(payload);
                    if (ghosts.Takes(s, q)) continue; // OL messages: relayed to the other players, no reply
                    string reply;
                    lock (requests) reply = requests.Answer(q, session);
                    lock (s) s.Send(Frame(reply));
                }
            }
        }
        catch (Exception e) when (e is SocketException || e is ObjectDisposedException) { }
        finally { ghosts.Leave(s); s.Close(); }
    }

    // The payload of one whole frame at the start of the buffer, or null while it is incomplete.
    static string TakeFrame(List<byte> buffer)
    {
        int head = LengthSymbol.Length + 4;
        if (buffer.Count < head) return null;
        for (int i = 0; i < LengthSymbol.Length; i++)
            if (buffer[i] != LengthSymbol[i]) throw new IOException("frame without [L]");
        int length = BitConverter.ToInt32(buffer.GetRange(LengthSymbol.Length, 4).ToArray(), 0);
        if (buffer.Count < head + length) return null;
        string payload = Encoding.UTF8.GetString(buffer.GetRange(head, length).ToArray());
        buffer.RemoveRange(0, head + length);
        return payload;
    }

    // "[T]{transfer info}[T]{JsonTI}" -> the JsonTI object.
    static JObject Request(string payload)
    {
        if (payload.StartsWith("[T]"))
            payload = payload.Substring(payload.IndexOf("[T]", 3) + 3);
        return JObject.Parse(payload);
    }

    public static byte[] Frame(string content)
    {
        byte[] body = Encoding.UTF8.GetBytes(content);
        byte[] frame = new byte[LengthSymbol.Length + 4 + body.Length];
        LengthSymbol.CopyTo(frame, 0);
        BitConverter.GetBytes(body.Length).CopyTo(frame, LengthSymbol.Length);
        body.CopyTo(frame, LengthSymbol.Length + 4);
        return frame;
    }
}
