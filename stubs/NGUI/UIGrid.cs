// Stand-in for NGUI (the Unity interface library): layout and motion (UIGrid, UIScrollView, UIPanel,
// SpringPanel, TweenAlpha), moving transforms over the stand-in engine's frames.
using UnityEngine;

public class UIGrid : MonoBehaviour
{
	public int maxPerLine;
	public float cellWidth = 200f;
	public float cellHeight = 200f;

	private void Start() { Reposition(); }

	// Lays the active children out left to right, in rows of maxPerLine (0: one row).
	public void Reposition()
	{
		int x = 0, y = 0;
		foreach (Transform t in transform)
		{
			if (t == null || !t.gameObject.activeSelf) continue;
			t.localPosition = new Vector3(cellWidth * x, 0f - cellHeight * y, t.localPosition.z);
			if (++x >= maxPerLine && maxPerLine > 0)
			{
				x = 0;
				++y;
			}
		}
	}
}

public class UIPanel : MonoBehaviour
{
	public Transform cachedTransform { get { return transform; } }
	public GameObject cachedGameObject { get { return gameObject; } }
}

public class UIScrollView : MonoBehaviour
{
	public delegate void OnDragNotification();

	public OnDragNotification onDragStarted;
	public OnDragNotification onMomentumMove;
	public OnDragNotification onStoppedMoving;

	public UIPanel panel { get { return GetComponent<UIPanel>(); } }

	// The player's drag: the panel follows the finger by dx, and stops where it is released.
	private void OnPlayerDrag(float dx)
	{
		if (onDragStarted != null) onDragStarted();
		Transform t = panel.cachedTransform;
		t.localPosition = new Vector3(t.localPosition.x + dx, t.localPosition.y, t.localPosition.z);
		if (onStoppedMoving != null) onStoppedMoving();
	}
}

public class SpringPanel : MonoBehaviour
{
	public delegate void OnFinished();

	public Vector3 target;
	public float strength = 10f;
	public OnFinished onFinished;
	private bool moving;

	public static SpringPanel Begin(GameObject go, Vector3 pos, float strength)
	{
		SpringPanel sp = go.GetComponent<SpringPanel>();
		if (sp == null) sp = go.AddComponent<SpringPanel>();
		sp.target = pos;
		sp.strength = strength;
		sp.onFinished = null;
		sp.moving = true;
		return sp;
	}

	// Each millisecond closes strength/1000 of the distance; close enough snaps and finishes.
	private void Update()
	{
		if (!moving) return;
		double ms = System.Math.Min(Time.deltaTime, 1f) * 1000.0;
		float k = (float)(1.0 - System.Math.Pow(System.Math.Max(0.0, 1.0 - strength * 0.001), ms));
		Vector3 p = transform.localPosition;
		float dx = target.x - p.x, dy = target.y - p.y, dz = target.z - p.z;
		if ((dx * dx + dy * dy + dz * dz) * (1f - k) * (1f - k) < 0.01f)
		{
			transform.localPosition = target;
			moving = false;
			if (onFinished != null) onFinished();
			return;
		}
		transform.localPosition = new Vector3(p.x + dx * k, p.y + dy * k, p.z + dz * k);
	}
}

public class TweenAlpha : MonoBehaviour
{
	public float from = 1f;
	public float to = 1f;
	public float duration = 1f;
	private float elapsed;
	private bool running;

	// Fades the object's widget from its current alpha to alpha over duration seconds.
	public static TweenAlpha Begin(GameObject go, float duration, float alpha)
	{
		TweenAlpha tw = go.GetComponent<TweenAlpha>();
		if (tw == null) tw = go.AddComponent<TweenAlpha>();
		UIWidget w = go.GetComponent<UIWidget>();
		tw.from = w != null ? w.alpha : 1f;
		tw.to = alpha;
		tw.duration = duration;
		tw.elapsed = 0f;
		tw.running = true;
		return tw;
	}

	private void Update()
	{
		if (!running) return;
		elapsed += Time.deltaTime;
		float f = System.Math.Min(1f, elapsed / duration);
		Sample(f);
		if (f >= 1f) running = false;
	}

	private void Sample(float f)
	{
		UIWidget w = GetComponent<UIWidget>();
		if (w != null) w.alpha = from + (to - from) * f;
	}
}
