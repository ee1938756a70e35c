/*
 * Lets the screen auto-rotate only while this component is enabled, and restores the orientation
 * recorded in Awake when it is disabled. Each frame, Update checks the screen size and, when it
 * changes, picks which side scalingWidget keeps its aspect ratio from: height in landscape, width
 * in portrait or square. The stored sizes start at 0, so the first Update always applies a
 * setting.
 */
using UnityEngine;

namespace App.Widget {
	//OnEnable()でデバイスの回転方向を一時的に変更し、OnDisable()で元にもどす
	//このスクリプトのついたオブジェクトを表示している時だけ Autorotate する
	public class AutorotateOnEnable : MonoBehaviour {
		public UIWidget scalingWidget;
		
		private ScreenOrientation defaultOrientation;
		private float oldHeight;
		private float oldWidth;
		
		void Awake() {
			// Recorded once in Awake, before the first OnEnable switches to AutoRotation, so
			// repeated enable and disable cycles restore this original value.
			defaultOrientation = Screen.orientation;
		}
		
		void OnEnable() {
			Screen.orientation = ScreenOrientation.AutoRotation;
		}
		
		void OnDisable() {
			Screen.orientation = defaultOrientation;
		} 
		
		void Update() {
			if (scalingWidget == null) { return; }
			float height = Screen.height;
			float width = Screen.width;
			if (oldHeight == height && oldWidth == width) { return; }
			
			if (width > height) {
				scalingWidget.keepAspectRatio = UIWidget.AspectRatioSource.BasedOnHeight;
			} else {
				scalingWidget.keepAspectRatio = UIWidget.AspectRatioSource.BasedOnWidth;
			}
			oldHeight = height;
			oldWidth = width;
		}
	}
}
