/*
 * Plays the game's audio through AudioSource components added to its own GameObject. There is one
 * shared source each for music, voice lines and a looping effect, plus a new source per UI sound,
 * tracked by clip name in m_uiAudioDictionary. Music and effect volume multipliers come from
 * PlayerPrefs and are zero while muted. Music runs as a single coroutine held in
 * playBGMEnumerator, so each new track stops the previous task. Voice lines and plain UI sounds
 * are watched by coroutines that wait out the clip length, raise PlayVoiceEndEvent with the clip
 * name and drop the dictionary entry.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using ObriTro;

public class SoundService : CSingleton<SoundService>
{
	/// <summary>
	/// Each fade adds deltaTime times 2 to a counter that stops at 1, so a fade in or out lasts
	/// about half a second.
	/// </summary>
	private const float BGM_FADEOUT_SPEED = 2.0f;
	
	public BELRENEXAction finishAction;
	private AudioSource m_BGMSource;
	private AudioSource m_VoiceSource;
	private AudioSource m_LoopSource;
	/// <summary>
	/// Holds at most one source per clip name: the first one started. Later sources playing the
	/// same clip still play but are not recorded.
	/// </summary>
	private Dictionary<string, AudioSource> m_uiAudioDictionary = new Dictionary<string, AudioSource>();

	/// <summary>
	/// Multiplies the volume passed to looping and UI sounds, so 0.5 requested at 0.8 plays at 0.4.
	/// </summary>
	private float m_effectSoundVolume = 1.0f;
	/// <summary>
	/// Target level of the music fade-in, times the requested volume.
	/// </summary>
	private float m_bgmSoundVolume = 1.0f;
	[SerializeField]
	private int m_maxNumOfSameSoundCanPlayAtTheSameTime = 3;
	
	/// <summary>
	/// Set while the end watcher of the current voice line runs, and cleared by that watcher when
	/// it finishes.
	/// </summary>
	private IEnumerator m_VoiceFlowChecker;
	/// <summary>
	/// The one running music task, whether from the asset service or from disk; whichever of
	/// playBGM and PlaySong starts next stops it first.
	/// </summary>
	private IEnumerator playBGMEnumerator;

	private BELRENEXAction m_playVoiceEnd;

	public event BELRENEXAction PlayVoiceEndEvent
		
	{
		// Synchronized makes the runtime lock on this instance, so concurrent subscribe and
		// unsubscribe calls cannot lose a handler.
		[MethodImplAttribute(MethodImplOptions.Synchronized)]
		add
		{ 
			m_playVoiceEnd += value;
		}
		[MethodImplAttribute(MethodImplOptions.Synchronized)]
		remove
		{
			m_playVoiceEnd -= value;
		}
	}


	#region streaming
	/// <summary>
	/// These setters only change the multipliers; sources already playing keep their volume, unlike
	/// OnMusicVolumeChanged and OnSFXVolumeChanged.
	/// </summary>
	public float  effectSoundVolume
	{
		set
        {
			m_effectSoundVolume = value;
		}
	}
	public float bgmSoundVolume
	{
		set
        {
			m_bgmSoundVolume = value;
		}
	}
	#endregion
	
	/// <summary>
	/// Returns the music source, which is null until the first track has loaded.
	/// </summary>
	public AudioSource getAudioSource
	{
		get
		{
			return m_BGMSource;
		}
	}
	
	private void Awake()
	{
		m_uiAudioDictionary = new Dictionary<string, AudioSource>();
	}

	private void OnEnable()
	{
	}

	private void OnDisable()
	{
	}

	public float GetBgSoundVolume
	{
		get
		{
			return m_bgmSoundVolume;
		}
	}

	public float GetSoundEffectsVolume
	{
		get
		{
			return m_effectSoundVolume;
		}
	}

	/// <summary>
	/// All keys are prefixed with GameData.PLAYER_PREFS_VERSION. GetFloat without a default returns
	/// 0 for a missing key, so volumes never saved load as silent.
	/// </summary>
	public void LoadSoundSettings()
	{
		if(PlayerPrefs.GetInt(GameData.PLAYER_PREFS_VERSION + "Mute") == 1)
		{
			m_effectSoundVolume = 0f;
			m_bgmSoundVolume = 0f;
			
		}
		
		else
		{
			m_effectSoundVolume = PlayerPrefs.GetFloat(GameData.PLAYER_PREFS_VERSION + "SoundVolume");
			m_bgmSoundVolume = PlayerPrefs.GetFloat(GameData.PLAYER_PREFS_VERSION + "BGMVolume");
		}
	}

	/// <summary>
	/// Stops voice, the looping sound and all UI sounds; music is stopped only when clearBGM is
	/// true.
	/// </summary>
	public void clear(bool clearBGM = false)
	{
		if (GetComponents<AudioSource>() == null)
			return;

		if (m_VoiceSource != null)
			m_VoiceSource.Stop();

		clearUISound();
			
		if (m_LoopSource != null)
			m_LoopSource.Stop();

		if (clearBGM && m_BGMSource != null)
			m_BGMSource.Stop();
	}

	/// <summary>
	/// Stopped UI sources stay attached until their watcher coroutine reaches the clip length and
	/// destroys them.
	/// </summary>
	public void clearUISound()
	{
		if (GetComponents<AudioSource>() == null)
			return;

		foreach (KeyValuePair<string, AudioSource> pair in m_uiAudioDictionary)
		{
			if (pair.Value != null)
				pair.Value.Stop();
		}

		m_uiAudioDictionary.Clear();
	}

	/// <summary>
	/// True from playUISound until the watcher removes the name or clearUISound empties the
	/// dictionary, even if the sound has been stopped.
	/// </summary>
	public bool isUISoundPlaying(string soundName)
	{
		return m_uiAudioDictionary.ContainsKey(soundName);
	}

	public bool isBGMPlaying(string soundName)
	{
		if (m_BGMSource == null || m_BGMSource.clip == null || m_BGMSource.clip.name != soundName)
			return false;

		return m_BGMSource.isPlaying;
	}

	/// <summary>
	/// Reports whether the single looping source plays at all, whatever clip it holds.
	/// </summary>
	public bool isLoopingSoundPlaying(string soundName)
	{
		if (m_LoopSource == null)
			return false;
		
		return m_LoopSource.isPlaying;
	}

	public AudioClip getUIClip(string soundName)
	{
		return Service.Get<AssetService>().GetRegularAsset<AudioClip>(AssetBundleConstants.SOUNDS, soundName);
	}

	/// <summary>
	/// Only one looping sound exists: a new call reconfigures the shared source and replaces its
	/// clip. Returns null and logs a warning when the clip is not found.
	/// </summary>
	public AudioSource playLoopingSound(string soundName, float volume = 1f,
	                                    float pitch = 1f, int priority = 128)
	{
		GameObject soundPool = getAudioPool();
		AudioClip uiClip = getUIClip(soundName);
		
		if (uiClip != null)
		{
			if (m_LoopSource == null)
				m_LoopSource = soundPool.AddComponent<AudioSource>();
			
			SoundOpt soundOpt = SoundOpt.Loop;
			
			volume = volume * m_effectSoundVolume;
			
			configureAudioSource(m_LoopSource, soundOpt, volume, pitch, priority);
			
			// Only the clip assignment depends on the name check; both branches call Play, which
			// restarts the clip from its start.
			if (m_LoopSource.clip == null || uiClip.name != m_LoopSource.clip.name)
			{
				m_LoopSource.clip = uiClip;
				m_LoopSource.Play();
			}
			else
			{
				m_LoopSource.Play();
			}
			
			return m_LoopSource;
		}
		else
		{
			D.Warn("[Warning]Service->playLoopingSound: can't find sound " + soundName + " from asset", false);
		}
		
		return null;
	}
	
	public void stopLoopingSound()
	{
		if (m_LoopSource != null)
			m_LoopSource.Stop();
	}

	/// <summary>
	/// Passes playConcurrently as true, so each call adds a new source even when the same clip is
	/// already playing; without Loop or FadeOut, the watcher destroys the source afterwards.
	/// </summary>
	public void PlayOneShot(string soundName, BELRENEXAction callback = null, float volume = 1f,float pitch = 1f, int priority = 128)
	{
		GameObject soundPool = getAudioPool();
		AudioClip uiClip = getUIClip(soundName);

		playUISound(uiClip, callback, SoundOpt.None, volume, pitch, priority, true);
	}

	/// <summary>
	/// Voice volume is the per-character level times the master level, each defaulting to 1, so 0.5
	/// and 0.8 give 0.4. The effect multiplier is not applied, and mute gives 0.
	/// </summary>
	public void PlayVoice(string soundName, string characterName, BELRENEXAction callback = null, float pitch = 1f, int priority = 128)
	{
		float volume;
		float master;
		if(PlayerPrefs.GetInt(GameData.PLAYER_PREFS_VERSION + "Mute") == 1)
		{
			volume = 0f;
			master = 0f;
		}
		
		else
		{
			volume = PlayerPrefs.GetFloat(GameData.PLAYER_PREFS_VERSION + "VolumeName_" + characterName, 1f);
			master = PlayerPrefs.GetFloat(GameData.PLAYER_PREFS_VERSION + "VolumeName_" + System.Enum.GetName(typeof(VolumeName), VolumeName.Master), 1f);
		}
		
		playVoiceInternal(soundName, characterName, callback, volume * master, pitch, priority);

	}

	private void playVoiceInternal(string soundName, string characterName, BELRENEXAction callback, float volume = 1f, float pitch = 1f, int priority = 128)
	{
		GameObject soundPool = getAudioPool();

		AudioClip uiClip = Service.Get<AssetService>().GetVoiceFileAsset(soundName, characterName);

		if (uiClip != null)
		{
			if (m_VoiceSource == null)
				m_VoiceSource = soundPool.AddComponent<AudioSource>();
			
			// A line whose end check is still running is reported as ended before it is replaced,
			// so listeners see every voice line end once.
			if (m_VoiceFlowChecker != null)
                OnPlayVoiceEnd(m_VoiceSource.clip.name);
			
			configureAudioSource(m_VoiceSource, SoundOpt.None, volume, pitch, priority);
			
			if (m_VoiceSource.clip == null || uiClip.name != m_VoiceSource.clip.name)
			{
				m_VoiceSource.clip = uiClip;
				m_VoiceSource.Play();
			}
			else
			{
				m_VoiceSource.Play();
			}
			
			// Without stopping it, the old watcher would keep counting toward the old clip's
			// length, then raise the end event and clear m_VoiceFlowChecker while the new line
			// still plays.
			if (m_VoiceFlowChecker != null)
			{
				StopCoroutine(m_VoiceFlowChecker);
			}
			
			// Passing false keeps the shared voice source instead of destroying it when the line
			// ends.
			m_VoiceFlowChecker = checkingFlow(m_VoiceSource, false, callback);
		
			StartCoroutine(m_VoiceFlowChecker);
		}
		else
		{
            D.Warn("[Warning]Service->playVoice: can't find sound " + soundName + " from asset", false);
		}
	}

	/// <summary>
	/// Only stops the audio; the watcher keeps counting and still raises the end event once the
	/// clip length has passed.
	/// </summary>
	public void StopVoice()
	{
		if (m_VoiceSource != null) 
		{
			m_VoiceSource.Stop();
		}
	}
	
	public bool isVoiceStillPlaying()
	{
		if (m_VoiceSource == null)
			return false;
		
		return m_VoiceSource.isPlaying;
	}

	protected virtual void OnPlayVoiceEnd(string soundName)
	{
		// Invoke the event listeners to let them know we're done.
		if (m_playVoiceEnd != null)
		{
			m_playVoiceEnd(soundName);
		}
	}

	/// <summary>
	/// Returns early only when the same track is already playing; any other call, including a
	/// paused same track, restarts the load-and-fade task.
	/// </summary>
	public void playBGM(string soundName, float volume = 1f, 
                        float pitch = 1f, int priority = 128)
	{
		if (m_BGMSource != null && 
                m_BGMSource.isPlaying && 
                m_BGMSource.clip.name == soundName)
        {
			return;
		}
		
		if (playBGMEnumerator != null)
		{
			StopCoroutine(playBGMEnumerator);
		}
		
		playBGMEnumerator = playBGMTask(soundName, volume, pitch, priority);
		StartCoroutine(playBGMEnumerator);
	}

    /// <summary>
    /// Loads the track from disk instead of the asset service and skips the same-track check of
    /// playBGM.
    /// </summary>
    public void PlaySong(string filename, BELRENEXAction callback = null)
    {
        if (playBGMEnumerator != null)
        {
            StopCoroutine(playBGMEnumerator);
        }

        playBGMEnumerator = PlaySongTask(filename, callback, 1f, 1f, 128);
        StartCoroutine(playBGMEnumerator);
    }

    private IEnumerator PlaySongTask(string filename, BELRENEXAction callback = null, float volume = 1f,
                             float pitch = 1f, int priority = 128)
    {
        GameObject soundPool = getAudioPool();
        //Music Room Folder
        string directory = Application.dataPath;
        // Drops one trailing segment of Application.dataPath: "/Game/Data" splits into "", "Game"
        // and "Data", and rejoining the first two gives "/Game", so the file is read from
        // "/Game/MusicRoom/name.mp3".
        int backs = 1;
        string[] split = directory.Split(new char[] { '/' });
        directory = string.Empty;

        for (int i = 0; i < split.Length - backs; i++)
        {
            directory += split[i];

            if (i < split.Length - backs - 1)
            {
                directory += "/";
            }
        }

        directory += GameConstants.MUSIC_STORAGE_PATH;
        string fullPath = directory + "/" + filename + ".mp3";
        Debug.Log(fullPath);

        if (System.IO.Directory.Exists(directory) && System.IO.File.Exists(fullPath))
        {
            WWW www = new WWW("file://" + fullPath);

            // Polls the download once per frame until it reports full progress.
            while(www.progress < 1f)
            {
                Debug.Log("Loading Song: " + www.progress);
                yield return null;
            }

            AudioClip clip = www.GetAudioClip(true, false, AudioType.MPEG);
            clip.name = filename;

            // Waits until the clip has either loaded or failed; only a loaded clip is played.
            while(clip.loadState != AudioDataLoadState.Loaded && clip.loadState != AudioDataLoadState.Failed)
            {
                Debug.Log("clip.loadState: " + clip.loadState);
                yield return null;
            }

            if (clip != null && clip.loadState == AudioDataLoadState.Loaded)
            {
                if (m_BGMSource == null)
                    m_BGMSource =
                        soundPool.AddComponent<AudioSource>();
                SoundOpt soundOpt = SoundOpt.Loop | SoundOpt.FadeOut;
                // Starts at volume 0 so the loop below can fade in. Unlike playBGMTask, the
                // previous music is not faded out first.
                configureAudioSource(m_BGMSource, soundOpt, 0f,
                                     pitch, priority);

                if (m_BGMSource.clip == null ||
                   clip.name != m_BGMSource.clip.name)
                {
                    m_BGMSource.clip = clip;
                    m_BGMSource.Play();
                }
                else
                {
                    m_BGMSource.Play();
                }

                // A negative volume skips the fade-in and leaves the track playing at 0.
                if (volume >= 0f)
                {
                    float elapsedTime = 0.0f;
                    while (elapsedTime < 1.0f)
                    {
                        elapsedTime +=
                            Time.deltaTime * BGM_FADEOUT_SPEED;
                        // Mathf.Lerp clamps its factor, so a final step past 1 still lands exactly
                        // on volume times m_bgmSoundVolume; with 1 and 0.6, that is 0.6.
                        m_BGMSource.volume =
                            Mathf.Lerp(0f, volume * m_bgmSoundVolume,
                                       elapsedTime);
                        yield return new WaitForEndOfFrame();
                    }
                }
                if (callback != null) callback(true);
            }

            else
            {
                Debug.LogError("[Warning]Service->playBGM: can't find sound " +
                               filename + " from asset");
                if (callback != null) callback(false);
            }
            playBGMEnumerator = null;

        }
        else
        {
            Debug.Log("Directory or file does not Exist");
            if (callback != null) callback(false);
        }
    }

	
	private IEnumerator playBGMTask(string soundName, float volume = 1f,
	                                float pitch = 1f, int priority = 128)
	{
		GameObject soundPool = getAudioPool();
		AudioClip clip = null;

		// Waiting one frame first means a call that is replaced within the same frame never starts
		// a request.
		yield return null;

        var request = Service.Get<AssetService>()
		                                  .GetAsyncAsset("Sounds/" + soundName);

		// The old track fades to 0 while the new asset loads, so a missing track still leaves the
		// previous music silent but playing.
		if (m_BGMSource != null && m_BGMSource.isPlaying && m_BGMSource.volume >= 0f)
		{
			float elapsedTime = 0.0f;
			
			float origVolume = m_BGMSource.volume;
			
			while (elapsedTime < 1.0f)
			{
				elapsedTime += Time.deltaTime * BGM_FADEOUT_SPEED;
				m_BGMSource.volume = Mathf.Lerp(origVolume, 0f, elapsedTime);
				yield return new WaitForEndOfFrame();
			}
		}

		if (request == null) 
		{
			D.Log("ERROR TRYING TO PLAY BGM THAT DOES NOT EXIST: " + soundName, false);
			yield break;
		}

		// Polls the request once per frame until it finishes.
		while (!request.IsDone ()) 
		{
			yield return null;
		}

		clip = request.GetAsset<AudioClip> ();
		
		if (clip != null)
		{
			if (m_BGMSource == null)
				m_BGMSource = soundPool.AddComponent<AudioSource>();
			
			SoundOpt soundOpt = SoundOpt.Loop | SoundOpt.FadeOut;
			
			configureAudioSource(m_BGMSource, soundOpt, 0f, pitch, priority);
			
			if (m_BGMSource.clip == null || clip.name != m_BGMSource.clip.name)
			{
				m_BGMSource.clip = clip;
				m_BGMSource.Play();
			}
			else
			{
				m_BGMSource.Play();
			}
			
			if (volume >= 0f)
			{
				float elapsedTime = 0.0f;
				while (elapsedTime < 1.0f)
				{
					elapsedTime += Time.deltaTime * BGM_FADEOUT_SPEED;
					m_BGMSource.volume = Mathf.Lerp(0f, volume * m_bgmSoundVolume, elapsedTime);
					yield return new WaitForEndOfFrame();
				}
			}
		}
		else
        {
			Debug.LogError("[Warning]Service->playBGM: can't find sound " + soundName + " from asset");
		}

		// Cleared once the task ends, so later calls see no running music task.
		playBGMEnumerator = null;
	}

	/// <summary>
	/// Stops the source and any running music task, abandoning a load or fade in progress.
	/// </summary>
	public void stopBGM()
	{
		if (m_BGMSource != null)
		{
			m_BGMSource.Stop();
		}

		if (playBGMEnumerator != null)
		{
            StopCoroutine(playBGMEnumerator);
		}
	}

	public void pauseBGM()
	{
		if (m_BGMSource != null)
		{
			m_BGMSource.Pause();
		}
	}

	public void resumeBGM()
	{
		if (m_BGMSource != null)
		{
			m_BGMSource.Play();
		}
	}

	/// <summary>
	/// Saved volumes are never overwritten here, so unmuting restores them from PlayerPrefs; the
	/// stored flag flips between 0 and 1.
	/// </summary>
	public void ToogleSounds()
	{
		if(PlayerPrefs.GetInt(GameData.PLAYER_PREFS_VERSION + "Mute") == 1)
		{
			OnMusicVolumeChanged(PlayerPrefs.GetFloat(GameData.PLAYER_PREFS_VERSION + "BGMVolume"));
			OnSFXVolumeChanged(PlayerPrefs.GetFloat(GameData.PLAYER_PREFS_VERSION + "SoundVolume"));
			PlayerPrefs.SetInt(GameData.PLAYER_PREFS_VERSION + "Mute", 0);
		}

		else
		{
			OnMusicVolumeChanged(0f);
			OnSFXVolumeChanged(0f);
			PlayerPrefs.SetInt(GameData.PLAYER_PREFS_VERSION + "Mute", 1);
		}

		Debug.Log("Is it mute? " + PlayerPrefs.GetInt(GameData.PLAYER_PREFS_VERSION + "Mute"));
	}
	
	/// <summary>
	/// Loop comes from the Loop flag alone; FadeOut is handled by the callers. A null source is
	/// ignored.
	/// </summary>
	private void configureAudioSource(AudioSource audioSource, 
	                                  SoundOpt soundOpt = SoundOpt.None, 
		                                float volume = 1f, 
		                                float pitch = 1f, 
		                                int priority = 128)
	{
		if (audioSource != null)
		{
			audioSource.volume = volume;
			audioSource.pitch = pitch;
            audioSource.loop = (soundOpt & SoundOpt.Loop) == 0 ? false : true;
			audioSource.priority = priority;
        }
    }
	
	/// <summary>
	/// Every source lives on this object, which is why OnSFXVolumeChanged can find them all with
	/// GetComponents.
	/// </summary>
	private GameObject getAudioPool()
	{
		return gameObject;
	}
	
	/// <summary>
	/// Creates a new source for every call that gets past the concurrency check. With
	/// playConcurrently false, a clip whose name is already tracked is skipped. FadeOut sounds are
	/// faded and kept; all others are watched, then destroyed.
	/// </summary>
	protected void playUISound(AudioClip clip, 
	                           BELRENEXAction callback = null, 
		                        SoundOpt soundOpt = SoundOpt.None, 
		                        float volume = 1f, 
		                        float pitch = 1f,
		                        int priority = 12,
                                bool playConcurrently = true)
	{
		if (clip != null)
		{
			GameObject soundPool = getAudioPool();
			string clipName = clip.name;
			
			if (!playConcurrently &&
			    m_uiAudioDictionary.ContainsKey(clipName))
			{
				return;
			}
			
			AudioSource uiSource = soundPool.AddComponent<AudioSource>();
			volume = volume * m_effectSoundVolume;
			configureAudioSource(uiSource, soundOpt, volume, pitch, priority);

			uiSource.clip = clip;

			//Temporary solution for adding callbacks through sound manager
            if (!m_uiAudioDictionary.ContainsKey(clipName))
			{
				m_uiAudioDictionary.Add(uiSource.clip.name, uiSource);
			}
			
			uiSource.Play();
			
			if ((soundOpt & SoundOpt.FadeOut) != 0)
			{
				StartCoroutine(fadeOutFlow(uiSource, false));
			}
			else
			{
				StartCoroutine(checkingFlow(uiSource, true, callback));
			}
		}
	}

	/// <summary>
	/// Counts deltaTime from the frame after start until it reaches the clip length, so pausing,
	/// stopping or changing pitch does not change when it ends. A 2.5 s clip ends about 2.5 s
	/// later.
	/// </summary>
	private IEnumerator checkingFlow(AudioSource audioSource, 
	                                 bool destroySource = false, BELRENEXAction callback = null)
	{
		if (audioSource == null)
		{
            D.Warn("[Warning]SundService->playFlow: audio source is null", false);
			yield break;
		}
		
		float timeplaying = 0f;
		yield return null;

        while (timeplaying < audioSource.clip.length)
		{
			timeplaying += Time.deltaTime;
			yield return null;
		}

		// Raised for plain UI sounds as well as voice lines.
		OnPlayVoiceEnd(audioSource.clip.name);
		if (audioSource == m_VoiceSource)
			m_VoiceFlowChecker = null;
		
		string clipName = audioSource.clip.name;
		
		// Removes the entry by name, even when another source playing the same clip registered it.
		if (m_uiAudioDictionary.ContainsKey(clipName))
		{
			m_uiAudioDictionary.Remove(clipName);
		}
		
		// Only sources it owns get the callback, called with false and "playsound", and are
		// destroyed.
		if (destroySource)
        {
            if(callback != null) callback(false, "playsound");
            Destroy(audioSource);
        }
	}
	
	private IEnumerator fadeOutFlow(AudioSource audioSource, bool destroySource = false)
	{
		if (audioSource == null)
		{
			D.Warn("[Warning]Service->playAndFadeOut: audio source is null", false);
			yield break;
		}
		
		float length = audioSource.clip.length;
		float time = 0f;
		
		while (time < length)
		{
			float volume =  0f;
			float startVolume = 1f;
			time += Time.deltaTime;
			// Volume follows a quarter cosine from 1 at the start to 0 at the clip length. For a 2
			// s clip at 1 s, this gives cos(pi/4), about 0.71, whatever volume the source was
			// configured with.
			volume = startVolume * Mathf.Cos((Mathf.PI / (2 * length)) * time);
			
			if (audioSource != null)
			{
				audioSource.volume = volume >=0 ? volume : 0f;
			}
			
			yield return null;
		}
		
		string clipName = audioSource.clip.name;
		
		if (m_uiAudioDictionary.ContainsKey(clipName))
		{
			m_uiAudioDictionary.Remove(clipName);
		}
		
		if (destroySource)
			Destroy(audioSource);
	}

	private void OnPreSceneLoaded(object[] param)
	{

	}

	/// <summary>
	/// A running fade-in reads m_bgmSoundVolume every frame, so it moves toward the new level.
	/// </summary>
	public void OnMusicVolumeChanged(float param)
	{
		m_bgmSoundVolume = param;
		
		if (m_BGMSource != null)
		{
			m_BGMSource.volume = m_bgmSoundVolume;
		}
	}

	/// <summary>
	/// Sets every source except music, including voice and the looping sound, to the raw
	/// multiplier, replacing any per-call volume: a UI sound started at 0.5 becomes 0.8.
	/// </summary>
	public void OnSFXVolumeChanged(float param)
	{
		m_effectSoundVolume = param;

		AudioSource[] sources = GetComponents<AudioSource>();

		foreach (AudioSource source in sources)
		{
			if (source != m_BGMSource)
			{
				source.volume = m_effectSoundVolume;
			}
		}
	}
}
