/// <summary>
///
/// 各プロジェクトに円状に存在するbaseconfig。
/// このファイルの内容は各プロジェクトで修正可能。
///
/// 動作対象やサーバのURLなどの各種設定を適度に記述してください。
/// </summary>

public class BaseConfig {

	public static readonly int MarketID = 1;
	public static readonly int OSID = 1;
	
	#region 環境
	/// <summary>
	/// Explicit values keep the numbering stable if members are reordered.
	/// </summary>
	public enum EnvironmentType {
		Development = 0,
		Production = 1,
		Test = 2
	}
	/// <summary>
	/// AppConfig's static constructor reads this to pick its web URLs. Only Development and
	/// Production have URL sets, so Test leaves them null.
	/// </summary>
	public static readonly EnvironmentType Environment = EnvironmentType.Development;

	
	/// <summary>
	/// 起動時表示シーン名。
	/// </summary>
	public static readonly string StartSceneName = "News";

	/// <summary>
	/// ユーザ登録を行うシーン名。
	/// </summary>
	public static readonly string RegistrationSceneName = "Registration";

	/// <summary>
	/// アプリケーションのバージョン
	/// </summary>
	public static readonly int AppVersion = 1;

	/// <summary>
	/// アセットバンドルのバージョン
	/// アセットバンドルをアップデートするたびにインクリメントすること。
	/// </summary>
	public static readonly int AssetBundleVersion = 1;

	/// <summary>
	/// Utility.adjustDisplay2用の値、デバイスごとに調整してください。
	/// </summary>
	public static readonly int BaseHeight = 1136;

	/// <summary>
	/// API サーバのURL
	/// </summary>
	public static readonly string ApiServer = "http://api.dev.example/v1/";

	/// <summary>
	/// Assetbundle ダウンロード先サーバのURL
	/// </summary>
	public static readonly string AssetServer = ApiServer;
	#endregion

	#region アプリケーションバンドル情報
	
	public static readonly string BundleIdentifier = "com.example.app";
	
	#endregion
	
	#region Backtory
	
	public static readonly string AndroidInAppPurchasePublicKey = "YOUR_ANDROID_IAP_PUBLIC_KEY";

	public static readonly string AndroidPushNotificationSendId = "YOUR_PUSH_SENDER_ID";
	
	public static readonly string AndroidPushNotificationApiKey = "YOUR_PUSH_API_KEY";
	
	#endregion

	#region 通信関連
	/// <summary>
	/// API Server のタイムアウト時間(s)
	/// </summary>
	public static readonly float ApiTimeout = 12.0f;
	
	/// <summary>
	/// アセットバンドルダウンロードの最大並列スレッド数
	/// </summary>
	public static readonly int AssetBundleDownloadConcurrency = 1;

	/// <summary>
	/// 永続化の際に使用する乱数用のバイト列
	/// </summary>
	public static byte[] InitialKey = new byte[32];

	/// <summary>
	/// 永続化の際に使用する暗号鍵などを保存するときに使用する初期ベクトル
	/// </summary>
	public static byte[] InitialIV = new byte[16];
	#endregion
	
	#region デバッグ用の設定
	/// <summary>
	/// キャッシュを効かさない。
	/// </summary>
	public static readonly bool DisableApiCache = false;

	/// <summary>
	/// Apiの通信を遅延させる(サーバの動作確認用)
	/// </summary>
	public static readonly int ApiDebugWait = 0;
	#endregion
	
	#region 開発用テスト機能
	/// <summary>
	/// テスト用のセッションIDを利用する
	/// 永続化されたセッションと上書きする
	/// </summary>
	public static readonly bool UseTestSessionId = false;
	
	/// <summary>
	/// テスト用のセッションID
	/// UseTestSessionId が有効でない場合は無視される
	/// </summary>
	public static readonly string TestSessionId = string.Empty;

	/// <summary>
	/// テスト用の暗号鍵を利用する
	/// 永続化されたセッションと上書きする
	/// 
	/// EncryptionPersistent#_RetrieveEncryptionKey が有効である必要がある。
	/// </summary>
	public static readonly bool UseLocalEncryptionKey = false;
	
	/// <summary>
	/// テスト用の暗号鍵
	/// UseLocalEncryptionKey が有効でない場合は無視される。
	/// 
	/// EncryptionPersistent#_RetrieveEncryptionKey の戻り値に使われる。最終的に静的メソッドで置き換えた方がよい
	/// </summary>
	public static readonly string LocalEncryptionKey = string.Empty;
	#endregion

}
