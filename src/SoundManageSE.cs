/*
 * Plays the button sound effect through the shared AudioSourceManage when the incoming event
 * matches soundTriggerType.
 */
using UnityEngine;

public class SoundManageSE : SoundManage {

	public kSoundTriggerType soundTriggerType;
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	//ボタンSE
	public void SoundButtonSE(){
		
		AudioSourceManage manage = GetAudioSourceInstance();
		manage.PlaySE();
	}
	
	void OnPress(bool isDown){
		// OnPress arrives for both down and up; isDown picks which of the two trigger types fires.
		if( (soundTriggerType == kSoundTriggerType.OnPress && isDown) 
		   || (soundTriggerType == kSoundTriggerType.OnRelease && !isDown) ){
			SoundButtonSE();
		}
	}
	void OnClick(){
		if(soundTriggerType == kSoundTriggerType.OnClick){
			SoundButtonSE();
		}
	}
}
