/*
 * Base for scene controllers, generic in the derived type. Start caches the BGM component and
 * keeps a scene history in AppConfig.sceneNames. The loaded scene is pushed unless the previous
 * scene cleared isNavigationPush, which is then set back to true. BackButtonHandler pops the
 * current entry and loads the one below it. The title helpers switch between a Japanese and a
 * general label, and the popup handlers are empty hooks for subclasses.
 */
using UnityEngine;
using System.Collections;
using Norridor;

namespace App.Controller{
	public abstract class SceneController<T> :AppController<T> where T:MonoBehaviour{
		public static string navigationTitle = string.Empty;
		public GameObject navigationBar;

		private static GameObject audioSourceObj;

		protected SceneController(){}

		private SoundManageBGM soundManageBGM;

		public virtual void Start ()
		{
			if (soundManageBGM == null){
				soundManageBGM = transform.GetComponent<SoundManageBGM>();
			}

			if (AppConfig.sceneNames == null){
				AppConfig.sceneNames = new ArrayList();
			}

			// A back navigation sets the flag to false so the scene it returns to is not pushed
			// twice. For example, with history [Top, A, B], going back from B pops B and loads A
			// without adding it again.
			if(AppConfig.isNavigationPush == true){
				AppConfig.sceneNames.Add(Application.loadedLevelName);
			}

			AppConfig.isNavigationPush = true;
		}
		
		public virtual void Update ()
		{
		}


		public void SetNavigationTitle(string title){
			if(navigationTitle == null)
				return;
			Debug.Log("title : " + title);

			// Both title labels are found by child name under navigationBar, and only one of them
			// is left active.
			var jp = navigationBar.transform.FindChild("Label(title)_jp").gameObject;
			var other = navigationBar.transform.FindChild("Label(title)").gameObject;

			other.GetComponent<UILabel>().text = title;

			jp.SetActive(false);
			other.SetActive(true);
		}

		public void SetNavigationTitle_ja(string title){


			var jp = navigationBar.transform.FindChild("Label(title)_jp").gameObject;
			var other = navigationBar.transform.FindChild("Label(title)").gameObject;
			
			jp.GetComponent<UILabel>().text = title;
			
			jp.SetActive(true);
			other.SetActive(false);
		}

		public void GoToScene(string sceneName){
			Debug.Log("GoToScene : " + sceneName);

			Application.LoadLevel(sceneName);
		}
		
		public virtual void BackButtonHandler(){
			AppConfig.isNavigationPush = false;

			// Needs at least two entries: the current scene is removed, and the new last entry is
			// loaded.
			AppConfig.sceneNames.RemoveAt(AppConfig.sceneNames.Count-1);
			string beforeSceenName =  AppConfig.sceneNames[AppConfig.sceneNames.Count-1] as string;

			Debug.Log("backButtonHandler beforeSceenName : " + beforeSceenName);
			GoToScene(beforeSceenName);
		}

		public void StartBGM(){
			if(soundManageBGM != null) {
				soundManageBGM.StartBGM();
			}
		}

		public void StopBGM(){
			if(soundManageBGM != null) {
				soundManageBGM.StopBGM();
			}
		}

		// Popupの不便をまとめる
		public virtual void PopupRightButtonHandler(){}
		public virtual void PopupLeftButtonHandler(){}
		public virtual void PopupCenterButtonHandler(){}
		public virtual void PopupCloseButtonHandler(){}
	}
}
