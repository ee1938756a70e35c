/*
 * Selects when SoundManageSE plays its sound: on click, on press-down, or on release.
 */
using UnityEngine;

//サウンド再生のタイミング
public enum kSoundTriggerType{
	OnClick,
	OnPress,
	OnRelease,
}
