/*
 * Makes on first use one GameObject carrying this component, which is kept across scene loads.
 * Awake adds the VideoPlayer and hooks its end event. PlayVideo stores the end callback and starts
 * the url, and OnEnd stops the player and runs that callback once.
 */
using System;
using UnityEngine;
using UnityEngine.Video;

/// <summary>
/// Plays a video from a url and calls back when it reaches its end.
/// </summary>
public class VideoPlayManager : MonoBehaviour
{
    private static VideoPlayManager _instance;

    public static VideoPlayManager Instance
    {
        get
        {
            if (_instance == null)
            {
                GameObject go = new GameObject("VideoPlayManager");
                DontDestroyOnLoad(go);
                // AddComponent runs Awake before it returns, so _player exists before any
                // PlayVideo call.
                _instance = go.AddComponent<VideoPlayManager>();
            }
            return _instance;
        }
    }

    private VideoPlayer _player;
    private Action _onEnd;

    void Awake()
    {
        _player = gameObject.AddComponent<VideoPlayer>();
        _player.loopPointReached += OnEnd;
    }

    public void PlayVideo(string url, Action onEnd)
    {
        // A second call before the first video ends replaces the callback, so only the latest one
        // runs.
        _onEnd = onEnd;
        _player.url = url;
        _player.Play();
    }

    private void OnEnd(VideoPlayer source)
    {
        _player.Stop();
        // The field is cleared before the callback runs, so a PlayVideo called from inside onEnd
        // keeps its new callback.
        Action onEnd = _onEnd;
        _onEnd = null;
        if (onEnd != null)
        {
            onEnd();
        }
    }
}
