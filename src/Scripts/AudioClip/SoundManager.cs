/*
 * Keeps one persistent singleton with two child AudioSources: a looping one for background music
 * and one for one-shot effects. A clip is found from a sound ID through the sound table, mapped to
 * a Resources folder by its sound type, and loaded again on each request. Both volumes are taken
 * from the game options.
 */
using UnityEngine;

[RequireComponent( typeof(AudioSource) )]
public class SoundManager : SBehaviourSingleton<SoundManager>
{
	AudioSource _bgmAudioSource;
	AudioSource _audioSource;
	void Awake()
	{
		// The children are parented to this object, so DontDestroyOnLoad below keeps them across
		// scene loads too.
		GameObject newObj = new GameObject();
		_bgmAudioSource = newObj.AddComponent<AudioSource>();
		newObj.transform.parent = transform;
		_bgmAudioSource.loop = true;
		_bgmAudioSource.volume = 0.5f;
		newObj.name = "bgmAudioSource";
		
		newObj = new GameObject();
		_audioSource = newObj.AddComponent<AudioSource>();
		_audioSource.volume = 0.5f;
		newObj.transform.parent = transform;
		newObj.name = "AudioSource";

		DontDestroyOnLoad (gameObject);

		// Replaces the 0.5 defaults set above with the saved option values.
		ApplyGameOptionVolume();
	}

	public void ApplyGameOptionVolume()
	{
		var optionData = GameOption.Inst.GetOptionData();

		// Option values are percentages: 80 becomes a volume of 0.8.
		_bgmAudioSource.volume = optionData.bgmVolumeValue / 100.0f;
		_audioSource.volume = optionData.effectVolumeValue / 100.0f;
	}

	public void PlaySound(string soundSid)
	{
		AudioClip clip = loadClip(soundSid);
		if( null != clip )
		{
			// PlayOneShot lets effects overlap on the one source without cutting each other off.
			_audioSource.PlayOneShot(clip);
		}
	}

	public void PlaySound(AudioClip clip)
	{
		if( null != clip )
		{
			_audioSource.PlayOneShot(clip);
		}
	}

	public void StopBGM()
	{
		_bgmAudioSource.Stop();
	}

	public void PlayBGM(string soundSid)
	{
		AudioClip clip = loadClip(soundSid);

		if( null != clip )
		{
			// A valid ID swaps the clip and restarts the music; an unknown ID leaves the current
			// music playing.
			_bgmAudioSource.clip = clip;
			_bgmAudioSource.Play();
		}
	}

	/// <summary>
	/// Returns null for a missing table row, an unknown type or a failed load, and logs only the
	/// last two cases; for example a Battle entry with FileName hit resolves to
	/// prefabs/sound/Battle/hit.
	/// </summary>
	AudioClip loadClip(string soundSid)
	{
		var dtSound = DataManager.GetDTSound(soundSid);
		if( null == dtSound )
		{
			return null;
		}

		string soundPath = null;
		switch(dtSound.SoundType)
		{
		case eSoundType.BGM:
			soundPath = string.Format("prefabs/sound/BGM/{0}", dtSound.FileName);
			break;
		case eSoundType.Battle:
			soundPath = string.Format("prefabs/sound/Battle/{0}", dtSound.FileName);
			break;
		case eSoundType.Voice:
			soundPath = string.Format("prefabs/sound/Voice/{0}", dtSound.FileName);
			break;
		case eSoundType.UI:
			soundPath = string.Format("prefabs/sound/UI/{0}", dtSound.FileName);
			break;
		default:
			Log.Error(LogModule.Sound, "SoundManager::loadClip Error : Invalid SoundType SID:{0}", soundSid);
			return null;
		}

		AudioClip audioClip = Resources.Load(soundPath) as AudioClip;
		if( null == audioClip )
		{
			Log.Error(LogModule.Sound, "SoundManager::loadClip Error : Invalid SoundPath SID:{0} Path:{1}", soundSid, soundPath);
			return null;
		}

		return audioClip;
	}


}
