// Stand-in for the Unity engine (UnityEngine): PNG encode/decode and a baseline JPEG encoder for Texture2D (rows bottom-up as in Unity). Not the real engine.
using System;
using System.IO;
using System.IO.Compression;
using UnityEngine;

namespace UnityStandIn
{
    internal static class ImageCodec
    {
        static readonly uint[] s_crc = MakeCrc();
        static uint[] MakeCrc()
        {
            var t = new uint[256];
            for (uint n = 0; n < 256; n++) { uint c = n; for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1; t[n] = c; }
            return t;
        }
        static uint Crc(byte[] b, int off, int len, uint c = 0xFFFFFFFFu) { for (int i = off; i < off + len; i++) c = s_crc[(c ^ b[i]) & 0xFF] ^ (c >> 8); return c; }

        static void Chunk(Stream s, string type, byte[] data)
        {
            var buf = new byte[4 + data.Length];
            for (int i = 0; i < 4; i++) buf[i] = (byte)type[i];
            Array.Copy(data, 0, buf, 4, data.Length);
            WriteBE(s, (uint)data.Length); s.Write(buf, 0, buf.Length); WriteBE(s, Crc(buf, 0, buf.Length) ^ 0xFFFFFFFFu);
        }
        static void WriteBE(Stream s, uint v) { s.WriteByte((byte)(v >> 24)); s.WriteByte((byte)(v >> 16)); s.WriteByte((byte)(v >> 8)); s.WriteByte((byte)v); }
        static int ReadBE(byte[] b, int o) => b[o] << 24 | b[o + 1] << 16 | b[o + 2] << 8 | b[o + 3];

        internal static byte[] EncodePng(int w, int h, Color32[] px, bool alpha)
        {
            int bpp = alpha ? 4 : 3;
            var raw = new MemoryStream();
            using (var z = new ZLibStream(raw, CompressionLevel.Optimal, true))
            {
                var row = new byte[1 + w * bpp];
                for (int y = h - 1; y >= 0; y--)
                {
                    for (int x = 0; x < w; x++)
                    {
                        var p = px[y * w + x]; int o = 1 + x * bpp;
                        row[o] = p.r; row[o + 1] = p.g; row[o + 2] = p.b; if (alpha) row[o + 3] = p.a;
                    }
                    z.Write(row, 0, row.Length);
                }
            }
            var ms = new MemoryStream();
            ms.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
            var ihdr = new byte[13];
            ihdr[0] = (byte)(w >> 24); ihdr[1] = (byte)(w >> 16); ihdr[2] = (byte)(w >> 8); ihdr[3] = (byte)w;
            ihdr[4] = (byte)(h >> 24); ihdr[5] = (byte)(h >> 16); ihdr[6] = (byte)(h >> 8); ihdr[7] = (byte)h;
            ihdr[8] = 8; ihdr[9] = (byte)(alpha ? 6 : 2);
            Chunk(ms, "IHDR", ihdr);
            Chunk(ms, "IDAT", raw.ToArray());
            Chunk(ms, "IEND", new byte[0]);
            return ms.ToArray();
        }

