/*
 * Keeps a single persistent object that reports app usage through eeafPlugin. Awake drops
 * duplicates, calls ADINIT only before Session has a uid, records a CPI call on each launch and
 * survives scene loads. DAU is sent from OnEnable and on resume.
 */
using UnityEngine;
using SALib;

public class EeafManager : MonoBehaviour
{
	private void Awake()
	{
		Debug.Log("####Awake");
		// Duplicates return here, so only the first instance reports and persists.
		if(GameObjectUtil.DestroyIfAlreadyExists<EeafManager>(gameObject)){
			return;
		}

		// 初回起動時の処理
		if(!App.Model.Session.ExistsUid)
		{
			eeafPlugin.ADINIT();
		}
		
		// ローンチ単位でのアプリの起動の記録
		eeafPlugin.CPI(Norridor.AppConfig.EeafCsid, Norridor.AppConfig.EeafSchemes, string.Empty, App.Model.Session.Uid);
		
		DontDestroyOnLoad(gameObject);
	}

	private void OnApplicationPause(bool pause)
	{
		if(!pause)
		{
			Debug.Log("########################## OnApplicationPause");
			// Home画面->復帰 or 起動時に呼び出される関数
			eeafPlugin.DAU(Norridor.AppConfig.EeafCsid);
		}
	}

    void OnEnable()
    {
        Debug.Log("####OnEnable");
        eeafPlugin.DAU(Norridor.AppConfig.EeafCsid);
    }
}
