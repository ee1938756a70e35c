using UnityEngine;

public class SoundManageBGM : SoundManage {
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	//BGMスタート
	public void StartBGM(){
		// Finds or creates the shared player on every call, so the BGM works even with no player
		// placed in the scene.
		AudioSourceManage manage = GetAudioSourceInstance();
		manage.PlayBGM();
	}
	
	//BGMストップ
	public void StopBGM(){
		AudioSourceManage manage = GetAudioSourceInstance();
		manage.StopBGM();
	}
}