        // 8-bit non-interlaced PNGs of every colour type.
        internal static bool DecodePng(byte[] d, out int w, out int h, out Color32[] px)
        {
            w = h = 0; px = null;
            // Data that lacks the PNG signature, JPEG bytes included, gives false in this stub,
            // unlike Unity's ImageConversion.LoadImage, which also loads JPEG data.
            if (d.Length < 8 || d[0] != 137 || d[1] != 80 || d[2] != 78 || d[3] != 71) return false;
            int depth = 0, ctype = 0, interlace = 0; byte[] plte = null, trns = null;
            var idat = new MemoryStream();
            for (int o = 8; o + 8 <= d.Length;)
            {
                int len = ReadBE(d, o); string type = System.Text.Encoding.ASCII.GetString(d, o + 4, 4);
                if (len < 0 || o + 12 + len > d.Length) return false;
                int s = o + 8;
                if (type == "IHDR") { w = ReadBE(d, s); h = ReadBE(d, s + 4); depth = d[s + 8]; ctype = d[s + 9]; interlace = d[s + 12]; }
                else if (type == "PLTE") { plte = new byte[len]; Array.Copy(d, s, plte, 0, len); }
                else if (type == "tRNS") { trns = new byte[len]; Array.Copy(d, s, trns, 0, len); }
                else if (type == "IDAT") idat.Write(d, s, len);
                else if (type == "IEND") break;
                o += 12 + len;
            }
            if (w <= 0 || h <= 0 || depth != 8 || interlace != 0) return false;
            int ch = ctype == 0 ? 1 : ctype == 2 ? 3 : ctype == 3 ? 1 : ctype == 4 ? 2 : ctype == 6 ? 4 : 0;
            if (ch == 0 || (ctype == 3 && plte == null)) return false;
            int stride = w * ch;
            var data = new byte[(stride + 1) * h];
            try
            {
                idat.Position = 0;
                using var z = new ZLibStream(idat, CompressionMode.Decompress);
                int read = 0, n;
                while (read < data.Length && (n = z.Read(data, read, data.Length - read)) > 0) read += n;
                if (read < data.Length) return false;
            }
            catch (InvalidDataException) { return false; }
            var prev = new byte[stride]; var cur = new byte[stride];
            px = new Color32[w * h];
            for (int y = 0; y < h; y++)
            {
                int f = data[y * (stride + 1)];
                Array.Copy(data, y * (stride + 1) + 1, cur, 0, stride);
                for (int i = 0; i < stride; i++)
                {
                    int a = i >= ch ? cur[i - ch] : 0, b = prev[i], c = i >= ch ? prev[i - ch] : 0;
                    int v = f == 1 ? a : f == 2 ? b : f == 3 ? (a + b) >> 1 : f == 4 ? Paeth(a, b, c) : 0;
                    cur[i] = (byte)(cur[i] + v);
                }
                for (int x = 0; x < w; x++)
                {
                    int o = x * ch; Color32 p;
                    switch (ctype)
                    {
                        case 0: p = new Color32(cur[o], cur[o], cur[o], 255); break;
                        case 2: p = new Color32(cur[o], cur[o + 1], cur[o + 2], 255); break;
                        case 3: int k = cur[o] * 3; p = k + 2 < plte.Length ? new Color32(plte[k], plte[k + 1], plte[k + 2], trns != null && cur[o] < trns.Length ? trns[cur[o]] : (byte)255) : new Color32(0, 0, 0, 255); break;
                        case 4: p = new Color32(cur[o], cur[o], cur[o], cur[o + 1]); break;
                        default: p = new Color32(cur[o], cur[o + 1], cur[o + 2], cur[o + 3]); break;
                    }
                    px[(h - 1 - y) * w + x] = p;
                }
                var t = prev; prev = cur; cur = t;
            }
            return true;
        }
        static int Paeth(int a, int b, int c) { int p = a + b - c, pa = Math.Abs(p - a), pb = Math.Abs(p - b), pc = Math.Abs(p - c); return pa <= pb && pa <= pc ? a : pb <= pc ? b : c; }

