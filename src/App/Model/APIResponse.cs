/*
 * Turns server JSON into response models and records each answer's outcome and error handling.
 * Create maps the JSON text onto the subclass's public fields, and the private ReadResponseResult
 * then reads "error_code" and "message" from the same text. CreateWithList also maps "items" and
 * passes them to SetList. For answers built from a WWW, Received works out the request's ids from
 * the URL and caches the answer when it succeeded. SaveCache and CreateFromCacheById use the same
 * cache key plus id, so a later read returns what was stored. HTTP failures go through
 * ReadResponseResult(WWW) instead.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using LitJson;
using UnityEngine;
using App.Data;

namespace App.Model
{
  /// <summary>
  /// Base of every API answer: the model's fields at the top level of a JSON object, a list under
  /// "items", and "error_code" (0 or an ErrorCode) with "message".
  /// </summary>
  public abstract class APIResponse : AppModel
  {
    /// <summary>
    /// How the app reacts to each code (ErrorCode's comments); a code not listed is Fatal.
    /// </summary>
    private static readonly Dictionary<ErrorCode, ErrorHandleType> HandleTypes = new Dictionary<ErrorCode, ErrorHandleType>
    {
      { ErrorCode.NoError, ErrorHandleType.NotError },
      { ErrorCode.ServerTimeout, ErrorHandleType.Retryable },
      { ErrorCode.InparsableResponse, ErrorHandleType.Retryable },
      { ErrorCode.ApiLoadError, ErrorHandleType.Retryable },
      { ErrorCode.InvalidRequest, ErrorHandleType.Interruption },
      { ErrorCode.InvalidUser, ErrorHandleType.GoToRegistration },
      { ErrorCode.AssetBundleLoadError, ErrorHandleType.Retryable },
      { ErrorCode.UrlNotFound, ErrorHandleType.Retryable },
      { ErrorCode.InternalServerError, ErrorHandleType.Retryable },
      { ErrorCode.UnderMaintenance, ErrorHandleType.QuitApplication },
      { ErrorCode.ShopPriceChanged, ErrorHandleType.ForceSceneReload },
      { ErrorCode.InAppPurchaseFailed, ErrorHandleType.Interruption },
      { ErrorCode.GetProductDataFailed, ErrorHandleType.Interruption },
      { ErrorCode.InAppPurchaseCanceled, ErrorHandleType.Interruption },
      { ErrorCode.AlreadyBought, ErrorHandleType.Interruption },
      { ErrorCode.DataLocked, ErrorHandleType.Interruption },
      { ErrorCode.AppBroken, ErrorHandleType.QuitApplication },
    };

    public bool Success { get; private set; }
    public string Message { get; private set; }
    public ErrorCode ErrorCode { get; private set; }
    public ErrorHandleType ErrorHandleType { get; private set; }
    public APIRetryInfo RetryInfo { get; set; }

    /// <summary>
    /// The request's ids joined as GameAPI joins them ("" for none); part of the cache key.
    /// </summary>
    private string cacheId = string.Empty;

    protected APIResponse()
    {
      // A response counts as a success until a result is read; CreateFromCache<T> builds a new T
      // only to ask for its cache key.
      Success = true;
    }

    /// <summary>
    /// Null: the answer is never cached.
    /// </summary>
    protected abstract string GetCacheKey();

    public abstract APIResponse CreateNew(WWW www);

    public abstract APIResponse CreateNew(string jsonText);

    protected virtual void SetList(AppModel[] items)
    {
      // Only CreateWithList calls this, and only when "items" is present, so only list models need
      // to override it.
      throw new NotSupportedException();
    }

    /// <summary>
    /// Null: nothing cached, so the request is sent.
    /// </summary>
    public virtual APIResponse CreateFromCache(string id)
    {
      return null;
    }

    public static T Create<T>(WWW www) where T : APIResponse, new()
    {
      // The text is mapped first; Received then sets cacheId from the URL and saves the cache only
      // for a successful answer.
      return Received(Create<T>(www.text), www);
    }

    public static T Create<T>(string jsonText) where T : APIResponse, new()
    {
      T response = JsonMapper.ToObject<T>(jsonText);
      // The text is parsed a second time for the result fields; Parse throws JsonException when
      // the top level is not an object.
      response.ReadResponseResult(Parse(jsonText));
      return response;
    }

    public static TList CreateWithList<TList, TItem>(WWW www) where TList : APIResponse, new() where TItem : AppModel
    {
      return Received(CreateWithList<TList, TItem>(www.text), www);
    }

    public static TList CreateWithList<TList, TItem>(string jsonText) where TList : APIResponse, new() where TItem : AppModel
    {
      TList response = Create<TList>(jsonText);
      JsonData data = Parse(jsonText);
      if (data.ContainsKey("items") && data["items"] != null)
      {
        // The "items" value is written back out as JSON and mapped as TItem[]; when it is missing
        // or null, SetList is not called and the list stays as the mapping left it.
        response.SetList(JsonMapper.ToObject<TItem[]>(data["items"].ToJson()));
      }
      return response;
    }

    public static T CreateFromCache<T>() where T : APIResponse, new()
    {
      return APICache.GetFromJson<T>(new T().GetCacheKey());
    }

    public static T CreateFromCacheById<T>(string id) where T : APIResponse, new()
    {
      T response = APICache.GetFromJsonWithId<T>(new T().GetCacheKey(), id);
      if (response != null)
      {
        // The id is kept so that a later SaveCache on this response writes back under the same id;
        // a null id becomes "".
        response.cacheId = id ?? string.Empty;
      }
      return response;
    }

    /// <summary>
    /// Success is stored as given and is not derived from the code, so callers must keep the two
    /// consistent.
    /// </summary>
    public void SetResponseResult(bool success, string message, ErrorCode code, ErrorHandleType handleType, APIRetryInfo retryInfo)
    {
      Success = success;
      Message = message;
      ErrorCode = code;
      ErrorHandleType = handleType;
      RetryInfo = retryInfo;
    }

    /// <summary>
    /// An HTTP failure ("404 Not Found"): 404 and anything without a 5xx status is UrlNotFound, 503
    /// UnderMaintenance, any other 5xx InternalServerError.
    /// </summary>
    public void ReadResponseResult(WWW www)
    {
      int status;
      string error = www.error ?? string.Empty;
      // Splitting an empty error gives one empty part, so index 0 always exists. "404 Not Found"
      // gives 404, "503 Service Unavailable" gives 503, and text with no leading number leaves
      // status 0, which becomes UrlNotFound (Retryable).
      int.TryParse(error.Split(' ')[0], out status);
      ErrorCode code = status == 503 ? ErrorCode.UnderMaintenance
        : status >= 500 && status < 600 ? ErrorCode.InternalServerError : ErrorCode.UrlNotFound;
      string message = Localization.Get(code == ErrorCode.UnderMaintenance ? "under_maintenance" : "failed_to_get_data_retryable");
      // The current RetryInfo is passed back, so a Retryable failure can still be sent again after
      // OK.
      SetResponseResult(false, message, code, HandleTypeOf(code), RetryInfo);
    }

    /// <summary>
    /// Stores this model under its cache key (plus the request's ids), so a fromCache call answers it.
    /// </summary>
    public void SaveCache()
    {
      string key = GetCacheKey();
      if (string.IsNullOrEmpty(key))
      {
        // LoginResult returns null here, so a login answer is never stored.
        return;
      }
      JsonWriter writer = new JsonWriter();
      writer.WriteObjectStart();
      // Only public instance fields are written. Properties such as Success are left out, which
      // gives the cache the same shape as a server answer.
      foreach (FieldInfo field in GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
      {
        writer.WritePropertyName(field.Name);
        JsonMapper.ToJson(field.GetValue(this), writer);
      }
      writer.WritePropertyName("error_code");
      writer.Write((int)ErrorCode);
      writer.WritePropertyName("message");
      writer.Write(Message);
      writer.WriteObjectEnd();
      // For example, a GameList fetched with "?pc_soft_id=3" is stored under "c_game_list" with id
      // "3".
      APICache.SetWithId(writer.ToString(), cacheId, key);
    }

    private static ErrorHandleType HandleTypeOf(ErrorCode code)
    {
      ErrorHandleType handleType;
      return HandleTypes.TryGetValue(code, out handleType) ? handleType : ErrorHandleType.Fatal;
    }

    private void ReadResponseResult(JsonData data)
    {
      // A missing or null error_code counts as NoError. A number outside ErrorCode still casts,
      // and HandleTypeOf then makes it Fatal, so error_code 999 with no message shows the
      // "failed_to_get_data" text.
      ErrorCode code = data.ContainsKey("error_code") && data["error_code"] != null ? (ErrorCode)(int)data["error_code"] : ErrorCode.NoError;
      ErrorHandleType handleType = HandleTypeOf(code);
      JsonData message = data.ContainsKey("message") ? data["message"] : null;
      string text = message != null && message.IsString ? (string)message : string.Empty;
      if (code != ErrorCode.NoError && string.IsNullOrEmpty(text))
      {
        // A missing or non-string message is replaced by localized text only when there is an
        // error; the retryable wording is used only for Retryable codes.
        text = Localization.Get(handleType == ErrorHandleType.Retryable ? "failed_to_get_data_retryable" : "failed_to_get_data");
      }
      // RetryInfo is cleared on this path.
      SetResponseResult(code == ErrorCode.NoError, text, code, handleType, null);
    }

    private static JsonData Parse(string jsonText)
    {
      JsonData data = JsonMapper.ToObject(jsonText);
      if (data == null || !data.IsObject)
      {
        throw new JsonException("The answer is not a JSON object.");
      }
      return data;
    }

    private static T Received<T>(T response, WWW www) where T : APIResponse
    {
      // cacheId must be set before SaveCache, which stores under it.
      response.cacheId = IdsOf(www.url);
      if (response.Success)
      {
        response.SaveCache();
      }
      return response;
    }

    /// <summary>
    /// The request's "*_id" query values but market_id, sorted and joined by commas as GameAPI joins
    /// the ids it reads the cache with ("character/list?pc_soft_id=3&amp;sid=x" gives "3").
    /// </summary>
    private static string IdsOf(string url)
    {
      List<int> ids = new List<int>();
      int query = url == null ? -1 : url.IndexOf('?');
      if (query >= 0)
      {
        foreach (string pair in url.Substring(query + 1).Split('&'))
        {
          string[] nameValue = pair.Split('=');
          int id;
          // A pair that does not split into exactly two parts, or whose value is not an integer,
          // is skipped. "?a_id=5&stage_id=2&market_id=9&b_id=x" collects 5 and 2.
          if (nameValue.Length == 2 && nameValue[0].EndsWith("_id") && nameValue[0] != "market_id" && int.TryParse(nameValue[1], out id))
          {
            ids.Add(id);
          }
        }
      }
      // Sorting makes the result independent of parameter order, so the example gives "2,5"; a URL
      // with no query gives "".
      ids.Sort();
      return string.Join(",", ids);
    }
  }
}
