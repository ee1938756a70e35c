using UnityEngine;

//WebViewで遷移するページの種別一覧
public enum kWebKind {
	
	/// <summary>
	/// Pages opened in the in-app web view.
	/// </summary>
	Help,  //スタート画面のヘルプ
	Privacy, //プライバシーポリシー
	Syoutori, //特定商取引法
	Kiyaku //契約約款
	
}
