/*
 * Pages a horizontal strip of character thumbnails one thumbnailWidth at a time. The position is
 * the negated panel x, kept between -2 widths and width × (childCount − 3). Arrow presses move
 * targetX by one width, clamp it, and spring the panel there; drags hide both arrows. When a
 * spring or a stepped move ends, the arrows are re-enabled through the "isShowArrow" message and
 * the page number is sent to uiRoot as "UpdateChracter".
 */
using UnityEngine;

using App.Data;
using Ast;

public class CharacterSelectPageScrollView : PageScrollView {

	public GameObject GridObject;
	public GameObject uiRoot;

	public GameObject previousButon;
	public GameObject nextButon;

	public float thumbnailWidth = 128f;

	private int imageNum;
	private float targetX;

	/// <summary>
	/// True until the first arrow press, which seeds targetX from the panel's actual position.
	/// </summary>
	private bool inital = true;

	public override void Start () {
		base.Start();
	}

	private float ScrollViewXPosition() {
		// Negated so that scrolling toward later thumbnails gives larger values, and rounded to
		// whole units.
		return Mathf.Round(scrollView.panel.transform.localPosition.x * -1 );
	}

	private float ScrollViewXpositionMax() {
		imageNum = GridObject.transform.childCount;
		// For example, 6 children at 128 give 384. imageNum is updated here only for the log
		// lines.
		return thumbnailWidth * (imageNum - 3);
	}

	private bool IsPreviousEnable(float x) {
		float compareValue = -thumbnailWidth * 2;
		// Besides returning the result, this sets the previous arrow's state. At exactly -2 widths
		// (for example -256) the arrow turns off.
		bool enable = x > compareValue ? true : false;
		previousButon.SendMessage("isShowArrow", enable);
		Debug.Log("pre-enable : "  + enable + ", imageNum : " + imageNum + ", compareValue : " + compareValue + ", x : " + x);
		return enable;
	}

	private bool IsNextEnable(float x) {
		float compareValue = ScrollViewXpositionMax();
		// Like IsPreviousEnable, this also sets the next arrow's state; at the maximum position it
		// turns off.
		bool enable = x < compareValue ? true : false;
		nextButon.SendMessage("isShowArrow", enable);
		Debug.Log("next-enable : " + enable + ", imageNum : " + imageNum + ", compareValue : " + compareValue + " x : " + x);
		return enable;
	}

	public void SetPageIsNext(bool isNext) {
		if (inital) targetX = ScrollViewXPosition();
		inital = false;
		var curX = targetX;

		// Builds on the last target rather than the live position, so quick repeated presses add
		// up: 0 then 128 then 256.
		targetX = isNext ? targetX + thumbnailWidth : targetX - thumbnailWidth;
		// The arrows are updated for the target before the panel moves. Past the left limit the
		// target snaps to -2 widths, and past the right limit to the maximum, where IsNextEnable
		// only runs if the left check passed.
		if (!IsPreviousEnable(targetX)) {
			targetX = -thumbnailWidth * 2;
		} else if (!IsNextEnable(targetX)) {
			targetX = ScrollViewXpositionMax();
		}

		var differencePos = new Vector3(targetX, 0, 0);
		// Springs toward the inherited starting position shifted by targetX, with strength 15;
		// OnFinished then refreshes the arrows and the page.
		SpringPanel.Begin(
			scrollView.panel.cachedGameObject, startingScrollPosition - differencePos, 15
			).onFinished = OnFinished;

		Debug.Log("Before x : " + curX + ", After x : " + targetX + ", page : " + page);
	}

	void OnFinished() {
		var x = ScrollViewXPosition();
		IsPreviousEnable(x);
		IsNextEnable(x);

		this.UpdateChracterInfo(x);
	}

	public void PreviousPage() {
		SetPageIsNext(false);
	}

	public void NextPage() {
		SetPageIsNext(true);
	}

	/// <summary>
	/// Both arrows stay hidden until OnSteppedMoving or OnFinished works them out again.
	/// </summary>
	override public void onDragStarted() {
		previousButon.SendMessage("isShowArrow", false);
		nextButon.SendMessage("isShowArrow", false);
	}

	override public void OnSteppedMoving() {
		base.OnSteppedMoving();
		var x = ScrollViewXPosition();
		IsPreviousEnable(x);
		IsNextEnable(x);

		this.UpdateChracterInfo(x);
		// Re-syncs targetX to where the drag ended, so the next arrow press steps from there.
		this.targetX = x;
	}

	private void UpdateChracterInfo(float xPos) {
		var page = PageNumber(xPos);
		uiRoot.SendMessage("UpdateChracter", page);		
	}

	private int PageNumber(float xPos) {
		// Shifting by 2 widths makes the leftmost position page 1: x = -256 gives page 1, x = 0
		// gives 256/128 + 1 = 3, and x = -200 gives 56/128, truncated to 0, so page 1.
		var posWithOffset = xPos - (-thumbnailWidth * 2);
		int page = (int)(posWithOffset / thumbnailWidth) + 1; // 1-index
		Debug.Log("pos : " + xPos + ", offset : " + posWithOffset + ", page : " + page);
		return page;
	}
}
