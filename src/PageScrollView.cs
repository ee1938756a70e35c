/*
 * Connects a UIScrollView's stop, drag-start and momentum callbacks to overridable methods and
 * records where the scroll panel starts, so subclasses can override the empty virtual handlers to
 * react to scrolling.
 */
using UnityEngine;

public class PageScrollView : MonoBehaviour {

	public UIScrollView scrollView;
	public Vector3 startingScrollPosition;
	private float scrollPositonX;

	public int page;
	// Use this for initialization
	public virtual void Start () {
	
		// Falls back to a UIScrollView on the same GameObject when none is assigned in the
		// inspector.
		if (scrollView == null) {
			scrollView = GetComponent<UIScrollView>();
		}
		scrollView.onStoppedMoving = OnSteppedMoving;
		scrollView.onDragStarted = onDragStarted;
		scrollView.onMomentumMove = onMomentumMove;
		startingScrollPosition = scrollView.panel.cachedTransform.localPosition;
		scrollPositonX = scrollView.panel.cachedTransform.localPosition.x;
	
		// Negating the panel's local x turns leftward content movement into a positive offset,
		// e.g. localPosition.x of -300 logs 300.
		float x = scrollView.panel.transform.localPosition.x * -1f;
		Debug.Log ("startingScrollPosition:" + startingScrollPosition + ", x : " + x);

	}

	public virtual void OnSteppedMoving () {
		
		float x = scrollView.panel.transform.localPosition.x * -1f;
		Debug.Log ("OnSteppedMoving x : " + x);
	}


	public virtual void onMomentumMove ()
	{
		
	}

	public virtual void onDragStarted ()
	{
	
	}

	public virtual void OnFinished ()
	{ 
		
	} 

	public virtual void OnDragFinished ()
	{ 
		
	} 

	public virtual void OnPress (bool isDown)
	{ 
			
	} 
	
	// Update is called once per frame
	void Update () {
	
	}

}
