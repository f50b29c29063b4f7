// Stand-in for the Unity player's frame loop, which the Player and the tests drive.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine {
	/// <summary>Runs frames: time, input, Start/Update, coroutines, invokes, service answers, tweens, end-of-frame destroys and scene loads.</summary>
	public static class EngineLoop {
		internal static readonly List<GameObject> Objects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> Behaviours = new List<MonoBehaviour>();
		internal static readonly List<Coroutine> Routines = new List<Coroutine>();
		internal static readonly List<Object> PendingDestroy = new List<Object>();
		static readonly List<(double at, Object target, Action act)> _timers = new List<(double, Object, Action)>();
		static readonly List<Action> _input = new List<Action>(), _answers = new List<Action>();
		static string _resourcesPath, _persistentDataPath;

		internal static event Action<float> Ticked;
		internal static event Action ResetDone;
		internal static event Action<Vector2> TouchDownEvent, TouchMoveEvent, TouchUpEvent;

		public static string ResourcesPath {
			get => _resourcesPath ?? Path.Combine(AppContext.BaseDirectory, "Resources");
			set { _resourcesPath = value; Resources.ClearCache(); }
		}
		public static string PersistentDataPath {
			// Unity's persistent data path is a per-app folder chosen by the platform. This stub
			// defaults to one shared "unity-persistent" folder under the system temp directory.
			get => _persistentDataPath ?? Path.Combine(Path.GetTempPath(), "unity-persistent");
			set => _persistentDataPath = value;
		}

		public static void TouchDown(Vector2 screenPx) => _input.Add(() => TouchDownEvent?.Invoke(screenPx));
		public static void TouchMove(Vector2 screenPx) => _input.Add(() => TouchMoveEvent?.Invoke(screenPx));
		public static void TouchUp(Vector2 screenPx) => _input.Add(() => TouchUpEvent?.Invoke(screenPx));
		public static void PressBack() => Input._pending.Add(KeyCode.Escape);

		internal static void Schedule(Object target, float delay, Action act) => _timers.Add((Time._time + delay, target, act));
		/// <summary>Delivers an outside service's answer after this frame's updates (or in the next frame), as its callback would arrive.</summary>
		internal static void Answer(Action answer) => _answers.Add(answer);

		/// <summary>
		/// Each call is one frame whose length the caller passes in, where the Unity player
		/// measures frame time from the real clock.
		/// </summary>
		public static void Step(float seconds) {
			Time.Advance(seconds);
			Input.BeginFrame();
			var input = _input.ToArray();
			_input.Clear();
			foreach (var a in input) a();
			var live = Behaviours.ToArray();
			foreach (var b in live)
				if (b._onEnabled && !b._started && !b._destroyed) { b._started = true; b.Send("Start"); }
			foreach (var b in live)
				if (b._onEnabled && b._started && !b._destroyed) b.Send("Update");
			foreach (var c in Routines.ToArray())
				if (!c.Done && c.Ready) c.Advance();
			Routines.RemoveAll(c => c.Done);
			var due = _timers.FindAll(t => t.at <= Time._time + 1e-4);
			_timers.RemoveAll(t => t.at <= Time._time + 1e-4);
			foreach (var t in due) if (t.target) t.act();
			var answers = _answers.ToArray();
			_answers.Clear();
			foreach (var a in answers) a();
			Ticked?.Invoke(Time.deltaTime);
			for (int i = 0; i < PendingDestroy.Count; i++) PendingDestroy[i].DestroyNow();
			PendingDestroy.Clear();
			SceneManagement.SceneManager.LoadPending();
		}

		public static void Reset() {
			// The scene's objects go first, then those kept across scenes that they may still reach.
			foreach (var kept in new[] { false, true })
				foreach (var go in Objects.ToArray()) if (go.transform.parent == null && go._keepOnLoad == kept) go.DestroyNow();
			foreach (var go in Objects) {
				// made by OnDestroy handlers during the teardown
				foreach (var c in go._components) c._destroyed = true;
				go._destroyed = true;
			}
			Objects.Clear();
			Behaviours.Clear();
			Routines.Clear();
			PendingDestroy.Clear();
			_timers.Clear();
			_input.Clear();
			_answers.Clear();
			Input._pending.Clear();
			Input.BeginFrame();
			Resources.ClearCache();
			PlayerPrefs.Unload();
			Time.Reset();
			SceneManagement.SceneManager.Reset();
			ResetDone?.Invoke();
		}
	}
}
