/*
 * Holds static app settings. Its static constructor picks the four web page URLs from
 * BaseConfig.Environment.
 */
using System.Collections;

namespace Norridor
{
	/// <summary>
	/// アプリケーション設定データ
	/// </summary>
	public class AppConfig
	{
		public static readonly int BaseHeight = 1136;
		
		public static readonly bool ForceLongLayout = false;
		
		public static readonly string SupportMailAddress = "info@support.example";


		/// <summary>
		/// Assigned only in the static constructor, which runs before any AppConfig member is first
		/// used.
		/// </summary>
		public static readonly string webURL_Help;
		public static readonly string webURL_Privacy;
		public static readonly string webURL_Syoutori;
		public static readonly string webURL_Kiyaku;

		//シーン名
		public static ArrayList sceneNames;

		//シーン間のアニメーションの使用
		public static bool isNavigationPush = true; 

		#region Default Setting for NORRIDOR
		
		public static readonly string EeafCsid = "YOUR_EEAF_CSID";
		public static readonly string EeafSchemes = "exampleapp";
		#endregion
		

		/// <summary>
		/// Only Production and Development assign the URLs; under Test all four stay null.
		/// </summary>
		static AppConfig ()
		{
			if ( BaseConfig.Environment == BaseConfig.EnvironmentType.Production ) 
			{
				webURL_Help = "http://app.production.example/static/howto";
				webURL_Syoutori = "http://app.production.example/static/syoutori";
				webURL_Kiyaku = "http://app.production.example/static/kiyaku";
				webURL_Privacy = "http://app.production.example/static/privacy";
			} 
			else if ( BaseConfig.Environment == BaseConfig.EnvironmentType.Development )
			{
				webURL_Help = "http://app.dev.example/static/howto";
				webURL_Syoutori = "http://app.dev.example/static/syoutori";
				webURL_Kiyaku = "http://app.dev.example/static/kiyaku";
				webURL_Privacy = "http://app.dev.example/static/privacy";
			}
		}
	}
}
