// Stand-in for the Unity engine's ImageConversion (Texture2D.EncodeToPNG / LoadImage): writes and
// reads 8-bit RGBA PNG for real (zlib through System.IO.Compression); other image files are not read.
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    public static class ImageConversion
    {
        /// <summary>The texture as a PNG (RGBA, 8 bits a channel), rows written top first as the engine does.</summary>
        public static byte[] EncodeToPNG(this Texture2D tex)
        {
            // Output is always 8-bit RGBA whatever the texture's format, while the engine writes
            // no alpha channel for an RGB24 texture.
            int w = tex.width, h = tex.height;
            Color32[] px = tex.GetPixels32();
            byte[] raw = new byte[h * (w * 4 + 1)];
            for (int y = 0; y < h; y++)
            {
                int o = y * (w * 4 + 1);
                raw[o] = 0;
                for (int x = 0; x < w; x++)
                {
                    Color32 c = px[(h - 1 - y) * w + x];
                    raw[o + 1 + x * 4] = c.r; raw[o + 2 + x * 4] = c.g; raw[o + 3 + x * 4] = c.b; raw[o + 4 + x * 4] = c.a;
                }
            }
            MemoryStream z = new MemoryStream();
            using (ZLibStream zs = new ZLibStream(z, CompressionLevel.Optimal, true)) zs.Write(raw, 0, raw.Length);
            MemoryStream png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
            byte[] ihdr = new byte[13];
            WriteBE(ihdr, 0, (uint)w); WriteBE(ihdr, 4, (uint)h); ihdr[8] = 8; ihdr[9] = 6;
            Chunk(png, "IHDR", ihdr);
            Chunk(png, "IDAT", z.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        /// <summary>Reads a non-interlaced 8-bit RGB or RGBA PNG into the texture; false for anything else.</summary>
        public static bool LoadImage(this Texture2D tex, byte[] data)
        {
            if (data == null || data.Length < 8 || data[0] != 137 || data[1] != 80) return false;
            int pos = 8, w = 0, h = 0, type = 0;
            MemoryStream idat = new MemoryStream();
            while (pos + 8 <= data.Length)
            {
                int len = (int)ReadBE(data, pos); string name = System.Text.Encoding.ASCII.GetString(data, pos + 4, 4);
                if (name == "IHDR") { w = (int)ReadBE(data, pos + 8); h = (int)ReadBE(data, pos + 12); if (data[pos + 16] != 8 || data[pos + 20] != 0) return false; type = data[pos + 17]; }
                else if (name == "IDAT") idat.Write(data, pos + 8, len);
                else if (name == "IEND") break;
                pos += 12 + len;
            }
            int bpp = type == 6 ? 4 : type == 2 ? 3 : 0;
            if (bpp == 0 || w <= 0 || h <= 0) return false;
            idat.Position = 0;
            MemoryStream rawStream = new MemoryStream();
            using (ZLibStream zs = new ZLibStream(idat, CompressionMode.Decompress)) zs.CopyTo(rawStream);
            byte[] raw = rawStream.ToArray();
            int stride = w * bpp;
            byte[] prev = new byte[stride], cur = new byte[stride];
            Color32[] px = new Color32[w * h];
            for (int y = 0; y < h; y++)
            {
                int o = y * (stride + 1); byte f = raw[o];
                for (int i = 0; i < stride; i++)
                {
                    int a = i >= bpp ? cur[i - bpp] : 0, b = prev[i], c = i >= bpp ? prev[i - bpp] : 0, x = raw[o + 1 + i];
                    int p = a + b - c, pa = Math.Abs(p - a), pb = Math.Abs(p - b), pc = Math.Abs(p - c);
                    int pred = f == 1 ? a : f == 2 ? b : f == 3 ? (a + b) / 2 : f == 4 ? (pa <= pb && pa <= pc ? a : pb <= pc ? b : c) : 0;
                    cur[i] = (byte)(x + pred);
                }
                for (int xx = 0; xx < w; xx++)
                    px[(h - 1 - y) * w + xx] = new Color32(cur[xx * bpp], cur[xx * bpp + 1], cur[xx * bpp + 2], bpp == 4 ? cur[xx * bpp + 3] : (byte)255);
                byte[] t = prev; prev = cur; cur = t;
            }
            tex.Reinitialize(w, h);
            tex.SetPixels32(px);
            return true;
        }

        private static void Chunk(Stream s, string name, byte[] body)
        {
            byte[] head = new byte[8];
            WriteBE(head, 0, (uint)body.Length);
            System.Text.Encoding.ASCII.GetBytes(name, 0, 4, head, 4);
            s.Write(head, 0, 8); s.Write(body, 0, body.Length);
            byte[] crcIn = new byte[4 + body.Length];
            Array.Copy(head, 4, crcIn, 0, 4); Array.Copy(body, 0, crcIn, 4, body.Length);
            byte[] crc = new byte[4]; WriteBE(crc, 0, Crc32(crcIn));
            s.Write(crc, 0, 4);
        }
        private static uint Crc32(byte[] d)
        {
            uint c = 0xFFFFFFFF;
            foreach (byte b in d) { c ^= b; for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1; }
            return c ^ 0xFFFFFFFF;
        }
        private static void WriteBE(byte[] b, int o, uint v) { b[o] = (byte)(v >> 24); b[o + 1] = (byte)(v >> 16); b[o + 2] = (byte)(v >> 8); b[o + 3] = (byte)v; }
        private static uint ReadBE(byte[] b, int o) => (uint)(b[o] << 24 | b[o + 1] << 16 | b[o + 2] << 8 | b[o + 3]);
    }
}
