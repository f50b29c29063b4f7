using System;
using Rennelor;
using UnityEngine;

/// <summary>
/// Plays sound effects on a pool of audio sources, reusing stopped one-shot ones; a looping source
/// stays its caller's.
/// </summary>
public class AudioLib : MonoBehaviourSingleton<AudioLib> {
    public void PlayOneShotSFX(AudioClip clip) {
        Play(clip, false, 1f);
    }

    /// <summary>
    /// The caller stops the returned source.
    /// </summary>
    public AudioSource PlayLoopingSFX(AudioClip clip, float volume = 1f) {
        return Play(clip, true, volume);
    }

    private AudioSource Play(AudioClip clip, bool loop, float volume) {
        AudioSource source = Array.Find(GetComponents<AudioSource>(), s => !s.loop && !s.isPlaying) ?? gameObject.AddComponent<AudioSource>();
        source.clip = clip;
        source.loop = loop;
        source.volume = volume;
        source.Play();
        Debug.Log("Sound effect: " + clip.name + (loop ? " (looping)" : ""));
        return source;
    }
}
