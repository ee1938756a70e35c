using UnityEngine;

namespace App.Widget
{
	/// <summary>
	/// A widget the scene holds once. Instance also finds it while its object is hidden, so a box
	/// or overlay can stay inactive until it is shown.
	/// </summary>
	public class SingletonWidget<T> : Widget where T : MonoBehaviour
	{
		public static T Instance
		{
			get
			{
				return FindObjectOfType(typeof(T), true) as T;
			}
		}
	}
}
