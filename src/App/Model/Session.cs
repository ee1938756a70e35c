/*
 * Keeps one process-wide session record that is persisted through AppPrefs as a serialized
 * SessionInternal. The static constructor loads it once, on first use of Session. Every setter
 * changes the field and then saves the whole record. stamina and gameToken are XmlIgnore, so they
 * live only in memory and are gone after a reload.
 */
using System;
using System.Xml.Serialization;

using App.Data;

namespace App.Model
{
	public static class Session
	{
		private static SessionInternal session = null;

		static Session()
		{
			// An empty or missing stored string yields a fresh record with both volumes at 1.0.
			var dataString = AppPrefs.GetSession();
			if (string.IsNullOrEmpty(dataString)) {
				session = new SessionInternal();
			} else {
				session = SessionInternal.Deserialize<SessionInternal>(dataString);
			}
		}

		/// <summary>
		/// The new empty record is not saved until some setter or Uid call triggers Save.
		/// </summary>
		public static void Clear()
		{
			AppPrefs.DeleteSession();
			session = new SessionInternal();
		}

		public static string ID {
			get { return session.id; }
			set { session.id = value; session.Save(); }
		}

		public static bool Exists 
		{
			get { return string.IsNullOrEmpty(session.id) == false; }
		}

		public static string DeviceToken 
		{
			get { return session.deviceToken; }
			set { session.deviceToken = value; session.Save(); }
		}

		public static float SeVolume {
			get { return session.seVolume; }
			set { session.seVolume = value; session.Save(); }
		}

		public static float BgmVolume {
			get { return session.bgmVolume; }
			set { session.bgmVolume = value; session.Save(); }
		}

		public static Stamina Stamina {
			get { return session.stamina; }
			set { session.stamina = value; session.Save(); }
		}

		/// <summary>
		/// The getter never returns the stored value: with id "abc" and token "t", it returns the
		/// hash of "abc+t".
		/// </summary>
		public static string GameToken {
			get { return SALib.Hash.Generate(session.id + "+" + session.gameToken); }
			set { session.gameToken = value; session.Save(); }
		}

		/// <summary>
		/// The first read creates a GUID formatted with "N" (32 hex digits, no hyphens) and saves
		/// it; later reads return the same value until Clear.
		/// </summary>
		public static string Uid {
			get 
			{ 
				if (!ExistsUid) {
					var guid = System.Guid.NewGuid();
					session.uid = guid.ToString("N");
					session.Save();
				}  
				return session.uid; 
			}
		}

		public static bool ExistsUid {
			get { return string.IsNullOrEmpty(session.uid) == false; }
		} 

		public class SessionInternal : XmlSerializableModel
		{
			public string id;
			public string deviceToken;
			public string uid;
			/// <summary>
			/// XmlIgnore keeps these two fields out of the saved XML, so after a restart they start
			/// unset.
			/// </summary>
			[XmlIgnore] public Stamina stamina;
			[XmlIgnore] public string gameToken;
			public float seVolume = 1.0f;
			public float bgmVolume = 1.0f;

			public SessionInternal() {}

			public void Save()
			{
				AppPrefs.SetSession(this.Serialize());
			}
		}
	}
}
