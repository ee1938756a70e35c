/*
 * Gives every subclass one shared object holding AudioSourceManage. The static field caches the
 * first such object found in the scene, or else one instantiated from the Prefabs/AudioSource
 * resource.
 */
using UnityEngine;

public class SoundManage : MonoBehaviour {
	
	private static GameObject audioSourceObj=null;
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	//AudioSouce操作用クラスを取得する
	public virtual AudioSourceManage GetAudioSourceInstance(){
		
		// The field is static, so the lookup runs once for all instances; a destroyed object
		// compares equal to null in Unity and triggers a new search.
		if(audioSourceObj==null){
			
			//もともと持ってるか探す
			AudioSourceManage aud = GameObject.FindObjectOfType(typeof(AudioSourceManage)) as AudioSourceManage;
			if(aud==null){
				 //見つからない場合は生成する
				 audioSourceObj = Instantiate(Resources.Load("Prefabs/AudioSource")) as GameObject;	
			}
			else{
				audioSourceObj = aud.gameObject;
			}
		}
		return audioSourceObj.GetComponent<AudioSourceManage>();
		
	}
	
}
