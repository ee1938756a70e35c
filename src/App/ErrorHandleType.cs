namespace App
{
	/// <summary>
	/// How the app reacts to an error, from none up to quitting or sending the user to
	/// registration.
	/// </summary>
	public enum ErrorHandleType
	{
		/// <summary>
		/// エラーなし
		/// </summary>
		NotError,

		/// <summary>
		/// Fatal. 再リクエストしない、シーンをリロードしない
		/// </summary>
		Fatal,

		/// <summary>
		/// リクエストを含め再リクエスト
		/// </summary>
		Retryable,

		/// <summary>
		/// シーンへの遷移を含めて中断される
		/// </summary>
		Interruption,

		/// <summary>
		/// 現在のシーンはリロード可能
		/// </summary>
		SceneReloadable,

		/// <summary>
		/// シーンを強制的にリロード
		/// </summary>
		ForceSceneReload,

		/// <summary>
		/// アプリケーションを終了させる
		/// </summary>
		QuitApplication,

		/// <summary>
		/// 登録へ遷移させる
		/// </summary>
		GoToRegistration
	}
}
