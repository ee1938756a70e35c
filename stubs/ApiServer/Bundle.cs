// Stand-in for the game's API server: image bundles (zip with one blank placeholder PNG) and the encrypted bundle key.
using System.IO.Compression;
using System.Security.Cryptography;
using System.Text;

namespace ApiServer;

public static class Bundle
{
    /// <summary>
    /// A blank placeholder PNG, 1x1 (the bytes of src/Resources/Textures/CharacterSelect/chracterDefault_pop.png);
    /// the engine stand-in makes the texture from the entry's name, so nothing decodes it.
    /// </summary>
    static readonly byte[] BlankPng =
    [
        0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A, 0x00, 0x00, 0x00, 0x0D,
        0x49, 0x48, 0x44, 0x52, 0x00, 0x00, 0x00, 0x01, 0x00, 0x00, 0x00, 0x01,
        0x08, 0x06, 0x00, 0x00, 0x00, 0x1F, 0x15, 0xC4, 0x89, 0x00, 0x00, 0x00,
        0x0B, 0x49, 0x44, 0x41, 0x54, 0x78, 0x9C, 0x63, 0x60, 0x00, 0x02, 0x00,
        0x00, 0x05, 0x00, 0x01, 0x7A, 0x5E, 0xAB, 0x3F, 0x00, 0x00, 0x00, 0x00,
        0x49, 0x45, 0x4E, 0x44, 0xAE, 0x42, 0x60, 0x82,
    ];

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
}
