using UnityEngine;

public class PopupController_myGallery : MonoBehaviour {

	public GameObject headerView;
	public GameObject footerView;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void TapHandler() {
		Debug.Log("asdfg");
		// Footer follows the header's state, so a tap leaves both shown or both hidden.
		bool isShow = headerView.activeSelf;
		headerView.SetActive(!isShow);
		footerView.SetActive(!isShow);


	}

}
