/*
 * Plays sound through one lazily created manager that outlives scene loads. Awake gives it a
 * looping music source. Each sound-effect id gets its own AudioSource the first time it plays, and
 * that source is reused afterwards. Stop, pause, resume and volume calls act on the music source
 * and on every cached effect source.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays the music on one AudioSource and each sound effect on an AudioSource of its own, by the
/// ids of AudioConfig.
/// </summary>
public class AudioManager : MonoBehaviour
{
    private static AudioManager _instance;

    public static AudioManager Instance
    {
        get
        {
            // Unity's null check is also true for a destroyed manager, so a new one is made.
            // AddComponent runs Awake at once, so _music exists before Instance returns.
            if (_instance == null)
            {
                GameObject go = new GameObject("AudioManager");
                DontDestroyOnLoad(go);
                _instance = go.AddComponent<AudioManager>();
            }
            return _instance;
        }
    }

    private AudioSource _music;
    private Dictionary<int, AudioSource> _sfx = new Dictionary<int, AudioSource>();
    /// <summary>
    /// The effect volume is kept here so that effect sources created later start at the last value
    /// set.
    /// </summary>
    private float _sfxVolume = 1;

    /// <summary>
    /// Only effect sources are checked; music playing does not count.
    /// </summary>
    public bool IsSfxPlaying
    {
        get
        {
            foreach (AudioSource source in _sfx.Values)
            {
                if (source.isPlaying)
                {
                    return true;
                }
            }
            return false;
        }
    }

    void Awake()
    {
        _music = gameObject.AddComponent<AudioSource>();
        _music.loop = true;
    }

    public void PlayMusic(int id)
    {
        _music.clip = Resources.Load<AudioClip>(AudioConfig.Instance.GetClipById(id));
        _music.Play();
    }

    /// <summary>
    /// With _mutex a sound that is still playing is left to play on instead of starting again.
    /// </summary>
    public void PlaySfx(int id, bool loop = false, bool _mutex = true)
    {
        // The first play of an id adds and caches a source. Later plays reuse it, so one id never
        // overlaps itself.
        if (!_sfx.ContainsKey(id))
        {
            AudioSource source = gameObject.AddComponent<AudioSource>();
            source.clip = Resources.Load<AudioClip>(AudioConfig.Instance.GetClipById(id));
            source.volume = _sfxVolume;
            _sfx.Add(id, source);
        }
        // With _mutex false, Play on a source that is already playing restarts it from the start.
        if (_mutex && _sfx[id].isPlaying)
        {
            return;
        }
        // Loop is set on every play, so a later call without loop turns looping off for that id.
        _sfx[id].loop = loop;
        _sfx[id].Play();
    }

    public void PlaySfx(string key)
    {
        // An unknown key throws from AudioConfig's dictionary lookup.
        PlaySfx(AudioConfig.Instance.GetIdByKey(key));
    }

    public void StopSfx()
    {
        foreach (AudioSource source in _sfx.Values)
        {
            source.Stop();
        }
    }

    public void StopMusic()
    {
        _music.Stop();
    }

    public void StopSound()
    {
        StopMusic();
        StopSfx();
    }

    public void PauseSound()
    {
        _music.Pause();
        foreach (AudioSource source in _sfx.Values)
        {
            source.Pause();
        }
    }

    public void ResumeSound()
    {
        _music.UnPause();
        foreach (AudioSource source in _sfx.Values)
        {
            source.UnPause();
        }
    }

    public void SetMusicVolumn(float volume)
    {
        _music.volume = volume;
    }

    public void SetSfxVolumn(float volume)
    {
        _sfxVolume = volume;
        foreach (AudioSource source in _sfx.Values)
        {
            source.volume = volume;
        }
    }
}
