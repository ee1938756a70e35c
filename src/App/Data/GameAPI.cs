/*
 * Sends HTTP GET requests to the API server as coroutines and passes a parsed APIResponse to a
 * callback, optionally serving it from the local API cache instead. Each request polls its WWW
 * every 0.1 s and fails with a Retryable timeout when progress stalls; otherwise the response
 * template parses the result or records the failure. Retryable failures carry an APIRetryInfo with
 * the URL, callback, ids and templates, which Retry replays without the cache. The callback, when
 * given, runs once per request on every path, success or failure.
 */
using UnityEngine;
using System;
using System.Collections;
using App.Model;
using WeldaNex;

namespace App.Data
{
  public class GameAPI : MonoBehaviour
  {
    //-------------------------------------------------------------------------------
    //  Public
    //-------------------------------------------------------------------------------
    public delegate void Callback(APIResponse response);
    
    public static GameAPI Instance
    {
      get
      {
        return SingletonHelper<GameAPI>.GetInstance(false, false);
      }
    }

    /// <summary>
    /// T is only a template: its CreateNew or CreateFromCache produces the response that is
    /// returned.
    /// </summary>
    protected void Send<T>(string url, Callback callback, bool fromCache = false,
                                int[] ids = null, bool showLoading = true) where T : APIResponse, new()
    {
      T response = new T();
      T cachedResponse = null;
      StartCoroutine(this.Send(response, cachedResponse, url, callback, fromCache, ids, showLoading));
    }
    
    public void Retry(APIRetryInfo retryInfo)
    {
      // fromCache is false, so a retry goes to the network; Send builds APIRetryInfo only when
      // cachedResponse is null, so the cached template it stores there is null.
      StartCoroutine(this.Send(retryInfo.responseTemplete, retryInfo.cachedResponseTemplate, retryInfo.url, retryInfo.callback, false,
                               retryInfo.ids, retryInfo.showLoading));
    }
    
    IEnumerator Send(APIResponse response, APIResponse cachedResponse, string url, Callback callback, bool fromCache = false,
                     int[] ids = null, bool showLoading = true)
    {
      if (showLoading)
      {
        ShowLoading();
      }

      // Array.Sort reorders the caller's array in place; sorting makes the same ids in any order
      // give the same cache argument.
      if (ids != null)
      {
        Array.Sort(ids);
      }
      
      if (fromCache && !BaseConfig.DisableApiCache)
      {
        // A null from CreateFromCache counts as a miss and falls through to the request.
        cachedResponse = response.CreateFromCache(ArrayUtil.ToString(ids, ','));
      }
      
      if (cachedResponse == null)
      {
        //リクエスト開始
        Debug.Log(url);
        WWW www = new WWW(url);
        
        // httpレスポンスタイムアウトの判定(httpリクエストが返ってこない)
        float startTime = Time.time; // プログレスバーが1に変わらない場合のタイムアウト計時
        float elapsedTime = 0;
        float progressBefore = 0;
        bool timeout = false;
        
        APIRetryInfo retryInfo = new APIRetryInfo(url, callback, ids, showLoading, response, cachedResponse);

        while (!www.isDone && www.error == null)
        {
          // Polled every 0.1 s instead of every frame.
          yield return new WaitForSeconds(0.1f);

          // 前回より進捗度が進んでいれば、計測開始時間を更新
          // WWWクラスはhttpリスエストが返ってきていないタイミングでもprogressがあがり、最後には 1 でとまる実装になっている
          // https://forum.unity3d.com/threads/webplayer-based-game-with-progress-bar.179326/

          // Unityのドキュメント
          // public float progress;	Returns a floating point number between 0.0 and 1.0 that specifies how much of the requested
          // data has been downloaded. Returns 0.0 until the first bytes have been downloaded.

          // UnityのManualにはリクエストがないことも避けられない(~2秒程度)ので、タイムアウトの計測はそこを抜いた方がいいと書かれている
          // 「最初のバイトが届いていない場合は、サーバーにリクエストする前にパケットの遅延がまずないかを確認し、
          //  遅延がない場合はタイムアウト以降にプログレスバーの水増しをします。」
          if (progressBefore != www.progress)
          {
            startTime = Time.time;
            progressBefore = www.progress;
          }
          
          // Measured since progress last changed; with ApiTimeout 10 and progress staying at 0,
          // the request fails about 10 s after it starts.
          elapsedTime = Time.time - startTime;

          if (IsTimeoutEnabled && BaseConfig.ApiTimeout <= elapsedTime)
          {
            Debug.LogError("Server Timeout");
            Debug.LogError(url);
            www.Dispose();
            // The timed-out response is marked failed in place and still goes to the callback
            // below.
            response.SetResponseResult(false, Localization.Get("server_timeout"), ErrorCode.ServerTimeout, ErrorHandleType.Retryable, retryInfo);
            timeout = true;
            break;
          }
        }
        
        if (!timeout)
        {
          // Debug delay, applied only when ApiDebugWait is positive, after the download and before
          // parsing.
          if (BaseConfig.ApiDebugWait > 0)
          {
            yield return new WaitForSeconds(BaseConfig.ApiDebugWait);
          }

          if (www.error == null)
          {
            try
            {
              // CreateNew replaces response with the parsed object; retry info is attached only
              // when that object reports a Retryable error.
              response = response.CreateNew(www);
              if(response.ErrorHandleType == ErrorHandleType.Retryable)
              {
                response.RetryInfo = retryInfo;
              }

              if (!response.Success)
              {
                Debug.LogError(url);
              }
            }
            catch (LitJson.JsonException e)
            {
              Debug.LogError(e.Message);
              Debug.LogError(url);
              Debug.LogError(www.text);
              // Unparsable JSON is Retryable and carries retry info, while a missing parse method
              // below is Fatal and carries none.
              response.SetResponseResult(false, Localization.Get("failed_to_get_data_retryable"), ErrorCode.InparsableResponse, ErrorHandleType.Retryable, retryInfo);
            }
            catch (MissingMethodException e)
            {
              Debug.LogError(e.Message);
              Debug.LogError(www.text);
              response.SetResponseResult(false, Localization.Get("failed_to_get_data"), ErrorCode.NoParseMethod, ErrorHandleType.Fatal, null);
            }
          }
          else
          {
            // On a transport error the template reads the error from www itself and always gets
            // retry info, whatever handle type it sets.
            response.ReadResponseResult(www);
            response.RetryInfo = retryInfo;

            Debug.LogError(url);
          }

          www.Dispose();
        }
        www = null;
        retryInfo = null;
      }
      else
      {
        // Cache hit: no request is made.
        response = cachedResponse;
      }
      
      if (callback != null)
      {
        callback(response);
      }
    }
    
    /// <summary>
    /// Always true, so the timeout check above always applies.
    /// </summary>
    private bool IsTimeoutEnabled
    {
      get { return true; }
    }
    
    protected string GenerateUrl(string path)
    {
      return BaseConfig.ApiServer + path;
    }

    /// <summary>
    /// Hook for subclasses that does nothing here; nothing in this class hides a loading display.
    /// </summary>
    protected virtual void ShowLoading()
    {
    }
  } // class GameAPI
}
