// Stand-in for Unity's AudioClip and AudioSource: no sound is played, but a source knows what plays, how long and how loud.
namespace UnityEngine {
	/// <summary>A sound asset with a length in seconds; a blank placeholder file is one second of silence.</summary>
	public class AudioClip : Object {
		const float kPlaceholderLength = 1f;
		internal AudioClip() { length = kPlaceholderLength; }
		public float length { get; }
	}

	/// <summary>Plays clips in scaled time: a clip plays for its length unless it loops.</summary>
	public class AudioSource : Behaviour {
		[System.NonSerialized] bool _playing;
		[System.NonSerialized] float _playStart;

		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1;
		public bool loop { get; set; }
		public bool isPlaying => _playing && clip != null && (loop || Time.time - _playStart < clip.length);

		public void Play() { _playing = true; _playStart = Time.time; }
		public void Stop() => _playing = false;
	}
}
