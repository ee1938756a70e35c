/*
 * Carries a navigation title, the isNavigationTitle_en flag and a kWebKind value between scenes
 * through SceneDataTransfer.
 */
namespace App.Data
{
	public class WebViewDataTransfer : SceneDataTransfer<WebViewDataTransfer>
	{
        public string navigationTitle;

        public bool isNavigationTitle_en;

        public kWebKind webKind;
	}
}
