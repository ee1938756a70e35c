/*
 * After each stepped move, scales the paging indicators: the child whose name starts with the
 * current page number is drawn at full size, and the others at 0.8. Child names must begin with an
 * integer followed by '_', such as "2_dot", or int.Parse throws.
 */
using UnityEngine;
using System;

public class IntroductionPageScrollView : PageScrollView {

	public GameObject paging;

	public IntroductionPageScrollView () {
	}
		
	override public void OnSteppedMoving() {
		base.OnSteppedMoving();
		foreach (Transform trans in paging.transform) {
			int tempPage = int.Parse(trans.gameObject.name.Split('_')[0]);
			if(tempPage == page){
				trans.localScale = new Vector3(1,1);
			}
			else trans.localScale = new Vector3(0.8f, 0.8f); 
		}
		
	}
		
}
