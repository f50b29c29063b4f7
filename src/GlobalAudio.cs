using System.Collections.Generic;
using Rennelor;
using UnityEngine;

/// <summary>
/// Plays the game's interface sounds, each from its clip Resources/Sounds/&lt;SoundType&gt;.
/// </summary>
public class GlobalAudio : MonoBehaviourSingleton<GlobalAudio> {
    public enum SoundType { Click, Cancel, LevelUpSound, IAPPurchaseSuccess }

    private const string kSoundsPath = "Sounds/";

    private readonly Dictionary<SoundType, AudioSource> _sources = new Dictionary<SoundType, AudioSource>();

    /// <summary>
    /// A sound played again restarts.
    /// </summary>
    public void PlayGlobalSound(SoundType sound) {
        AudioSource source;
        if (!_sources.TryGetValue(sound, out source)) {
            source = gameObject.AddComponent<AudioSource>();
            source.clip = Resources.Load<AudioClip>(kSoundsPath + sound);
            _sources[sound] = source;
        }
        Debug.Log("Sound: " + sound);
        source.Stop();
        source.Play();
    }
}
