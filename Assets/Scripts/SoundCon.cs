/*
 * Plays sound effects and background music through AudioSources added to its own object: a fixed
 * pool for effects and one looping source for music. Startup builds the pool and the clip cache
 * once, and Awake runs it when _autoStartup is set. Load caches clips by resource path using
 * ListedResource. PlaySound takes the first idle pool source, and RemoveAll stops all playback and
 * drops clip references.
 */
using UnityEngine;
using System.Collections.Generic;

public class SoundCon : MonoBehaviour
{
	static SoundCon _instance;
	public static SoundCon Instance { get { return _instance; } }
	
	[SerializeField] private bool	_autoStartup = true;
	[SerializeField] private int	_soundSourcesCount = 3;
	
	AudioSource[]				_sndSources;
	AudioSource					_bgmSource;
	List<ListedResource>		_clips;

	void Awake()
	{
		if (_autoStartup)
			Startup(_soundSourcesCount);
		_instance = this;
	}
	
	public bool Startup(int numOfSndSources)
	{
		// A second Startup call does nothing, even when it asks for a different number of sources.
		if (_clips == null)
		{
			 _sndSources = new AudioSource[numOfSndSources];
			if (_sndSources == null)
			{
				Debug.Log("Failed: _sndSources = new AudioSource[" + numOfSndSources + "]");
				return false;
			}
			for (int i = 0; i < _sndSources.Length; i++)
			{
				_sndSources[i] = gameObject.AddComponent<AudioSource>();
				if(_sndSources[i] == null)
				{
					Debug.Log("Failed: _sndSources[" + i + "] = gameObject.AddComponent<AudioSource>()");
					return false;
				}
			}
			_bgmSource = gameObject.AddComponent<AudioSource>();
			if (_bgmSource == null)
			{
				Debug.Log("Failed: _bgmSource = gameObject.AddComponent<AudioSource>()");
				return false;
			}
			_bgmSource.loop = true;
			_clips	= new List<ListedResource>();
			if (_clips == null)
			{
				Debug.Log("Failed: _clips = new List<ListedResource>()");
				return false;
			}
		}
		return true;
	}
	
	public AudioClip Load(string path)
	{
		// Needs Startup to have run, since _clips is created there.
		foreach (ListedResource i in _clips)
		{
			if (i.path == path)
				return (i.obj as AudioClip);
		}
		
		ListedResource res = new ListedResource();
		if (res == null)
		{
			Debug.Log("Failed: resource = new ListedResource()");
			return null;
		}
		// A failed load is not cached and returns null.
		if (!res.OnLoad(path))
			return null;
		_clips.Add(res);
		// The as-cast gives null when the resource at that path is not an AudioClip.
		return (res.obj as AudioClip);
	}
	
	public void RemoveAll()
	{
		StopSoundAll();
		StopBGM();
		if (_sndSources != null)
		{
			foreach (AudioSource i in _sndSources)
			{
				i.clip = null;
			}
		}
		if (_bgmSource != null)
		{
			_bgmSource.clip = null;
		}
		if (_clips != null)
		{
			foreach (ListedResource i in _clips)
			{
				i.OnDestroy();
			}
			_clips.Clear();
		}
	}
	
	public AudioSource PlaySound(AudioClip clip)
	{
		// Returns null when sound is turned off. With 3 sources, a fourth overlapping sound is
		// dropped and a message is logged.
		if (_sndSources != null && GameSettings.IsPlayingSound)
		{
			foreach (AudioSource i in _sndSources)
			{
				if (!i.isPlaying)
				{
					i.clip = clip;
				    i.Play();
				    return i;
				}
			}
			Debug.Log("All audio sources are busy.");
		}
		return null;
	}
	
	/// <summary>
	/// Replaces whatever is playing, even when it is the same clip, so the track restarts.
	/// </summary>
	public void PlayBGM(AudioClip clip)
	{
		if (_bgmSource != null)
		{
			if (_bgmSource.isPlaying)
				_bgmSource.Stop();
			_bgmSource.clip = clip;
			_bgmSource.Play();
		}
	}
	
	public void RegisterBGM(AudioClip clip)
	{
		// Only queues the clip when the music source is idle, leaving a playing track alone;
		// PlayBGM() starts it later.
		if (_bgmSource != null)
		{
			if (!_bgmSource.isPlaying)
				_bgmSource.clip = clip;
		}
	}
	
	public void PlayBGM()
	{
		if (_bgmSource != null)
		{
			// Starts only when idle and a clip is set, so repeated calls do not restart the track.
			if (!_bgmSource.isPlaying && _bgmSource.clip != null)
				_bgmSource.Play();
		}
	}
	
	public void StopSoundAll()
	{
		if (_sndSources != null)
		{
			foreach (AudioSource i in _sndSources)
			{
				if (i.isPlaying)
					i.Stop();
			}
		}
	}
	
	public void StopBGM()
	{
		if (_bgmSource != null)
			_bgmSource.Stop();
	}
}
