using System.Security.Cryptography;

namespace App.Data
{
  /// <summary>
  /// AES-CBC with PKCS7 padding under a fixed key and IV.
  /// </summary>
  public class Crypt
  {
    private readonly byte[] key;
    private readonly byte[] iv;

    public Crypt(byte[] key_, byte[] iv_)
    {
      key = key_;
      iv = iv_;
    }

    public byte[] Decrypt(byte[] encrypted)
    {
      using (Aes aes = Aes.Create())
      {
        aes.Key = key;
        return aes.DecryptCbc(encrypted, iv, PaddingMode.PKCS7);
      }
    }
  }
}