        // ---- baseline JPEG (4:4:4, standard tables) ----
        static readonly int[] s_zigzag = { 0, 1, 8, 16, 9, 2, 3, 10, 17, 24, 32, 25, 18, 11, 4, 5, 12, 19, 26, 33, 40, 48, 41, 34, 27, 20, 13, 6, 7, 14, 21, 28, 35, 42, 49, 56, 57, 50, 43, 36, 29, 22, 15, 23, 30, 37, 44, 51, 58, 59, 52, 45, 38, 31, 39, 46, 53, 60, 61, 54, 47, 55, 62, 63 };
        static readonly int[] s_qLuma = { 16, 11, 10, 16, 24, 40, 51, 61, 12, 12, 14, 19, 26, 58, 60, 55, 14, 13, 16, 24, 40, 57, 69, 56, 14, 17, 22, 29, 51, 87, 80, 62, 18, 22, 37, 56, 68, 109, 103, 77, 24, 35, 55, 64, 81, 104, 113, 92, 49, 64, 78, 87, 103, 121, 120, 101, 72, 92, 95, 98, 112, 100, 103, 99 };
        static readonly int[] s_qChroma = { 17, 18, 24, 47, 99, 99, 99, 99, 18, 21, 26, 66, 99, 99, 99, 99, 24, 26, 56, 99, 99, 99, 99, 99, 47, 66, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99 };
        static readonly byte[] s_dcLumaBits = { 0, 1, 5, 1, 1, 1, 1, 1, 1, 0, 0, 0, 0, 0, 0, 0 };
        static readonly byte[] s_dcChromaBits = { 0, 3, 1, 1, 1, 1, 1, 1, 1, 1, 1, 0, 0, 0, 0, 0 };
        static readonly byte[] s_dcVals = { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11 };
        static readonly byte[] s_acLumaBits = { 0, 2, 1, 3, 3, 2, 4, 3, 5, 5, 4, 4, 0, 0, 1, 0x7d };
        static readonly byte[] s_acLumaVals = {
            0x01,0x02,0x03,0x00,0x04,0x11,0x05,0x12,0x21,0x31,0x41,0x06,0x13,0x51,0x61,0x07,0x22,0x71,0x14,0x32,0x81,0x91,0xa1,0x08,0x23,0x42,0xb1,0xc1,0x15,0x52,0xd1,0xf0,
            0x24,0x33,0x62,0x72,0x82,0x09,0x0a,0x16,0x17,0x18,0x19,0x1a,0x25,0x26,0x27,0x28,0x29,0x2a,0x34,0x35,0x36,0x37,0x38,0x39,0x3a,0x43,0x44,0x45,0x46,0x47,0x48,0x49,
            0x4a,0x53,0x54,0x55,0x56,0x57,0x58,0x59,0x5a,0x63,0x64,0x65,0x66,0x67,0x68,0x69,0x6a,0x73,0x74,0x75,0x76,0x77,0x78,0x79,0x7a,0x83,0x84,0x85,0x86,0x87,0x88,0x89,
            0x8a,0x92,0x93,0x94,0x95,0x96,0x97,0x98,0x99,0x9a,0xa2,0xa3,0xa4,0xa5,0xa6,0xa7,0xa8,0xa9,0xaa,0xb2,0xb3,0xb4,0xb5,0xb6,0xb7,0xb8,0xb9,0xba,0xc2,0xc3,0xc4,0xc5,
            0xc6,0xc7,0xc8,0xc9,0xca,0xd2,0xd3,0xd4,0xd5,0xd6,0xd7,0xd8,0xd9,0xda,0xe1,0xe2,0xe3,0xe4,0xe5,0xe6,0xe7,0xe8,0xe9,0xea,0xf1,0xf2,0xf3,0xf4,0xf5,0xf6,0xf7,0xf8,
            0xf9,0xfa };
        static readonly byte[] s_acChromaBits = { 0, 2, 1, 2, 4, 4, 3, 4, 7, 5, 4, 4, 0, 1, 2, 0x77 };
        static readonly byte[] s_acChromaVals = {
            0x00,0x01,0x02,0x03,0x11,0x04,0x05,0x21,0x31,0x06,0x12,0x41,0x51,0x07,0x61,0x71,0x13,0x22,0x32,0x81,0x08,0x14,0x42,0x91,0xa1,0xb1,0xc1,0x09,0x23,0x33,0x52,0xf0,
            0x15,0x62,0x72,0xd1,0x0a,0x16,0x24,0x34,0xe1,0x25,0xf1,0x17,0x18,0x19,0x1a,0x26,0x27,0x28,0x29,0x2a,0x35,0x36,0x37,0x38,0x39,0x3a,0x43,0x44,0x45,0x46,0x47,0x48,
            0x49,0x4a,0x53,0x54,0x55,0x56,0x57,0x58,0x59,0x5a,0x63,0x64,0x65,0x66,0x67,0x68,0x69,0x6a,0x73,0x74,0x75,0x76,0x77,0x78,0x79,0x7a,0x82,0x83,0x84,0x85,0x86,0x87,
            0x88,0x89,0x8a,0x92,0x93,0x94,0x95,0x96,0x97,0x98,0x99,0x9a,0xa2,0xa3,0xa4,0xa5,0xa6,0xa7,0xa8,0xa9,0xaa,0xb2,0xb3,0xb4,0xb5,0xb6,0xb7,0xb8,0xb9,0xba,0xc2,0xc3,
            0xc4,0xc5,0xc6,0xc7,0xc8,0xc9,0xca,0xd2,0xd3,0xd4,0xd5,0xd6,0xd7,0xd8,0xd9,0xda,0xe2,0xe3,0xe4,0xe5,0xe6,0xe7,0xe8,0xe9,0xea,0xf2,0xf3,0xf4,0xf5,0xf6,0xf7,0xf8,
            0xf9,0xfa };

