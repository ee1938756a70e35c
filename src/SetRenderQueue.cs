/*
 * In Awake, copies each queue value onto the renderer's material at the same index. Extra entries
 * on either side are ignored.
 */
using UnityEngine;

[AddComponentMenu("Rendering/SetRenderQueue")]
public class SetRenderQueue : MonoBehaviour
{
	[SerializeField] protected int[] m_queues = new int[]{ 3000 };
	
	protected void Awake()
	{
		Material[] mats = renderer.materials;
		for (int i = 0; i < mats.Length && i < m_queues.Length; i++)
		{
			mats[i].renderQueue = m_queues[i];
		}
	}
}
