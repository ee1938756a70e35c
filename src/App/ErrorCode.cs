namespace App
{
	public enum ErrorCode
	{
		/// <summary>
		/// エラー発生しないコード.
		/// </summary>
		NoError = 0,
		Success = NoError,
		
		/// <summary>
		/// サーバータイムアウト（10000〜19999)
		/// </summary>
		ServerTimeout = 10000,
		
		/// <summary>
		/// 解析不能なレスポンス （バージョン異常などありえないレスポンス)
		/// </summary>
		InparsableResponse = 20000,
		
		/// <summary>
		/// APIのロードに失敗した
		/// </summary>
		ApiLoadError = 20001,
		
		/// <summary>
		/// リクエストに対して、パースメソッドが存在しない
		/// </summary>
		NoParseMethod = 20002,

		/// <summary>
		/// 不正なリクエスト
		/// </summary>
		InvalidRequest = 20003,

		/// <summary>
		/// 不正なユーザー
		/// </summary>
		InvalidUser = 20004,
		
		/// <summary>
		/// 圧縮ファイルやAssetBundleの展開に関する異常 (25000〜25999)
		/// </summary>
		AssetBundleInvalidResponse = 25000,
		
		/// <summary>
		/// アセットバンドルのロードに失敗した
		/// </summary>
		AssetBundleLoadError = 25001,
		
		/// <summary>
		/// アセットバンドルが空だった
		/// </summary>
		AssetBundleEmpty = 25002,
		
		/// <summary>
		/// 鍵取得失敗
		/// </summary>
		FailedToGetKeyFile = 26000,
		
		/// <summary>
		/// HTTP アクセスエラー（30000〜39999)
		/// </summary>
		UrlNotFound = 30000,
		
		/// <summary>
		/// サーバー内部エラー
		/// </summary>
		InternalServerError = 30001,
		
		/// <summary>
		/// メンテナンス中
		/// </summary>
		UnderMaintenance = 30002,

		/// <summary>
		/// 商品の値段の改竄
		/// </summary>
		ShopPriceChanged = 40000,
		
		/// <summary>
		/// 課金処理系のエラー (50000～54999)
		/// </summary>
		InAppPurchaseFailed = 50000,
		
		/// <summary>
		/// 課金系の商品リスト取得に失敗
		/// </summary>
		GetProductDataFailed = 50001,

		/// <summary>
		/// 課金のキャンセル
		/// </summary>
		InAppPurchaseCanceled = 50002,

		/// <summary>
		/// すでに購入が完了されている場合
		/// </summary>
		AlreadyBought = 50003,

		/// <summary>
		/// デバイス内データがロックされている場合
		/// </summary>
		DataLocked = 50004,
		
		/// <summary>
		/// ランタイムエラー
		/// </summary>
		RuntimeError = 90000,

		/// <summary>
		/// アプリ内の重大なエラー
		/// </summary>
		AppBroken = 91000,

		/// <summary>
		/// 未定義のエラー
		/// </summary>
		Undefined = 99999

	}
}
