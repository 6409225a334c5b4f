// Stand-in for UnityEngine.Texture, Texture2D and TextureFormat (Unity engine, UnityEngine.CoreModule).
using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
    public enum TextureFormat { RGBA32 = 4 }

    public class Texture : Object
    {
        protected int textureWidth;
        protected int textureHeight;

        public int width => textureWidth;
        public int height => textureHeight;
    }

    public class Texture2D : Texture
    {
        private readonly Color[] pixels;
        private static uint[] crcTable;

        /// <summary>
        /// The textureFormat and mipChain arguments are ignored: pixels are always kept as Color
        /// values at a single level, whereas Unity stores the chosen format and adds mip levels
        /// when mipChain is true.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            textureWidth = width;
            textureHeight = height;
            pixels = new Color[width * height];
        }

        public void SetPixels(Color[] colors)
        {
            if (colors.Length != pixels.Length)
            {
                throw new ArgumentException("Array size must be width * height of the texture.");
            }
            Array.Copy(colors, pixels, pixels.Length);
        }

        /// <summary>
        /// Does nothing here, whereas Unity uploads the pixel changes to the GPU and, with
        /// makeNoLongerReadable, frees the CPU copy; so the pixels always stay readable.
        /// </summary>
        public void Apply(bool updateMipmaps = true, bool makeNoLongerReadable = false) { }

        public byte[] EncodeToPNG()
        {
            int w = width, h = height;
            byte[] raw = new byte[h * (w * 4 + 1)];
            int index = 0;
            for (int row = h - 1; row >= 0; row--)
            {
                raw[index++] = 0;
                for (int x = 0; x < w; x++)
                {
                    Color c = pixels[row * w + x];
                    raw[index++] = ToByte(c.r);
                    raw[index++] = ToByte(c.g);
                    raw[index++] = ToByte(c.b);
                    raw[index++] = ToByte(c.a);
                }
            }

            byte[] compressed;
            using (MemoryStream zipped = new MemoryStream())
            {
                using (ZLibStream zlib = new ZLibStream(zipped, CompressionLevel.Optimal, true))
                {
                    zlib.Write(raw, 0, raw.Length);
                }
                compressed = zipped.ToArray();
            }

            byte[] header = new byte[13];
            WriteBigEndian(header, 0, (uint)w);
            WriteBigEndian(header, 4, (uint)h);
            header[8] = 8;
            header[9] = 6;

            using (MemoryStream png = new MemoryStream())
            {
                png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
                WriteChunk(png, "IHDR", header);
                WriteChunk(png, "IDAT", compressed);
                WriteChunk(png, "IEND", Array.Empty<byte>());
                return png.ToArray();
            }
        }

        private static byte ToByte(float value) => (byte)Math.Round(Math.Clamp(value, 0f, 1f) * 255f);

        private static void WriteBigEndian(byte[] buffer, int offset, uint value)
        {
            buffer[offset] = (byte)(value >> 24);
            buffer[offset + 1] = (byte)(value >> 16);
            buffer[offset + 2] = (byte)(value >> 8);
            buffer[offset + 3] = (byte)value;
        }

        private static void WriteChunk(Stream stream, string type, byte[] data)
        {
            byte[] length = new byte[4];
            WriteBigEndian(length, 0, (uint)data.Length);
            stream.Write(length, 0, 4);
            byte[] typeBytes = Encoding.ASCII.GetBytes(type);
            stream.Write(typeBytes, 0, 4);
            stream.Write(data, 0, data.Length);
            uint crc = Crc(Crc(0xFFFFFFFFu, typeBytes), data) ^ 0xFFFFFFFFu;
            byte[] crcBytes = new byte[4];
            WriteBigEndian(crcBytes, 0, crc);
            stream.Write(crcBytes, 0, 4);
        }

        private static uint Crc(uint crc, byte[] data)
        {
            if (crcTable == null)
            {
                uint[] table = new uint[256];
                for (uint n = 0; n < 256; n++)
                {
                    uint c = n;
                    for (int k = 0; k < 8; k++)
                    {
                        c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
                    }
                    table[n] = c;
                }
                crcTable = table;
            }
            foreach (byte b in data)
            {
                crc = crcTable[(crc ^ b) & 0xFF] ^ (crc >> 8);
            }
            return crc;
        }
    }
}
