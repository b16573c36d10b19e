/*
 * Plays music and sound effects as a singleton that persists across scenes; later copies destroy
 * themselves. The first instance restores the mute state and both volumes from PlayerPrefs. If
 * none are assigned, it creates five effect sources, then starts the configured music. Effects
 * rotate through the source list so several can overlap. Each mute and volume change is written
 * back to PlayerPrefs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class SFXData
{
    public AudioClip button;
    public AudioClip changeLane;
    public AudioClip collectClock;
    public AudioClip collectCoin;
	public AudioClip fallOut;
	public AudioClip fallOut2;
	public AudioClip hitObject;
	public AudioClip hitPerson;
	public AudioClip lose;
	public AudioClip tileBreak;
	public AudioClip waterSplash;
}

[System.Serializable]
public class BGMData
{
	public AudioClip title;
	public AudioClip gameplay;
}

public class SoundManager : MonoBehaviour
{
	static SoundManager instance;

	public static SoundManager Instance
	{
		get
		{
			return instance;
		}
	}

	public static readonly string SoundKey = "SoundVolume";
	public static readonly string BGMVolumeKey = "BGMVolume";
	public static readonly string SFXVolumeKey = "SFXVolume";


	[Header("BGM")]
	public AudioSource bgmSource;
	public BGMType bgmType;
	public BGMData bgmData;

	[Header("StartBGM")]
	public BGMType startBGMType;
	
	public SFXData sfxData;

	[Header("SFX")]
	public List<AudioSource> sfxSourceList = new List<AudioSource>();
	public float BGMVolume
	{
		get;
		private set;
	}

	public float SFXVolume
	{
		get;
		private set;
	}


	/// <summary>
	/// Unmuting sets the global listener volume to this value, so even unmuted the whole game plays
	/// at half of the per-source volumes.
	/// </summary>
	float _maxVolume = 0.5f;

	private void Awake()
	{
		if (instance == null)
		{
			instance = this;
			DontDestroyOnLoad(gameObject);

			if (PlayerPrefs.GetInt(SoundKey, 1) == 0)
			{
				Mute();
			}
			else
			{
				Unmute();
			}
			// ChangeBGMVolume also writes the value, so a missing key is saved with its default
			// 0.5.
			ChangeBGMVolume(PlayerPrefs.GetFloat(BGMVolumeKey, 0.5f));
			ChangeSFXVolume(PlayerPrefs.GetFloat(SFXVolumeKey, 1f));

			// Sources created here take SFXVolume directly, because ChangeSFXVolume ran before
			// they existed.
			if (sfxSourceList.Count == 0)
			{
				for (int i = 0; i < 5; i++)
				{
					AudioSource aud = new GameObject("SFX").AddComponent<AudioSource>();
					aud.transform.SetParent(this.transform);
					aud.volume = SFXVolume;
					sfxSourceList.Add(aud);
				}
			}
			// If the serialized bgmType already equals startBGMType, ChangeBGM keeps the clip
			// already on bgmSource and only starts it.
			ChangeBGM(startBGMType);
		}
		else
		{
			Destroy(gameObject);
		}
	}

	public bool IsMute
	{
		get
		{
			// Muted means a listener volume of exactly 0.
			return AudioListener.volume == 0 ? true : false;
		}
	}

	public void Mute()
	{
		AudioListener.volume = 0f;
		PlayerPrefs.SetInt(SoundKey, 0);
	}

	public void Unmute()
	{
		AudioListener.volume = _maxVolume;
		PlayerPrefs.SetInt(SoundKey, 1);
	}

	public void StopBGM()
	{
		bgmSource.Pause();
	}

	public void PlayBGM()
	{
		bgmSource.Play();
	}

	public void ChangeBGMVolume(float _volume)
	{
		bgmSource.volume = _volume;
		BGMVolume = _volume;
		PlayerPrefs.SetFloat(BGMVolumeKey, BGMVolume);
	}

	public void ChangeAndFadeBGM(BGMType _type)
	{
		StartCoroutine(FadeOutBGM(_type));
	}

	public void ChangeSFXVolume(float volume)
	{
		// Sets only the pooled sources; a source passed to PlaySFX(type, source) keeps its own
		// volume.
		foreach (AudioSource sfxSource in sfxSourceList)
		{
			sfxSource.volume = volume;
		}
		SFXVolume = volume;
		PlayerPrefs.SetFloat(SFXVolumeKey, SFXVolume);
	}

	IEnumerator FadeOutBGM(BGMType type)
	{
		bool needFade = true;
		float startVolume = bgmSource.volume;
		float step = 0;
		Debug.Log("Fade Out");
		while (needFade)
		{
			// The fade lasts about one second: step adds each frame's time and the blend reaches 0
			// at step 1.
			step += Time.deltaTime;
			Debug.Log(step);
			bgmSource.volume = Mathf.Lerp(startVolume, 0, step);
			if (step > 1)
			{
				needFade = false;
				bgmSource.volume = 0;
			}
			yield return null;
		}
		// The fade leaves the BGM volume at 0; the new track starts back at BGMVolume.
		bgmSource.volume = BGMVolume;
		ChangeBGM(type);
		yield return null;
	}

	public void ChangeBGM(BGMType _type)
	{
		// Requesting the current type never restarts the track; it only starts playback if the
		// source is not playing.
		if (bgmType == _type)
		{
			if (!bgmSource.isPlaying)
			{
				bgmSource.Play();
			}

			return;
		}

		print("type "+_type);
		// Types other than TITLE and GAMEPLAY keep the current clip but still record the type and
		// play.
		switch (_type)
		{
			case BGMType.TITLE:
				bgmSource.clip = bgmData.title;
				break;
			case BGMType.GAMEPLAY:
				bgmSource.clip = bgmData.gameplay;
				break;
		}

		bgmType = _type;
		bgmSource.Play();
	}

	AudioSource GetSFXSource()
	{
		// Takes the front source and moves it to the back, so with five sources an effect is only
		// reused after five newer requests.
		AudioSource cacheSource = sfxSourceList[0];

		sfxSourceList.Remove(cacheSource);
		sfxSourceList.Add(cacheSource);

		return cacheSource;
	}

	public void PlaySFX(SFXType type)
	{
		AudioSource cacheSource = GetSFXSource();
		PlaySFX(type, cacheSource);
	}

	public void PlaySFX(SFXType type, AudioSource _source)
	{
		switch (type)
		{
			case SFXType.BUTTON:
				_source.clip = sfxData.button;
				break;
			case SFXType.CHANGELANE:
				_source.clip = sfxData.changeLane;
				break;
			case SFXType.COLLECTCLOCK:
				_source.clip = sfxData.collectClock;
				break;
			case SFXType.COLLECTCOIN:
				_source.clip = sfxData.collectCoin;
				break;
			case SFXType.FALLOUT:
				_source.clip = sfxData.fallOut;
				break;
			case SFXType.FALLOUT2:
				_source.clip = sfxData.fallOut2;
				break;
			case SFXType.HITOBJECT:
				_source.clip = sfxData.hitObject;
				break;
			case SFXType.HITPERSON:
				_source.clip = sfxData.hitPerson;
				break;
			case SFXType.LOSE:
				_source.clip = sfxData.lose;
				break;
			case SFXType.TILEBREAK:
				_source.clip = sfxData.tileBreak;
				break;
			case SFXType.WATERSPLASH:
				_source.clip = sfxData.waterSplash;
				break;
			default:
				break;
		}
		if (_source != null)
		{
			_source.Play();
		}
	}

	public void PlaySFX(AudioClip _clip)
	{
		AudioSource cacheSource = GetSFXSource();
		cacheSource.clip = _clip;
		cacheSource.Play();
	}
}
