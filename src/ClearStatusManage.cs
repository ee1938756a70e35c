using UnityEngine;

/// <summary>
/// Shows a clear level as stars by turning on each star's "Star_Off" child from index clearStatus
/// upward. For example, 2 with three stars leaves the first two without their off image and shows
/// it on the third; 0 or less shows it on every star.
/// </summary>
public class ClearStatusManage: MonoBehaviour {

	public GameObject[] stars;

	//クリアレベルをセットする
	public void SetClearStatus(int clearStatus)
	{
		for(int i=0; i < stars.Length; i++) {

			bool enable = (i < clearStatus) ? true : false;

			// 無効時はオフの星が見えるように
			var offStar = stars[i].transform.FindChild("Star_Off").gameObject;
			offStar.SetActive(!enable);
		}
	}
}