        static (int code, int len)[] Huffman(byte[] bits, byte[] vals)
        {
            var t = new (int, int)[256]; int code = 0, k = 0;
            for (int l = 1; l <= 16; l++) { for (int i = 0; i < bits[l - 1]; i++) t[vals[k++]] = (code++, l); code <<= 1; }
            return t;
        }

        sealed class BitWriter
        {
            public readonly MemoryStream s = new MemoryStream(); int acc, n;
            public void Put(int code, int len)
            {
                for (int i = len - 1; i >= 0; i--)
                {
                    acc = acc << 1 | (code >> i & 1);
                    if (++n == 8) { s.WriteByte((byte)acc); if (acc == 0xFF) s.WriteByte(0); acc = 0; n = 0; }
                }
            }
            public void Flush() { while (n != 0) Put(1, 1); }
        }

        static int[] Quant(int[] baseTable, int quality)
        {
            quality = Math.Max(1, Math.Min(100, quality));
            int scale = quality < 50 ? 5000 / quality : 200 - quality * 2;
            var q = new int[64];
            for (int i = 0; i < 64; i++) q[i] = Math.Max(1, Math.Min(255, (baseTable[i] * scale + 50) / 100));
            return q;
        }

        internal static byte[] EncodeJpeg(int w, int h, Color32[] px, int quality)
        {
            int[] ql = Quant(s_qLuma, quality), qc = Quant(s_qChroma, quality);
            var ms = new MemoryStream();
            void Marker(int m, byte[] payload) { ms.WriteByte(0xFF); ms.WriteByte((byte)m); int l = payload.Length + 2; ms.WriteByte((byte)(l >> 8)); ms.WriteByte((byte)l); ms.Write(payload, 0, payload.Length); }
            ms.WriteByte(0xFF); ms.WriteByte(0xD8);
            Marker(0xE0, new byte[] { (byte)'J', (byte)'F', (byte)'I', (byte)'F', 0, 1, 1, 0, 0, 1, 0, 1, 0, 0 });
            var dqt = new byte[130];
            dqt[0] = 0; dqt[65] = 1;
            for (int i = 0; i < 64; i++) { dqt[1 + i] = (byte)ql[s_zigzag[i]]; dqt[66 + i] = (byte)qc[s_zigzag[i]]; }
            Marker(0xDB, dqt);
            Marker(0xC0, new byte[] { 8, (byte)(h >> 8), (byte)h, (byte)(w >> 8), (byte)w, 3, 1, 0x11, 0, 2, 0x11, 1, 3, 0x11, 1 });
            var dht = new MemoryStream();
            void Table(int cls, byte[] bits, byte[] vals) { dht.WriteByte((byte)cls); dht.Write(bits, 0, 16); dht.Write(vals, 0, vals.Length); }
            Table(0x00, s_dcLumaBits, s_dcVals); Table(0x10, s_acLumaBits, s_acLumaVals); Table(0x01, s_dcChromaBits, s_dcVals); Table(0x11, s_acChromaBits, s_acChromaVals);
            Marker(0xC4, dht.ToArray());
            Marker(0xDA, new byte[] { 3, 1, 0x00, 2, 0x11, 3, 0x11, 0, 63, 0 });
            var dcL = Huffman(s_dcLumaBits, s_dcVals); var acL = Huffman(s_acLumaBits, s_acLumaVals);
            var dcC = Huffman(s_dcChromaBits, s_dcVals); var acC = Huffman(s_acChromaBits, s_acChromaVals);
            var bw = new BitWriter();
            var cos = new double[8, 8];
            for (int x = 0; x < 8; x++) for (int u = 0; u < 8; u++) cos[x, u] = Math.Cos((2 * x + 1) * u * Math.PI / 16);
            int[] prevDc = new int[3];
            var blk = new double[3][]; for (int c = 0; c < 3; c++) blk[c] = new double[64];
            var columnDct = new double[64];
            for (int by = 0; by < h; by += 8)
                for (int bx = 0; bx < w; bx += 8)
                {
                    for (int y = 0; y < 8; y++)
                        for (int x = 0; x < 8; x++)
                        {
                            int sx = Math.Min(bx + x, w - 1), sy = Math.Min(by + y, h - 1);
                            var p = px.Length == 0 ? new Color32(0, 0, 0, 255) : px[(h - 1 - sy) * w + sx];
                            double r = p.r, g = p.g, b = p.b;
                            blk[0][y * 8 + x] = 0.299 * r + 0.587 * g + 0.114 * b - 128;
                            blk[1][y * 8 + x] = -0.168736 * r - 0.331264 * g + 0.5 * b;
                            blk[2][y * 8 + x] = 0.5 * r - 0.418688 * g - 0.081312 * b;
                        }
                    for (int c = 0; c < 3; c++)
                    {
                        var q = c == 0 ? ql : qc;
                        var coef = new int[64];
                        for (int v = 0; v < 8; v++)
                            for (int x = 0; x < 8; x++) { double s = 0; for (int y = 0; y < 8; y++) s += blk[c][y * 8 + x] * cos[y, v]; columnDct[v * 8 + x] = s; }
                        for (int v = 0; v < 8; v++)
                            for (int u = 0; u < 8; u++)
                            {
                                double s = 0; for (int x = 0; x < 8; x++) s += columnDct[v * 8 + x] * cos[x, u];
                                s *= 0.25 * (u == 0 ? Math.Sqrt(0.5) : 1) * (v == 0 ? Math.Sqrt(0.5) : 1);
                                coef[v * 8 + u] = (int)Math.Round(s / q[v * 8 + u]);
                            }
                        var dc = c == 0 ? dcL : dcC; var ac = c == 0 ? acL : acC;
                        int diff = coef[0] - prevDc[c]; prevDc[c] = coef[0];
                        PutValue(bw, dc, 0, diff);
                        int run = 0;
                        for (int i = 1; i < 64; i++)
                        {
                            int a = coef[s_zigzag[i]];
                            if (a == 0) { run++; continue; }
                            while (run > 15) { bw.Put(ac[0xF0].code, ac[0xF0].len); run -= 16; }
                            PutValue(bw, ac, run << 4, a);
                            run = 0;
                        }
                        if (run > 0) bw.Put(ac[0].code, ac[0].len);
                    }
                }
            bw.Flush();
            var body = bw.s.ToArray(); ms.Write(body, 0, body.Length);
            ms.WriteByte(0xFF); ms.WriteByte(0xD9);
            return ms.ToArray();
        }

        static void PutValue(BitWriter bw, (int code, int len)[] table, int runBits, int v)
        {
            int a = Math.Abs(v), cat = 0; while (a >> cat != 0) cat++;
            var e = table[runBits | cat];
            bw.Put(e.code, e.len);
            if (cat > 0) bw.Put(v < 0 ? v + (1 << cat) - 1 : v, cat);
        }
    }
}
