using UnityEngine;

namespace App.Controller
{
	/// <summary>
	/// Entry screen for first launch; starting moves on to the agreement scene.
	/// </summary>
	public class IntroductionController : SceneController<IntroductionController>
	{
		// Use this for initialization
		public override void Start ()
		{
			base.Start();
		}
	
		// Update is called once per frame
		void Update ()
		{
		
		}

		public void OnStart(){
			GoToScene("Agreement");
		}
	}
}
