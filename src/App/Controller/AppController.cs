using UnityEngine;
using App.Data;
using App.Model;
using App.Widget;

namespace App.Controller
{
	/// <summary>
	/// Shows every error in the MessageBox. After OK the box does what the handle type says;
	/// a Retryable failure is sent again by whoever sent it.
	/// </summary>
	public abstract class AppController<T> : Controller<T> where T : MonoBehaviour
	{
		protected override void ShowErrorMessageBox(string message, ErrorHandleType errorHandleType)
		{
			MessageBox.ShowError(message, errorHandleType);
		}

		protected override void ShowErrorMessageBox(APIResponse response)
		{
			ShowErrorMessageBox(response, response.ErrorHandleType);
		}

		protected override void ShowErrorMessageBox(AssetBundleLoader.Result result)
		{
			ShowErrorMessageBox(result, result.errorType);
		}

		protected override void ShowErrorMessageBox(AsyncResult result)
		{
			ShowErrorMessageBox(result, result.ErrorHandleType);
		}

		protected override void ShowErrorMessageBox(APIResponse response, ErrorHandleType errorHandleType)
		{
			MessageBox.ShowError(response, errorHandleType, null);
		}

		protected override void ShowErrorMessageBox(AssetBundleLoader.Result result, ErrorHandleType errorHandleType)
		{
			MessageBox.ShowError(result.message, errorHandleType, (s) =>
			{
				if (errorHandleType == ErrorHandleType.Retryable && result.retryInfo != null)
				{
					NorridorAssetBundleLoader.Instance.Retry(result);
				}
			});
		}

		// An AsyncResult carries no request, so a Retryable one only closes the box.
		protected override void ShowErrorMessageBox(AsyncResult result, ErrorHandleType errorHandleType)
		{
			MessageBox.ShowError(result.Message, errorHandleType);
		}
	}
}
