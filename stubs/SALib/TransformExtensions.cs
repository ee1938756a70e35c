// Stand-in for SALib's Transform extensions; global namespace because CharacterSelectController
// calls RemoveChildren without importing SALib.
using UnityEngine;

public static class TransformExtensions
{
	/// <summary>Parents child under parent at local position zero and scale one.</summary>
	public static void AddChild(this Transform parent, GameObject child)
	{
		child.transform.parent = parent;
		child.transform.localPosition = Vector3.zero;
		child.transform.localScale = Vector3.one;
	}

	/// <summary>Detaches and destroys every child, so childCount is 0 right away.</summary>
	public static void RemoveChildren(this Transform parent)
	{
		foreach (Transform child in parent)
		{
			child.parent = null;
			Object.Destroy(child.gameObject);
		}
	}
}
