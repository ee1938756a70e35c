/*
 * Login response carrying a session id and a decryption key. When built from a WWW, it stores the
 * id in Session, loads the key into Decryptor and then blanks the key field. When built from JSON
 * text, neither step runs. Caching and lists are unsupported.
 */
using System.Security.Cryptography;
using App.Data;
using UnityEngine;

namespace App.Model
{
  public class LoginResult : APIResponse
  {
    public string sid;
    public string decrypt_key;

    protected override string GetCacheKey()
    {
      return null;
    }

    protected override void SetList(AppModel[] items)
    {
      throw new System.NotSupportedException();
    }

    public override APIResponse CreateNew(WWW www)
    {
      LoginResult result = Create<LoginResult>(www);
      result.SaveSessionId();
      result.SetKey();
      return result;
    }

    public override APIResponse CreateNew(string jsonText)
    {
      return Create<LoginResult>(jsonText);
    }

    public override APIResponse CreateFromCache(string id)
    {
      throw new System.NotSupportedException();
    }

    //internal

    void SaveSessionId()
    {
      if (Success && !string.IsNullOrEmpty(sid))
        Session.ID = sid;
    }

    /// <summary>
    /// Sets Session.ID again under the same guard. The key is blanked even after a
    /// CryptographicException, but other exceptions skip the clearing.
    /// </summary>
    void SetKey()
    {
      if (Success && !string.IsNullOrEmpty(decrypt_key))
      {
        Session.ID = sid;
        try{
          Decryptor.Instance.LoadKey(decrypt_key);
        }catch(CryptographicException e){
          Debug.LogError(e.ToString());
        }

        ClearSecret();
      }
    }

    /// <summary>
    /// Keeps the loaded key from staying on this response object.
    /// </summary>
    void ClearSecret()
    {
      decrypt_key = string.Empty;
    }
  }
}
