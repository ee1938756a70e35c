/*
 * Stores raw API JSON text in a WeldaNex.Cache under the "ApiCache" root and rebuilds typed
 * responses from that text on request.
 */
using UnityEngine;
using App.Model;

namespace App.Data
{
  public static class APICache
  {
    private const string RootKeyName = "ApiCache";
    private static readonly WeldaNex.Cache cache = new WeldaNex.Cache(RootKeyName);
    
    public static void Set(string text, string key)
    {
      cache.Set(text, key);
    }
    
    /// <summary>
    /// Missing or empty text gives null; otherwise a blank T parses the text through CreateNew, and
    /// the as-cast gives null if that returns some other type.
    /// </summary>
    public static T GetFromJson<T>(string key) where T : APIResponse, new()
    {
      string jsonText = cache.GetString(key);

      if (string.IsNullOrEmpty(jsonText))
      {
        return null;
      }

      T t = new T();
      return t.CreateNew(jsonText) as T;
    }

    /// <summary>
    /// The id is appended to the key with no separator, so key "user" and id "12" store under
    /// "user12"; GetFromJsonWithId must get the same pair.
    /// </summary>
    public static void SetWithId(string jsonText, string id, string key)
    {
      APICache.Set(jsonText, key + id);
    }

    public static T GetFromJsonWithId<T>(string key, string id) where T : APIResponse, new()
    {
      return APICache.GetFromJson<T>(key + id);
    }

    public static void Delete(string key)
    {
      cache.Delete(key);
    }


    public static void Clear()
    {
      cache.Clear();
    }
  } // class APICache
}
