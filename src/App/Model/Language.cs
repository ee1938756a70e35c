namespace App.Model
{
	public enum Language
	{
		/// <summary>
		/// 日本語.
		/// </summary>
		Japanese = 1,
		
		/// <summary>
		/// 英語.
		/// </summary>
		English = 2
	}
}
