/*
 * A side-menu scene whose start-up only runs the base Start.
 */
using UnityEngine;
using App.Data;

namespace App.Controller
{
	public class MyGalleryController : SideMenuSceneController<MyGalleryController>
	{
		// Use this for initialization
		public override void Start ()
		{
			base.Start();
		}
	}
}
