// Stand-in for Texture, Texture2D and RenderTexture: a Color[] pixel buffer; LoadImage decodes 8-bit PNG, EncodeToPNG writes a real PNG.
using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
    public enum RenderTextureFormat { ARGB32, Default, ARGBHalf, Depth, RFloat }
    public enum RenderTextureReadWrite { Default, Linear, sRGB }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public class RenderTexture : Texture
    {
        /// <summary>
        /// Only the size is kept, and depth, format and read/write mode are ignored, whereas Unity
        /// uses them to create the texture on the GPU.
        /// </summary>
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format, RenderTextureReadWrite readWrite)
        { this.width = width; this.height = height; }
        public void Release() { }
    }

    public class Texture2D : Texture
    {
        Color[] pixels;

        public Texture2D(int width, int height) { Resize(width, height); }

        void Resize(int w, int h) { width = w; height = h; pixels = new Color[w * h]; }

        // Unity's rows run bottom-up; PNG rows run top-down.
        public byte[] EncodeToPNG()
        {
            var raw = new byte[height * (width * 4 + 1)];
            int k = 0;
            for (int y = height - 1; y >= 0; y--)
            {
                raw[k++] = 0;
                for (int x = 0; x < width; x++)
                {
                    var c = pixels[y * width + x];
                    raw[k++] = To8(c.r); raw[k++] = To8(c.g); raw[k++] = To8(c.b); raw[k++] = To8(c.a);
                }
            }
            var zipped = new MemoryStream();
            using (var z = new ZLibStream(zipped, CompressionLevel.Optimal, true)) z.Write(raw, 0, raw.Length);
            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            var ihdr = new byte[13];
            PutInt(ihdr, 0, width); PutInt(ihdr, 4, height);
            ihdr[8] = 8; ihdr[9] = 6;
            Chunk(png, "IHDR", ihdr);
            Chunk(png, "IDAT", zipped.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        // Not a JPEG encoder: the stand-in writes the same PNG bytes.
        public byte[] EncodeToJPG() => EncodeToPNG();

        public bool LoadImage(byte[] data)
        {
            // Only PNG data is read here, so JPG bytes give false, while Unity's LoadImage also
            // accepts JPG.
            if (data == null || data.Length < 33 || data[0] != 137 || data[1] != 80 || data[2] != 78 || data[3] != 71) return false;
            int w = 0, h = 0, depth = 0, type = 0, interlace = 0;
            byte[] palette = null, alphas = null;
            var idat = new MemoryStream();
            for (int p = 8; p + 8 <= data.Length;)
            {
                int len = GetInt(data, p);
                string tag = Encoding.ASCII.GetString(data, p + 4, 4);
                int d = p + 8;
                if (d + len > data.Length) return false;
                if (tag == "IHDR") { w = GetInt(data, d); h = GetInt(data, d + 4); depth = data[d + 8]; type = data[d + 9]; interlace = data[d + 12]; }
                else if (tag == "PLTE") palette = data.AsSpan(d, len).ToArray();
                else if (tag == "tRNS") alphas = data.AsSpan(d, len).ToArray();
                else if (tag == "IDAT") idat.Write(data, d, len);
                else if (tag == "IEND") break;
                p = d + len + 4;
            }
            int channels = type switch { 0 => 1, 2 => 3, 3 => 1, 4 => 2, 6 => 4, _ => 0 };
            // Any bit depth other than 8 gives false here, whereas Unity also loads 16-bit PNGs.
            if (w <= 0 || h <= 0 || depth != 8 || channels == 0 || interlace != 0 || (type == 3 && palette == null)) return false;
            int stride = w * channels;
            var raw = new byte[h * stride];
            try
            {
                idat.Position = 0;
                using var z = new ZLibStream(idat, CompressionMode.Decompress);
                var prev = new byte[stride];
                var row = new byte[stride + 1];
                for (int y = 0; y < h; y++)
                {
                    z.ReadExactly(row, 0, row.Length);
                    for (int i = 0; i < stride; i++)
                    {
                        int a = i >= channels ? raw[y * stride + i - channels] : 0, b = prev[i], c = i >= channels ? prev[i - channels] : 0;
                        int f = row[0] switch { 1 => a, 2 => b, 3 => (a + b) / 2, 4 => Paeth(a, b, c), _ => 0 };
                        raw[y * stride + i] = (byte)(row[i + 1] + f);
                    }
                    Array.Copy(raw, y * stride, prev, 0, stride);
                }
            }
            catch (Exception) { return false; }
            Resize(w, h);
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                {
                    int s = y * stride + x * channels;
                    byte r, g, b, a = 255;
                    if (type == 3)
                    {
                        int ix = raw[s];
                        r = palette[ix * 3]; g = palette[ix * 3 + 1]; b = palette[ix * 3 + 2];
                        if (alphas != null && ix < alphas.Length) a = alphas[ix];
                    }
                    else if (channels <= 2) { r = g = b = raw[s]; if (channels == 2) a = raw[s + 1]; }
                    else { r = raw[s]; g = raw[s + 1]; b = raw[s + 2]; if (channels == 4) a = raw[s + 3]; }
                    pixels[(h - 1 - y) * w + x] = new Color(r / 255f, g / 255f, b / 255f, a / 255f);
                }
            return true;
        }

        static int Paeth(int a, int b, int c)
        {
            int p = a + b - c, pa = Math.Abs(p - a), pb = Math.Abs(p - b), pc = Math.Abs(p - c);
            return pa <= pb && pa <= pc ? a : pb <= pc ? b : c;
        }

        static byte To8(float v) => (byte)Math.Round(Math.Clamp(v, 0f, 1f) * 255f);
        static int GetInt(byte[] b, int i) => (b[i] << 24) | (b[i + 1] << 16) | (b[i + 2] << 8) | b[i + 3];
        static void PutInt(byte[] b, int i, int v) { b[i] = (byte)(v >> 24); b[i + 1] = (byte)(v >> 16); b[i + 2] = (byte)(v >> 8); b[i + 3] = (byte)v; }

        static void Chunk(Stream s, string tag, byte[] data)
        {
            var head = new byte[8];
            PutInt(head, 0, data.Length);
            Encoding.ASCII.GetBytes(tag, 0, 4, head, 4);
            s.Write(head);
            s.Write(data);
            uint crc = 0xFFFFFFFF;
            for (int i = 4; i < 8 + data.Length; i++)
            {
                crc ^= i < 8 ? head[i] : data[i - 8];
                for (int k = 0; k < 8; k++) crc = (crc >> 1) ^ (0xEDB88320 & (uint)-(int)(crc & 1));
            }
            var tail = new byte[4];
            PutInt(tail, 0, (int)~crc);
            s.Write(tail);
        }
    }
}
