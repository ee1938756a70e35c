// Stand-in for the game's API server: image bundles (zip with one blank PNG) and the encrypted bundle key.
using System.Buffers.Binary;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Text;

namespace ApiServer;

public static class Bundle
{
    static readonly byte[] BlankPng = MakePng(4, 4);

    /// <summary>The stand-in engine's bundle format: a zip, one entry per asset; here one "NAME.png".</summary>
    public static byte[] Zip(string name)
    {
        using var ms = new MemoryStream();
        using (var zip = new ZipArchive(ms, ZipArchiveMode.Create, true))
        using (var s = zip.CreateEntry(name + ".png").Open())
            s.Write(BlankPng);
        return ms.ToArray();
    }

    /// <summary>
    /// What Decryptor.LoadKey reads (src/App/Data/Decryptor.cs): the key and IV bytes as two lines of
    /// comma-separated values, AES-CBC (PKCS7) encrypted with BaseConfig.InitialKey/InitialIV (32 and 16
    /// zero bytes), base64-encoded.
    /// </summary>
    public static string EncryptKey(byte[] key, byte[] iv)
    {
        var text = Encoding.UTF8.GetBytes(string.Join(",", key) + "\n" + string.Join(",", iv));
        using var aes = Aes.Create();
        aes.Key = new byte[32];
        return Convert.ToBase64String(aes.EncryptCbc(text, new byte[16]));
    }

    /// <summary>A white RGB PNG of the given size.</summary>
    static byte[] MakePng(int w, int h)
    {
        var raw = new byte[h * (1 + w * 3)];
        for (int y = 0; y < h; y++)
            Array.Fill(raw, (byte)255, y * (1 + w * 3) + 1, w * 3); // filter byte 0, then white pixels
        using var z = new MemoryStream();
        using (var zs = new ZLibStream(z, CompressionLevel.Optimal, true)) zs.Write(raw);

        var ihdr = new byte[13];
        BinaryPrimitives.WriteInt32BigEndian(ihdr, w);
        BinaryPrimitives.WriteInt32BigEndian(ihdr.AsSpan(4), h);
        ihdr[8] = 8; // bit depth; colour type 2 (RGB), default compression, filter, no interlace
        ihdr[9] = 2;

        using var png = new MemoryStream();
        png.Write([0x89, (byte)'P', (byte)'N', (byte)'G', 0x0D, 0x0A, 0x1A, 0x0A]);
        Chunk(png, "IHDR", ihdr);
        Chunk(png, "IDAT", z.ToArray());
        Chunk(png, "IEND", []);
        return png.ToArray();
    }

    static void Chunk(Stream png, string type, byte[] data)
    {
        var body = Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
        Span<byte> n = stackalloc byte[4];
        BinaryPrimitives.WriteInt32BigEndian(n, data.Length);
        png.Write(n);
        png.Write(body);
        BinaryPrimitives.WriteUInt32BigEndian(n, Crc32(body));
        png.Write(n);
    }

    static uint Crc32(byte[] data)
    {
        uint c = 0xFFFFFFFF;
        foreach (byte b in data)
        {
            c ^= b;
            for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
        }
        return ~c;
    }
}
