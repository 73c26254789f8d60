/*
 * Manages game audio through two AudioSources on one object: index 0 plays effects and index 1
 * plays music. Effects can be played directly, picked at random from a list, or queued. Each frame
 * Update starts the next queued clip once the effects source is idle, and advances the music
 * playlist when a track ends, unless the application is paused. The volume setters clamp to 0..1,
 * write the value to MEProfile and apply it to the source. Init re-reads the stored profile
 * volumes and starts the playlist from the current index. Update also keeps the object at the
 * audio listener's position.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[RequireComponent(typeof(AudioSource))]
public class MESound : MonoBehaviour
{ 
	private const string SOUND_PATH = "Sounds/";

	// Attributes 
	public bool m_DisplayDebug = false;
	
	// Instance stuff
	private static MESound m_instance = null;
	public static MESound Instance
	{
		// Finds the scene object named "MESound" or creates one carrying this component, then
		// caches the component found on it.
		get { 
			if (m_instance == null)
			{
				GameObject go = GameObject.Find("MESound");
				if (go == null)
				{
					go = new GameObject("MESound", typeof(MESound));
				}
				m_instance = go.GetComponent<MESound>();
			}
			return m_instance; 
		}
	}

	/// <summary>
	/// Shared by all instances. OnEnable replaces it with the sources actually present on the
	/// singleton's object.
	/// </summary>
	private static AudioSource[] m_audioSources = new AudioSource[2];
	
	public void OnEnable()
	{ 

		// With no sources, it adds two. With one, it keeps that one for effects and adds a music
		// source. With two or more, it uses the array as it is, so the first two serve as effects
		// and music.
		m_audioSources = Instance.gameObject.GetComponents<AudioSource>();
		
		if(m_audioSources.Length == 0)
		{
			m_audioSources = new AudioSource[2];
			m_audioSources[0] = Instance.gameObject.AddComponent<AudioSource>();
			m_audioSources[1] = Instance.gameObject.AddComponent<AudioSource>();
		}
		else if(m_audioSources.Length == 1)
		{
			m_audioSources = new AudioSource[] { m_audioSources[0], null };
			m_audioSources[1] = Instance.gameObject.AddComponent<AudioSource>();
		}
	}
	
	// Accessors
	public static AudioSource Source
	{
		get { return m_audioSources[0]; }
		set { m_audioSources[0] = value; }
	}
	// -------------
	public static AudioSource MusicSource
	{
		get { return m_audioSources[1]; }
		set { m_audioSources[1] = value; }
	}
	// -------------
	private static AudioListener m_audioListener = null;
	
	// Init
	public void Init ()
	{
		// Instance Init
		m_instance = this;
        
		// Caches the listener that Update follows. The Listener property fetches it again if it is
		// still null.
		m_audioListener = Camera.mainCamera.GetComponent<AudioListener>();
		
		UpdateSoundVolume();	
		
		if (m_playList.Count > 0)
		{
			PlayMusic(m_playListId);
		}
	}

    // ~=============================================================( Set Sound settings )
    public void UpdateSoundVolume()
    {   
        // Profile volumes are applied only once the profile is LOADED. Each assignment also writes
        // the clamped value back to the profile through the setter.
        if (MEProfile.Status == MEProfile.MEPROFILE_STATUS_t.LOADED)
        {
            VolumeEffect = MEProfile.Options_Effects_Volume;
            VolumeMusic = MEProfile.Options_Music_Volume;
        }
        
		if( Source != null)
		{
			Source.volume = VolumeEffect;
		}
		if( MusicSource != null)
		{
        MusicSource.volume = VolumeMusic;
		}
    }
	
	// Shorthand for audio listener reference caching
	private static AudioListener Listener
	{
		get { 
			if (m_audioListener == null)
				m_audioListener = Camera.mainCamera.GetComponent<AudioListener>();
			return m_audioListener; 
		}
	}
	
	// Accessors
	private float m_volumeEffects = 1.0f;
	public static float VolumeEffect
	{
		get { return Instance.m_volumeEffects; }
		set 
		{ 
			// Clamping keeps the stored volume in 0..1. With the volume at 0.9,
			// AddEffectsVolume(0.2) asks for 1.1, stores 1.0, and GetEffectsVolumePercentage then
			// returns "100".
			Instance.m_volumeEffects = Mathf.Clamp(value, 0.0f, 1.0f);
			MEProfile.Options_Effects_Volume = Instance.m_volumeEffects;
			Source.volume = Instance.m_volumeEffects;
		}
	}
	//-----------------
	private float m_volumeMusic = 0.8f;
	public static float VolumeMusic
	{
		get { return Instance.m_volumeMusic; }
		set 
		{ 
			Instance.m_volumeMusic = Mathf.Clamp(value, 0.0f, 1.0f);
			MEProfile.Options_Music_Volume = Instance.m_volumeMusic;
			MusicSource.volume = Instance.m_volumeMusic;           
		}
	}
	
	
	// Play a sound
	public static void PlayOneShot(AudioClip a_clip)
	{
		if (a_clip != null)
			Source.PlayOneShot(a_clip);
	}
	public static void Play(AudioClip a_clip)
	{
		// A null clip leaves the current clip in place, so Play(null) replays whatever the effects
		// source last held.
		if (a_clip != null)
			Source.clip = a_clip;
        
		Source.Play();
	} 
	
	public static bool isPlaying()
	{
		return (Source.isPlaying);
	}
	
	public static void PlayRandom(List<AudioClip> a_clips)
	{
		if (a_clips!= null && a_clips.Count > 0)
			Play(a_clips[UnityEngine.Random.Range(0, a_clips.Count)]);
	}
	
	// Queued sounds
	private List<AudioClip> m_playQueue = new List<AudioClip>();
	public static void PlayQueued(AudioClip a_clip, bool a_flushQueue = false)
	{
		// Flushing clears pending clips first. The clip is queued only while the effects source is
		// busy; otherwise it plays at once.
		if (a_flushQueue) 
			Instance.m_playQueue.Clear();
        
		if (Source.isPlaying)
			Instance.m_playQueue.Add(a_clip);
		else
			Play(a_clip);
	}
	public static void PlayQueuedRandom(List<AudioClip> a_clips)
	{
		if (a_clips!= null && a_clips.Count > 0)
			PlayQueued(a_clips[UnityEngine.Random.Range(0, a_clips.Count)]);    
	}

	public static void PlayFromString(string a_file)
	{
		AudioClip l_clip = MELocale.GetLocaleResource<AudioClip>(SOUND_PATH + a_file);
		if (l_clip != null)
			Play(l_clip);
	}
    
	// Music stuff
	public List<AudioClip> m_playList = new List<AudioClip>();
	private int m_playListId = 0;
	private MUSIC_STATUS m_musicStatus = MUSIC_STATUS.Stop;

	public static void PlayMusic(int a_start = 0)
	{
		if (Instance.m_playList.Count > 0)
		{
			// An index past the end wraps to 0. With three tracks, NextMusic from id 2 asks for 3
			// and restarts at track 0.
			if (a_start >= Instance.m_playList.Count)
				a_start = 0;
			
			MusicSource.clip = Instance.m_playList[a_start];
			MusicSource.Play();
			Instance.m_musicStatus = MUSIC_STATUS.Play;
            
			Instance.m_playListId = a_start;
		}
	}
	
	public static void PauseMusic()
	{
		// Pauses only music that this class started and that is still audible. Setting Pause is
		// what allows ResumeMusic to restart it later.
		if (Instance.m_musicStatus == MUSIC_STATUS.Play && MusicSource.isPlaying)
		{
			MusicSource.Pause();
			Instance.m_musicStatus = MUSIC_STATUS.Pause;
		}
	}
	
	public static void ResumeMusic()
	{
		if (Instance.m_musicStatus == MUSIC_STATUS.Pause && !MusicSource.isPlaying)
		{
			MusicSource.Play();
			Instance.m_musicStatus = MUSIC_STATUS.Play;
		}
	}
	
	public static void NextMusic()
	{
		Instance.m_playListId++;
		PlayMusic(Instance.m_playListId);
	}
	
	private bool m_appPaused = false;
	
	// Update
	public void Update()
	{
		// Every frame the audio sources are placed at the listener's position.
		transform.position = Listener.transform.position;

		// Check for music change
		if (!m_appPaused && m_musicStatus == MUSIC_STATUS.Play && !MusicSource.isPlaying)
		{
			NextMusic();			
		}
        
		// Check for sound queue
		if (!Source.isPlaying && m_playQueue.Count > 0)
		{
			// The queue is first-in first-out, and it starts at most one clip per frame, only
			// while the effects source is idle.
			Play(m_playQueue[0]);
			m_playQueue.RemoveAt(0);
		}
	}
	
	private void OnApplicationPause(bool a_pause)
	{
		m_appPaused = a_pause;
		
		// When the app goes to the background, playing music pauses. When it returns, music
		// resumes only if PauseMusic had marked it paused.
		if (m_musicStatus != MUSIC_STATUS.Stop)
			if (a_pause)
				PauseMusic();
			else 
				ResumeMusic();
	}
    
	public void OnGUI()
	{
		if (!m_DisplayDebug)
			return;
        
		if (Source.isPlaying == true)
		{
			GUILayout.Label("Currently playing : " + Source.clip);
		}
        
		if (MusicSource.isPlaying== true)
		{
			GUILayout.Label("Current music : " + MusicSource.clip);
		}
	}
	
	public void AddMusicVolume(float a_volume)
	{
		VolumeMusic += a_volume;
	}
	
	public void AddEffectsVolume(float a_volume)
	{
		VolumeEffect += a_volume;
	}
	
	public string GetMusicVolumePercentage()
	{
		// Converts the 0..1 volume to a whole percentage. For example, 0.8 gives "80".
		return Mathf.RoundToInt(m_volumeMusic * 100.0f).ToString(); 
	}
	
	public string GetEffectsVolumePercentage()
	{
		return Mathf.RoundToInt(m_volumeEffects * 100.0f).ToString(); 
	}
	
	public string GetMusicQueue()
	{
		string retval = string.Empty;
		retval += "Music status :" + m_audioSources[1].isPlaying + Environment.NewLine;
		// Lists the whole playlist, not only the tracks still to come.
		foreach (AudioClip clip in m_playList)
		{
			retval += clip.name + Environment.NewLine;
		}
		
		return retval;
	}
	
	public string GetPlayQueue()
	{
		string retval = string.Empty;
		retval += "Current play : " + m_audioSources[0].isPlaying + Environment.NewLine;
		foreach (AudioClip clip in m_playQueue)
		{
			retval += clip.name + Environment.NewLine;
		}
		
		return retval;
	}

}
