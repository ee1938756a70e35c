using UnityEngine;
using App.Model;

/// <summary>
/// The shared sound player made from the Prefabs/AudioSource prefab; the volumes come from the
/// session.
/// </summary>
public class AudioSourceManage : MonoBehaviour
{
	public AudioSource bgmAudioSource;
	public AudioSource seAudioSource;

	// A BGM already playing goes on.
	public void PlayBGM()
	{
		bgmAudioSource.volume = Session.BgmVolume;
		if (!bgmAudioSource.isPlaying)
		{
			bgmAudioSource.Play();
		}
	}

	public void StopBGM()
	{
		bgmAudioSource.Stop();
	}

	public void PlaySE()
	{
		seAudioSource.volume = Session.SeVolume;
		seAudioSource.Play();
	}
}
