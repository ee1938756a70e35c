using UnityEngine;

public class gotoCharacterSelect : MonoBehaviour
{
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	private void OnClick()
	{
		// The scene name must exist in the build.
		Application.LoadLevel("CharacterSelect");
	}
}
