using Rennelor;
using UnityEngine;

/// <summary>
/// Plays the music, from Resources/Music/&lt;MusicType&gt;, fading it in.
/// </summary>
public class MusicPlayer : MonoBehaviourSingleton<MusicPlayer> {
    public enum MusicType { BrowsingMenus, Undefined }

    private const string kMusicPath = "Music/";

    private AudioSource _source;
    private MusicType _current = MusicType.Undefined;
    private MusicType _next = MusicType.Undefined;

    /// <summary>
    /// Music already playing goes on. With a next music, this one plays once and the next then
    /// loops; with Undefined it loops itself.
    /// </summary>
    public void PlayMusic(MusicType music, float fadeInTime, MusicType nextMusic) {
        if (_source == null) {
            _source = gameObject.AddComponent<AudioSource>();
        }
        _next = nextMusic;
        _source.loop = nextMusic == MusicType.Undefined;
        if (music == _current && _source.isPlaying) {
            return;
        }

        _current = music;
        _source.clip = Resources.Load<AudioClip>(kMusicPath + music);
        _source.volume = 0f;
        _source.Play();
        Debug.Log("Music: " + music);
        LeanTween.cancel(gameObject);
        LeanTween.value(gameObject, 0f, 1f, fadeInTime).setOnUpdate((float volume) => _source.volume = volume);
    }

    private void Update() {
        if (_next != MusicType.Undefined && !_source.isPlaying) {
            PlayMusic(_next, 0f, MusicType.Undefined);
        }
    }
}
