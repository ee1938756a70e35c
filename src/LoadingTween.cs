/*
 * Animates loading dots: each half second one more dot is shown, and after all are shown the next
 * step hides them all and starts over.
 */
using UnityEngine;

public class LoadingTween : MonoBehaviour
{
	private const float waitingTime = 0.5f;
	public GameObject[] dotObjects;
	private float timer;
	private int dotNum;
	
	// Use this for initialization
	void Start ()
	{
		ResetDot ();
		timer = 0f;
	}
	
	// Update is called once per frame
	void Update ()
	{
		timer += Time.deltaTime;
		if (timer > waitingTime) {
			UpdateDot ();
			timer = 0f;
		}
	}
	
	private void UpdateDot ()
	{
		dotNum++;
		// With three dots, the steps show dot 1, 2 and 3; the fourth step hides all three and sets
		// the count back to 0.
		if (dotNum > dotObjects.Length) {
			ResetDot ();
		} else {
			dotObjects [dotNum - 1].SetActive (true);
		}
	}

	private void ResetDot ()
	{
		foreach (GameObject obj in dotObjects) {
			obj.SetActive (false);
		}
		dotNum = 0;
	}
}
