namespace App.Widget
{
	/// <summary>
	/// The scene's loading overlay (its LoadingTween moves the dots); hidden until shown.
	/// </summary>
	public class Loading : SingletonWidget<Loading>
	{
		public static void Show()
		{
			SetShown(true);
		}

		public static void Close()
		{
			SetShown(false);
		}

		private static void SetShown(bool shown)
		{
			Loading loading = Instance;
			if (loading != null)
			{
				loading.gameObject.SetActive(shown);
			}
		}
	}
}
