/*
 * Loads the scene named in sceneName when the object is clicked.
 */
using UnityEngine;

public class GoToScene : MonoBehaviour
{
	public string sceneName;

	#region Common Method
	
	/// <summary>
	/// タップイベントを通知する
	/// </summary>
	private void OnClick()
	{
		Application.LoadLevel( sceneName );
		
	}
	#endregion

}
