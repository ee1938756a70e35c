using UnityEngine;

namespace App.Widget
{
	/// <summary>
	/// Base of the interface parts (list items, overlays).
	/// </summary>
	public class Widget : MonoBehaviour
	{
	}
}
