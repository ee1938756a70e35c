using UnityEngine;

namespace App.Data
{
	/// <summary>
	/// Values one scene hands to the next: the single instance lives on an object kept across
	/// scene loads.
	/// </summary>
	public class SceneDataTransfer<T> : MonoBehaviour where T : SceneDataTransfer<T>
	{
		public static T Instance
		{
			get
			{
				return SingletonHelper<T>.GetInstance(true, true);
			}
		}

		public void TransferScene(string sceneName)
		{
			Application.LoadLevel(sceneName);
		}
	}
}
