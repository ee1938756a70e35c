/*
 * Decrypts downloaded asset data with a Rijndael key and IV, which are themselves loaded from an
 * encoded text. Awake copies the built-in initial key and IV, zero-fills the BaseConfig originals,
 * and builds a Crypt that is used only to decode key text. LoadKey then sets Key and IV, either
 * from Awake or from a later call, and Decrypt returns null until both are set.
 */
using UnityEngine;
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Security.Cryptography;

namespace App.Data
{
  public class Decryptor : MonoBehaviour
  {
    public byte[] Key { get; private set; }
    public byte[] IV  { get; private set; }

    private byte[] _key = null;
    private byte[] _iv = null;
    private Crypt crypt;
    
    protected Decryptor()
    {
    }
    
    public static Decryptor Instance
    {
      get
      {
        return SingletonHelper<Decryptor>.GetInstance(true, false);
      }
    }
    
    private void Awake()
    {
      _key = new byte[BaseConfig.InitialKey.Length];
      _iv = new byte[BaseConfig.InitialIV.Length];
      System.Array.Copy(BaseConfig.InitialKey, _key, _key.Length);
      System.Array.Copy(BaseConfig.InitialIV, _iv, _iv.Length);
      // Zero-filled after the copy, so after Awake only _key and _iv hold the initial values.
      WeldaNex.ArrayUtil.Zerofill(BaseConfig.InitialKey);
      WeldaNex.ArrayUtil.Zerofill(BaseConfig.InitialIV);

      crypt = new Crypt(_key, _iv);

      if (BaseConfig.UseLocalEncryptionKey)
      {
        if(Key == null || Key.Length > 0)
        {
          LoadKey(BaseConfig.LocalEncryptionKey);
        }
      }
    }
    
    /// <summary>
    /// Needs non-empty input and a loaded Key and IV; it uses Rijndael's default mode and padding
    /// and reads the plaintext in 1024-byte chunks into memory.
    /// </summary>
    public byte[] Decrypt(byte[] encryptedData)
    {
      // KeyもしくはIVがなければパスする。
      if ((encryptedData == null) || (encryptedData.Length <= 0) || (Key == null) || (IV == null))
      {
        Debug.LogError("Failed to decrypt. Encrypted Data is empty.");
        return null;
      }
      
      using (Rijndael rijndaelCipher = Rijndael.Create())
      {
        rijndaelCipher.Key = Key;
        rijndaelCipher.IV  = IV;
        
        ICryptoTransform cryptoTransform = rijndaelCipher.CreateDecryptor(rijndaelCipher.Key, rijndaelCipher.IV);
        using (MemoryStream plainMemoryStream = new MemoryStream())
        {
          using (MemoryStream cipherMemoryStream = new MemoryStream(encryptedData))
          using (CryptoStream cryptoStream = new CryptoStream(cipherMemoryStream, cryptoTransform, CryptoStreamMode.Read))
          {
            byte[] readBytes = new byte[1024];
            
            int readSize = cryptoStream.Read(readBytes, 0, readBytes.Length);
            while (readSize > 0)
            {
              plainMemoryStream.Write(readBytes, 0, readSize);
              readSize = cryptoStream.Read(readBytes, 0, readBytes.Length);
            }
            
            cryptoStream.Flush();
          }
          return plainMemoryStream.ToArray();
        }
      }
    } // Decrypt()

    public void LoadKey(string encodedKey)
    {
      ReadKey(DecodeKey(encodedKey));
    }
    
    /// <summary>
    /// The Base64 text is decoded, decrypted with the initial key and IV through Crypt, and read as
    /// UTF-8.
    /// </summary>
    private string DecodeKey(string encodedText)
    {
      byte[] encryptedText = Convert.FromBase64String(encodedText);
      byte[] decryptedText = crypt.Decrypt(encryptedText);
      return Encoding.UTF8.GetString(decryptedText);
    }

    /// <summary>
    /// Expects at least two non-empty lines of comma-separated decimal bytes, the key first and
    /// then the IV; "1,2\n3,4" gives Key {1,2} and IV {3,4}. Lines after the second are ignored,
    /// and a value that is not a number from 0 to 255 makes Byte.Parse throw.
    /// </summary>
    private void ReadKey(string text)
    {
      char[] splitChar = new char[] { '\r', '\n' };
      string[] keys = text.Split(splitChar, StringSplitOptions.RemoveEmptyEntries);

      if (keys.Length < 2)
      {
        Debug.LogError("invalid format");
        throw new ArgumentException(@"invalid format");
      }

      // カンマ区切りで取得する
      char[] SPLIT_TOKEN = new char[] { ',' };
      string[] masterKeyBytes = keys[0].Split(SPLIT_TOKEN);
      System.Collections.Generic.List<byte> tempKey = new System.Collections.Generic.List<byte>();
      System.Collections.Generic.List<byte> tempIV = new System.Collections.Generic.List<byte>();

      foreach (string b in masterKeyBytes)
      {
        tempKey.Add(Byte.Parse(b));
      }
      
      string[] masterIvBytes = keys[1].Split(SPLIT_TOKEN);

      foreach (string b in masterIvBytes)
      {
        tempIV.Add(Byte.Parse(b));
      }

      // Both are set only after both lines parse, so a bad IV line leaves the previous Key and IV
      // in place.
      Key = tempKey.ToArray();
      IV = tempIV.ToArray();
    }
    
  } // class Decryptor
}
