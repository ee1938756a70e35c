/*
 * Adds a start prompt to the message box: the center button reads START for one OK dialog and gets
 * its old text back when the user answers, before the caller's callback runs.
 */
using System;

namespace App.Widget
{
	public class MessageBoxEx : MessageBox
	{
		public UILabel centerButtonLabel;

		public static MessageBoxEx Instance
		{
			get
			{
				return SingletonWidget<MessageBoxEx>.Instance;
			}
		}
		
		public static void ShowStart(string message, Action<Selection> callback)
		{
			// With no instance in the scene nothing is shown and the callback is never called.
			if (Instance != null)
			{
				Instance.ShowStartInternal(message, callback);
			}
		}
		
		protected void ShowStartInternal(string message, Action<Selection> callback)
		{
			string backupLabel = centerButtonLabel.text;
			centerButtonLabel.text = "START";
			this.ShowOkInternal(message, (s) => 
			                    {
				centerButtonLabel.text = backupLabel;
				callback(s);
			});
		}
		
	}
}
