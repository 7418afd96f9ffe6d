// Stands in for Android.Graphics (Mono.Android): Color, Bitmap and BitmapFactory. DecodeFile decodes
// PNG files (the format the app's own QR images are saved in); for other formats it returns null,
// as Android does for a file it cannot decode.
using System;
using System.IO;
using System.IO.Compression;

namespace Android.Graphics
{
    public struct Color
    {
        readonly int argb;
        public Color(int argb) { this.argb = argb; }
        public Color(byte r, byte g, byte b, byte a) { argb = (a << 24) | (r << 16) | (g << 8) | b; }
        public byte A => (byte)(argb >> 24);
        public byte R => (byte)(argb >> 16);
        public byte G => (byte)(argb >> 8);
        public byte B => (byte)argb;
        public int ToArgb() => argb;
    }

    public class Bitmap
    {
        readonly int[] pixels;
        internal Bitmap(int width, int height, int[] pixels) { Width = width; Height = height; this.pixels = pixels; }
        public int Width { get; }
        public int Height { get; }
        /// <summary>
        /// There is no range check: an x beyond Width reads a pixel from the next row, whereas
        /// Android throws for coordinates outside the bitmap.
        /// </summary>
        public int GetPixel(int x, int y) => pixels[y * Width + x];

        public sealed class Config
        {
            public static readonly Config Argb8888 = new Config();
        }
    }

    public static class BitmapFactory
    {
        public class Options
        {
            public Bitmap.Config InPreferredConfig { get; set; }
        }

        public static Bitmap DecodeFile(string pathName, Options opts)
        {
            // opts is ignored here, so InPreferredConfig has no effect.
            try { return DecodePng(File.ReadAllBytes(pathName)); }
            catch (IOException) { return null; }
        }

        static int BigEndian(byte[] b, int i) => (b[i] << 24) | (b[i + 1] << 16) | (b[i + 2] << 8) | b[i + 3];

        static Bitmap DecodePng(byte[] file)
        {
            byte[] signature = { 137, 80, 78, 71, 13, 10, 26, 10 };
            if (file.Length < 8 || !new ArraySegment<byte>(file, 0, 8).AsSpan().SequenceEqual(signature)) return null;
            int width = 0, height = 0, depth = 0, colorType = 0, interlace = 0;
            byte[] palette = null, alpha = null;
            var data = new MemoryStream();
            for (int pos = 8; pos + 8 <= file.Length;)
            {
                int length = BigEndian(file, pos);
                string type = System.Text.Encoding.ASCII.GetString(file, pos + 4, 4);
                int at = pos + 8;
                if (type == "IHDR") { width = BigEndian(file, at); height = BigEndian(file, at + 4); depth = file[at + 8]; colorType = file[at + 9]; interlace = file[at + 12]; }
                else if (type == "PLTE") palette = new ArraySegment<byte>(file, at, length).ToArray();
                else if (type == "tRNS") alpha = new ArraySegment<byte>(file, at, length).ToArray();
                else if (type == "IDAT") data.Write(file, at, length);
                else if (type == "IEND") break;
                pos = at + length + 4;
            }
            // Interlaced and 16-bit PNGs give null in this stub, unlike Android, which decodes
            // both.
            if (interlace != 0 || depth == 16) return null;
            int channels = colorType == 2 ? 3 : colorType == 4 ? 2 : colorType == 6 ? 4 : 1;
            int bpp = Math.Max(1, channels * depth / 8), stride = (width * channels * depth + 7) / 8;
            var raw = new byte[height * (stride + 1)];
            data.Position = 2; // zlib header
            using (var inflate = new DeflateStream(data, CompressionMode.Decompress))
                for (int read = 0, n; read < raw.Length && (n = inflate.Read(raw, read, raw.Length - read)) > 0;) read += n;

            var pixels = new int[width * height];
            var prior = new byte[stride];
            var line = new byte[stride];
            for (int y = 0; y < height; y++)
            {
                int filter = raw[y * (stride + 1)];
                Array.Copy(raw, y * (stride + 1) + 1, line, 0, stride);
                for (int i = 0; i < stride; i++)
                {
                    int a = i >= bpp ? line[i - bpp] : 0, b = prior[i], c = i >= bpp ? prior[i - bpp] : 0;
                    int p = a + b - c, pa = Math.Abs(p - a), pb = Math.Abs(p - b), pc = Math.Abs(p - c);
                    int predictor = filter == 1 ? a : filter == 2 ? b : filter == 3 ? (a + b) / 2 : filter == 4 ? (pa <= pb && pa <= pc ? a : pb <= pc ? b : c) : 0;
                    line[i] = (byte)(line[i] + predictor);
                }
                for (int x = 0; x < width; x++)
                {
                    int Sample(int channel)
                    {
                        int bit = (x * channels + channel) * depth;
                        return depth == 8 ? line[bit / 8] : (line[bit / 8] >> (8 - depth - bit % 8)) & ((1 << depth) - 1);
                    }
                    int r, g, bl, al = 255;
                    if (colorType == 3) { int i = Sample(0); r = palette[i * 3]; g = palette[i * 3 + 1]; bl = palette[i * 3 + 2]; if (alpha != null && i < alpha.Length) al = alpha[i]; }
                    else if (colorType == 0 || colorType == 4) { r = g = bl = Sample(0) * 255 / ((1 << depth) - 1); if (colorType == 4) al = Sample(1); }
                    else { r = Sample(0); g = Sample(1); bl = Sample(2); if (colorType == 6) al = Sample(3); }
                    pixels[y * width + x] = new Color((byte)r, (byte)g, (byte)bl, (byte)al).ToArgb();
                }
                var swap = prior; prior = line; line = swap;
            }
            return new Bitmap(width, height, pixels);
        }
    }
}
