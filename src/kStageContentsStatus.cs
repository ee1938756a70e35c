//コンテンツの遷移状態
public enum kStageContentsStatus {
	/// <summary>
	/// Normal is 0, Lock 1 and Desabled 2, in declared order.
	/// </summary>
	Normal,
	Lock,
	Desabled
}
