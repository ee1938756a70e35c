/*
 * Downloads AssetBundles on a fixed number of coroutine workers, each draining its own queue, and
 * hands every requester a Result through its callback. Requests with the same key share one
 * LoadCommand, which gathers all senders and stays in _loadCommandsDic from enqueue until its
 * worker finishes; the command being worked on sits in _currentCommands. A worker builds the URL,
 * downloads through the cache or directly, fails on stalled progress, decrypts when asked, then
 * calls the senders and unloads the bundle. Awake must create the queues before Start launches the
 * workers, and CancelAllQueue drops everything pending and in flight.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using App.Model;
using WeldaNex;

namespace App.Data
{
  public abstract class AssetBundleLoader : MonoBehaviour
  {
    //--------------------------------------------------------------------------
    //  Public
    //--------------------------------------------------------------------------
    public delegate void Callback(Result result);

    /// <summary>
    /// Single is one encrypted bundle; Multiple is an encrypted wrapper that holds the real bundle,
    /// as DecryptAssetBundle decodes them.
    /// </summary>
    public enum BundleType
    {
      Single = 0,
      Multiple
    }

    // ワーカースレッドの同時起動数
    protected virtual int Concurrency
    {
      get { return BaseConfig.AssetBundleDownloadConcurrency; }
    }

    /// <summary>
    /// Index of the queue that received the last new command; LoadWithKey advances it by one before
    /// each enqueue.
    /// </summary>
    private int _currentQueueIndex;
    private Queue<LoadCommand>[] _loadCommands;
    /// <summary>
    /// Keyed by LoadCommand.key; holds each command from enqueue until its worker finishes, so
    /// later requests for the same key join it instead of downloading again.
    /// </summary>
    private Dictionary<string, LoadCommand> _loadCommandsDic = new Dictionary<string, LoadCommand>();
    private List<LoadCommand> _currentCommands = new List<LoadCommand>();

    /// <summary>
    /// The array size comes from Concurrency at construction; the queues themselves are created in
    /// Awake, and one worker per slot starts in Start.
    /// </summary>
    public AssetBundleLoader()
    {
      _loadCommands = new Queue<LoadCommand>[Concurrency];
    }

    public static AssetBundleLoader Instance
    {
      get
      {
        return SingletonHelper<AssetBundleLoader>.GetInstance(false, false);
      }
    }

    protected virtual void Awake()
    {
      for (int i = 0; i < _loadCommands.Length; ++i)
      {
        _loadCommands[i] = new Queue<LoadCommand>();
      }
    }
    
    protected virtual void Start()
    {
      for (int i = 0; i < _loadCommands.Length; ++i)
      {
        // Started by name so that OnDestroy can stop every worker with a single
        // StopCoroutine("LoadBundleThread").
        StartCoroutine("LoadBundleThread", i);
      }
    }
    
    protected virtual void OnDestroy()
    {
      StopCoroutine("LoadBundleThread");
      StopCoroutine("StartRetry");
      CancelAllQueue();
    }

    /// <summary>
    /// AssetBundleをクリア
    /// </summary>
    public void ClearCache()
    {
      Caching.CleanCache();
    }

    /// <summary>
    /// Pending commands lose their senders and are marked canceled. In-flight commands are also
    /// marked canceled, so CallSenders stays silent for them, and their WWW is disposed now or, if
    /// still running, handed to ObjectDisposer. Setting cmd.www to null makes the worker's wait
    /// loop stop at its next check.
    /// </summary>
    public void CancelAllQueue()
    {
      foreach (Queue<LoadCommand> commands in _loadCommands)
      {
        if (commands == null)
        {
          continue;
        }
        
        foreach (LoadCommand cmd in commands)
        {
          cmd.ClearSenders();
          cmd.isCanceled = true;
        }
        commands.Clear();
      }
      
      foreach (LoadCommand cmd in _currentCommands)
      {
        cmd.isCanceled = true;
        if (cmd.www != null)
        {
          if (cmd.www.isDone)
          {
            cmd.www.Dispose();
          }
          else
          {
            ObjectDisposer.Instance.Add(cmd.www);
          }
          cmd.www = null;
        }
      }
      
      _loadCommandsDic.Clear();
      _currentCommands.Clear();
    }

    /// <summary>
    /// Requeues on the next frame for only the sender named in the Result, reusing the key, URL,
    /// version, cache flag, type and encryption flag from retryInfo.
    /// </summary>
    public void Retry(Result result)
    {
      StartCoroutine("StartRetry", result);
    }
    
    IEnumerator StartRetry(Result result)
    {
      yield return 0;
      
      LoadCommand retryInfo = result.retryInfo;
      Debug.Log("Start Retry: " + retryInfo.url);
      
      LoadWithKey(result.sender.callback, retryInfo.url, retryInfo.version, retryInfo.useCache, retryInfo.key,
                  result.sender.assetName, result.sender.owner, retryInfo.bundleType, retryInfo.encrypted);
    }

    /// <summary>
    /// The key joins file name and version, so "abc.unity3d" with version 5 gives "abc.unity3d_5",
    /// and the same file at another version is a separate download.
    /// </summary>
    protected void Load(Callback callback, string url, int version,
      bool useCache, string fileName, string assetName, object owner, BundleType bundleType, bool encrypted = false)
    {
      string key = this.GenerateKey(fileName, version);

      LoadWithKey(callback, url, version, useCache, key, assetName, owner, bundleType, encrypted);
    }
    
    protected void LoadWithKey(Callback callback, string url, int version,
      bool useCache, string key, string assetName, object owner, BundleType bundleType, bool encrypted = false)
    {
      // A zero version is only logged; the request still goes ahead.
      if (version == 0)
      {
        Debug.LogError("Asset Version is not set");
        Debug.LogError(url);
      }

      // If a command with this key is still queued or downloading, the caller is added to its
      // senders and gets its own Result from that same download; nothing new is enqueued.
      foreach (var item in this._loadCommandsDic)
      {
        if (item.Value.key == key)
        {
          LoadCommand overlappedCmd = item.Value;
          overlappedCmd.AddSender(callback, owner, assetName);
          return;
        }
      }

      // Round-robin: with Concurrency 3 and the index at 0, successive new commands go to queues
      // 1, 2, 0, 1 and so on.
      _currentQueueIndex = ++_currentQueueIndex % Concurrency;
      Queue<LoadCommand> commands = _loadCommands[_currentQueueIndex];

      LoadCommand cmd = new LoadCommand(callback, url, version, useCache, assetName, owner, key, bundleType, encrypted);
      commands.Enqueue(cmd);
      _loadCommandsDic.Add(key, cmd);
    }

    /// <summary>
    /// The same path and queries always yield the same name, which Load then turns into a key with
    /// GenerateKey.
    /// </summary>
    protected string GenerateFileName(string path, string queries)
    {
      // 自身でキャッシュファイル名を作らないとアセットバンドルキャッシュを削除できない。
      return Hash.Generate(path + queries) + ".unity3d";
    }

    protected string GenerateKey(string fileName, int version)
    {
      return fileName + "_" + version;
    }

    /// <summary>
    /// One worker per queue. It runs until stopped and takes one command at a time, so a slow
    /// download holds up only its own queue.
    /// </summary>
    IEnumerator LoadBundleThread(int queueIndex)
    {
      Queue<LoadCommand> queue = _loadCommands[queueIndex];
      while (true)
      {
        if (queue.Count == 0)
        {
          // NOTE: 毎フレーム割り当てがうまれてしまい、パフォーマンスが悪化してしまうので、
          //       yield return new WaitForSeconds() とかはしない (Unity3.5.x で実装) 
          yield return 0;
          continue;
        }

        LoadCommand cmd = queue.Dequeue();
        _currentCommands.Add(cmd);

        // The global asset-bundle version and OS id are added to the URL only at download time;
        // they are not part of the command key.
        string url = UrlUtil.AppendParam(cmd.url, "version", BaseConfig.AssetBundleVersion.ToString());
        url = UrlUtil.AppendParam(url, "os", BaseConfig.OSID.ToString());

        int version = cmd.version;
        bool useCache = cmd.useCache;
        bool encrypted = cmd.encrypted;
        
        Debug.Log(url);

        // LoadFromCacheOrDownload uses the command's version, so a new version downloads afresh
        // while the same version can come from the disk cache; it must wait until Caching is
        // ready.
        if (useCache && Caching.enabled)
        {
          while (!Caching.ready)
          {
            yield return null;
          }

          cmd.www = WWW.LoadFromCacheOrDownload(url, version);
        }
        else
        {
          cmd.www = new WWW(url);
        }

        // httpレスポンスタイムアウトの判定(httpリクエストが返ってこない)
        float startTime = Time.time;
        float elapsedTime = 0;
        float progressBefore = 0;
        bool failed = false;
        while (!cmd.www.isDone && cmd.www.error == null)
        {
          yield return 0;

          // 読み込み中に disposeされた時は強制終了
          if (cmd.www == null)
          {
            failed = true;
            break;
          }

          // 前回より進捗度が進んでいれば、計測開始時間を更新
          // WWWクラスはhttpリスエストが返ってきていないタイミングでもprogressがあがり、最後には 1 でとまる実装になっている
          // https://forum.unity3d.com/threads/webplayer-based-game-with-progress-bar.179326/

          // Unityのドキュメント
          // public float progress;	Returns a floating point number between 0.0 and 1.0 that specifies how much of the requested
          // data has been downloaded. Returns 0.0 until the first bytes have been downloaded.

          // UnityのManualにはリクエストがないことも避けられない(~2秒程度)ので、タイムアウトの計測はそこを抜いた方がいいと書かれている
          // 「最初のバイトが届いていない場合は、サーバーにリクエストする前にパケットの遅延がまずないかを確認し、
          //  遅延がない場合はタイムアウト以降にプログレスバーの水増しをします。」
          if (progressBefore != cmd.www.progress)
          {
            startTime = Time.time;
            progressBefore = cmd.www.progress;
          }

          // The timeout counts from the last change in progress, not from the request start: with
          // Timeout 10 and progress stuck at 0.4 from second 3, the command fails at second 13.
          elapsedTime = Time.time - startTime;
          if (this.Timeout <= elapsedTime)
          {
            Debug.LogError("Server Timeout");
            Debug.LogError(url + " [bundle version = " + version + "]");
            // On timeout the senders get a Retryable ServerTimeout with this command as retry
            // info, unless the command was canceled.
            cmd.www.Dispose();

            string msg = Localization.Get("server_timeout");
            // NOTE: リトライできるがリトライしてもサーバー側のURLキャッシュが残っているのでトラブル発生
            cmd.CallSenders(null, cmd, ErrorCode.ServerTimeout, ErrorHandleType.Retryable, msg);
            failed = true;
            break;
          }
        }

        if (!failed)
        {
          // Three failure results follow: a WWW error is Retryable, while a missing bundle or one
          // that fails to decrypt is Fatal.
          if (cmd.www.error != null)
          {
            Debug.LogError(cmd.www.error);
            Debug.LogError(url + " [bundle version = " + version + "]");
            cmd.www.Dispose();

            string msg = Localization.Get("failed_to_get_data_retryable");
            cmd.CallSenders(null, cmd, ErrorCode.AssetBundleLoadError, ErrorHandleType.Retryable, msg);
          }
          else if (cmd.www.assetBundle == null)
          {
            Debug.LogError("Invalid Asset Bundle");
            Debug.LogError(url + " [bundle version = " + version + "]");
            cmd.www.Dispose();

            string msg = Localization.Get("failed_to_get_data");
            cmd.CallSenders(null, cmd, ErrorCode.AssetBundleInvalidResponse, ErrorHandleType.Fatal, msg);
          }
          else
          {
            AssetBundle decryptBundle = null;

            if (!encrypted)
            {
              decryptBundle = cmd.www.assetBundle;
            }
            else
            {
              // An encrypted download's bundle only carries the encrypted bytes as its main
              // TextAsset; the bytes are read before that bundle is unloaded, and
              // DecryptAssetBundle builds the real bundle from them.
              TextAsset textAsset = (TextAsset)cmd.www.assetBundle.mainAsset;
              byte[] encryptedData = textAsset.bytes;

              cmd.www.assetBundle.Unload(true);

              if (encryptedData != null)
              {
                decryptBundle = DecryptAssetBundle(encryptedData, cmd.bundleType);
              }
            }

            if (decryptBundle == null)
            {
              Debug.LogError("AssetBundle is null.");
              Debug.LogError(url + " [bundle version = " + version + "]");
              cmd.www.Dispose();

              string msg = Localization.Get("failed_to_get_data");
              cmd.CallSenders(null, cmd, ErrorCode.AssetBundleEmpty, ErrorHandleType.Fatal, msg);
            }
            else
            {
              cmd.www.Dispose();
              // Senders receive their assets before the bundle is unloaded; Unload(false) keeps
              // already loaded assets, so the objects in a Result stay usable after the callback
              // returns.
              cmd.CallSenders(decryptBundle, cmd, ErrorCode.NoError, ErrorHandleType.NotError, string.Empty);

              decryptBundle.Unload(false);
            }
          }
        }

        // Reached on every path, including cancel and timeout, so the command always leaves
        // _currentCommands.
        cmd.www = null;
        // CancelAllQueue already dropped a canceled command's key; a new load may hold it now.
        if (!cmd.isCanceled)
        {
          _loadCommandsDic.Remove(cmd.key);
        }
        _currentCommands.Remove(cmd);
      }
    }

    /// <summary>
    /// Seconds without progress after which a download fails; subclasses may override the
    /// ApiTimeout default.
    /// </summary>
    protected virtual float Timeout
    {
      get {
        return BaseConfig.ApiTimeout;
      }
    }
    
    /// <summary>
    /// Only the file name is escaped; server, path and queries go in as given, with "/" before the
    /// file name and "?" before the queries.
    /// </summary>
    protected virtual string GenerateUrl(string path, string fileName, string queries)
    {
      return string.Format("{0}{1}/{2}?{3}", BaseConfig.AssetServer, path, WWW.EscapeURL(fileName), queries);
    }
    
    /// <summary>
    /// Any other BundleType is logged and yields null, which the worker then reports as
    /// AssetBundleEmpty.
    /// </summary>
    protected virtual AssetBundle DecryptAssetBundle(byte[] encryptedData, BundleType bundleType)
    {
      if (bundleType == BundleType.Single)
      {
        return AssetBundleDecoder.DecodeEncryptedAssetBundle(encryptedData);
      }
      else if (bundleType == BundleType.Multiple)
      {
        return AssetBundleDecoder.DecodeEncryptedMultipleAssetBundle(encryptedData);
      }
      
      Debug.LogError("BundleType " + bundleType + " is not support.");
      return null;
    }

    /// <summary>
    /// One download shared by every sender that asked for the same key; each sender gets its own
    /// Result and may ask for a different asset name.
    /// </summary>
    public class LoadCommand
    {
      public string url;
      public int version;
      public bool useCache;
      public bool isCanceled;
      public string key;
      public bool encrypted;
      public BundleType bundleType;

      public class SenderInfo
      {
        public Callback callback;
        public object owner;
        public string assetName;

        public SenderInfo(Callback callback_, object owner_, string assetName_)
        {
          this.callback = callback_;
          this.owner = owner_;
          this.assetName = assetName_;
        }
      }

      public List<SenderInfo> senders = new List<SenderInfo>();
      public WWW www;

      public LoadCommand(Callback callback_, string url_, int version_,
                         bool useCache_, string assetName_, object owner, string key_, BundleType bundleType_, bool encrypted_)
      {
        this.url = url_;
        this.version = version_;
        this.useCache = useCache_;
        this.key = key_;
        this.encrypted = encrypted_;
        this.bundleType = bundleType_;

        this.senders.Add(new SenderInfo(callback_, owner, assetName_));
      }

      /// <summary>
      /// True only when both url and version match exactly; the key is not compared.
      /// </summary>
      public bool Exists(string url_, int version_)
      {
        if (url.Equals(url_) && version == version_)
        {
          return true;
        }

        return false;
      }

      public void AddSender(Callback callback_, object owner, string assetName_)
      {
        this.senders.Add(new SenderInfo(callback_, owner, assetName_));
      }

      public void ClearSenders()
      {
        this.senders.Clear();
      }

      /// <summary>
      /// Does nothing once canceled. Senders with a null owner are skipped. A successful bundle
      /// lacking the requested asset becomes an AssetBundleEmpty Interruption for that sender only.
      /// </summary>
      public void CallSenders(AssetBundle assetBundle, LoadCommand cmd,
                              ErrorCode errorCode, ErrorHandleType errorType, string message)
      {
        if (isCanceled)
        {
          return;
        }
        
        Object mainAssetBuf = null;
        Object[] allAssetsBuf = null;

        if (assetBundle != null)
        {
          // LoadAll runs once per bundle, and the same array goes to every sender.
          allAssetsBuf = assetBundle.LoadAll();
        }

        foreach (SenderInfo info in senders)
        {
          // owner is typed object, so a destroyed GameObject is caught by Equals, not by ==.
          if (info.owner == null || info.owner.Equals(null))
          {
            continue;
          }

          ErrorCode senderErrorCode = errorCode;
          ErrorHandleType senderErrorType = errorType;
          string senderMessage = message;

          // mainAssetBuf is reloaded for each sender; with no bundle it stays null, so failure
          // results carry null assets.
          if (assetBundle != null)
          {
            if (string.IsNullOrEmpty(info.assetName))
            {
              mainAssetBuf = assetBundle.mainAsset;
            }
            else
            {
              mainAssetBuf = assetBundle.Load(info.assetName);
            }

            if (mainAssetBuf == null && errorCode == ErrorCode.NoError)
            {
              senderMessage = Localization.Get("invalid_server_data");
              senderErrorCode = ErrorCode.AssetBundleEmpty;
              senderErrorType = ErrorHandleType.Interruption;
            }
          }

          Result result = new Result(info, mainAssetBuf, allAssetsBuf, cmd, senderErrorCode, senderErrorType, senderMessage);

          info.callback(result);
        }
      }
    }

    /// <summary>
    /// retryInfo is the whole LoadCommand, which Retry uses to rebuild the request; errorType
    /// defaults to Retryable when not given, even with NoError.
    /// </summary>
    public class Result
    {
      public LoadCommand.SenderInfo sender;
      public Object mainAsset;
      public Object[] allAssets;
      public LoadCommand retryInfo;
      public ErrorCode errorCode;
      public ErrorHandleType errorType;
      public string message;

      public Result(LoadCommand.SenderInfo sender_, Object mainAsset_, Object[] allAssets_, LoadCommand retryData_ = null,
                    ErrorCode errorCode_ = ErrorCode.NoError, ErrorHandleType errorType_ = ErrorHandleType.Retryable, string message_ = "")
      {
        this.sender = sender_;
        this.mainAsset = mainAsset_;
        this.allAssets = allAssets_;
        this.retryInfo = retryData_;
        this.errorCode = errorCode_;
        this.errorType = errorType_;
        this.message = message_;
      }

      // アセット名から検索する場合
      public Object GetAsset(string name)
      {
        if (allAssets == null)
        {
          return null;
        }

        // Linear search that returns the first asset whose name matches exactly; null when there
        // is no match or there was no bundle.
        foreach (Object item in allAssets)
        {
          if (item.name.Equals(name))
          {
            return item;
          }
        }

        return null;
      }

      // ジェネリクスで型指定して取得できる
      public T GetAsset<T>() where T : Object
      {
        if (allAssets == null)
        {
          return null;
        }

        // Returns the first asset that is a T, in LoadAll order.
        foreach (Object item in allAssets)
        {
          if (item is T)
          {
            return (T)item;
          }
        }

        return null;
      }
    }
  } // class AssetBundleLoader
}
