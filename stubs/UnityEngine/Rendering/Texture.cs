// Stand-in for Unity: Texture, Texture2D and RenderTexture (size and stored pixels; images keep their file bytes, nothing is decoded for drawing).
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }
    public enum TextureWrapMode { Repeat = 0, Clamp = 1, Mirror = 2, MirrorOnce = 3 }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
        public TextureWrapMode wrapMode { get; set; }
    }

    public sealed class Texture2D : Texture
    {
        Color[] pixels;
        byte[] fileBytes;

        public TextureFormat format { get; private set; } = TextureFormat.RGBA32;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            this.width = width; this.height = height; format = textureFormat;
            pixels = new Color[width * height];
        }

        // Takes the size from a PNG or JPEG header and keeps the file bytes; pixels stay blank.
        public bool LoadImage(byte[] data)
        {
            // On data that is neither PNG nor JPEG this returns false and leaves the size and
            // pixels as they were, whereas Unity replaces the texture with a small placeholder
            // image.
            if (data == null || !ReadSize(data, out int w, out int h)) return false;
            width = w; height = h;
            pixels = new Color[w * h];
            fileBytes = data;
            return true;
        }

        static bool ReadSize(byte[] d, out int w, out int h)
        {
            w = h = 0;
            if (d.Length >= 24 && d[0] == 0x89 && d[1] == 'P' && d[2] == 'N' && d[3] == 'G')
            {
                w = d[16] << 24 | d[17] << 16 | d[18] << 8 | d[19];
                h = d[20] << 24 | d[21] << 16 | d[22] << 8 | d[23];
                return true;
            }
            if (d.Length > 4 && d[0] == 0xFF && d[1] == 0xD8)
            {
                for (int i = 2; i + 9 < d.Length;)
                {
                    if (d[i] != 0xFF) { i++; continue; }
                    int marker = d[i + 1];
                    if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
                    {
                        h = d[i + 5] << 8 | d[i + 6];
                        w = d[i + 7] << 8 | d[i + 8];
                        return true;
                    }
                    i += 2 + (d[i + 2] << 8 | d[i + 3]);
                }
            }
            return false;
        }

        public Color[] GetPixels() => (Color[])pixels.Clone();
        public void SetPixels(Color[] colors) { pixels = (Color[])colors.Clone(); fileBytes = null; }
        /// <summary>
        /// Copies nothing, unlike Unity, which reads from the active render target: the pixels keep
        /// their old values and only the loaded file is dropped.
        /// </summary>
        public void ReadPixels(Rect source, int destX, int destY) { fileBytes = null; }

        // The loaded file as it was, or the stored pixels written as an RGBA PNG.
        public byte[] EncodeToPNG()
        {
            // A loaded PNG comes back byte for byte, where Unity would encode the texture's
            // pixels.
            if (fileBytes != null && fileBytes[0] == 0x89) return (byte[])fileBytes.Clone();
            var raw = new MemoryStream();
            for (int y = height - 1; y >= 0; y--)
            {
                raw.WriteByte(0);
                for (int x = 0; x < width; x++)
                {
                    var c = pixels[y * width + x];
                    raw.WriteByte(B(c.r)); raw.WriteByte(B(c.g)); raw.WriteByte(B(c.b)); raw.WriteByte(B(c.a));
                }
            }
            var z = new MemoryStream();
            using (var zs = new ZLibStream(z, CompressionLevel.Optimal, true)) raw.WriteTo(zs);
            var png = new MemoryStream();
            png.Write(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10 });
            var ihdr = new byte[13];
            Be(ihdr, 0, width); Be(ihdr, 4, height);
            ihdr[8] = 8; ihdr[9] = 6;
            Chunk(png, "IHDR", ihdr);
            Chunk(png, "IDAT", z.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static byte B(float f) => (byte)Mathf.RoundToInt(Mathf.Clamp01(f) * 255f);
        static void Be(byte[] b, int at, int v) { b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v; }
        static void Chunk(Stream s, string type, byte[] data)
        {
            var head = new byte[8];
            Be(head, 0, data.Length);
            for (int i = 0; i < 4; i++) head[4 + i] = (byte)type[i];
            s.Write(head, 0, 8);
            s.Write(data, 0, data.Length);
            uint crc = 0xFFFFFFFF;
            foreach (var b in head[4..]) crc = Crc(crc, b);
            foreach (var b in data) crc = Crc(crc, b);
            var tail = new byte[4];
            Be(tail, 0, (int)~crc);
            s.Write(tail, 0, 4);
        }
        static uint Crc(uint crc, byte b)
        {
            crc ^= b;
            for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
            return crc;
        }
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active { get; set; }
        /// <summary>
        /// The depth argument, which sets Unity's depth-buffer bits, is ignored here.
        /// </summary>
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
    }
}
