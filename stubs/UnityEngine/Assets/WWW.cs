// Stand-in for Unity: WWW (reads file:// URLs, the phone package's jar:file://…!/assets (the streaming assets) and plain paths from disk; done from the next frame on, as a download is;
// other URLs end with an error).
using System;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        readonly byte[] data;
        Texture2D tex;

        public string url { get; }
        public string error { get; }
        readonly int frame = Time.frameCount;
        public bool isDone => Time.frameCount > frame;
        public float progress => isDone ? 1f : 0f;
        public override bool keepWaiting => !isDone;
        public byte[] bytes => data ?? new byte[0];
        public string text => data == null ? "" : Encoding.UTF8.GetString(data);

        public WWW(string url)
        {
            this.url = url;
            string path = url;
            if (path.StartsWith("jar:file://") && path.Contains("!/assets")) path = Application.streamingAssetsPath + path.Substring(path.IndexOf("!/assets") + 8);// the phone package's assets
            else if (path.StartsWith("file://")) path = path.Substring(7);
            else if (path.Contains("://")) { error = "Cannot connect to destination host"; return; }
            if (Path.DirectorySeparatorChar == '/') path = path.Replace('\\', '/');
            try { data = File.ReadAllBytes(path); }
            catch (Exception e) { error = e is FileNotFoundException || e is DirectoryNotFoundException ? "404 Not Found" : e.Message; }
        }

        public Texture2D texture
        {
            get
            {
                // The texture is built once and reused on later reads, whereas Unity's WWW creates
                // a new Texture2D on every read.
                if (tex == null)
                {
                    tex = new Texture2D(2, 2) { name = Path.GetFileNameWithoutExtension(url) };
                    if (data != null) tex.LoadImage(data);
                }
                return tex;
            }
        }

        public AudioClip GetAudioClip() => GetAudioClip(false);
        public AudioClip GetAudioClip(bool threeD) => data == null ? null : AudioClip.FromFile(Path.GetFileNameWithoutExtension(url), data);

        /// <summary>
        /// This does nothing in this stub, unlike Unity, which aborts the download and releases its
        /// data.
        /// </summary>
        public void Dispose() { }
    }
}
