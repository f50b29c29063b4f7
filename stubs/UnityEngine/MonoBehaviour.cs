// Stand-in for Unity's MonoBehaviour: lifecycle messages, coroutines and Invoke.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
	/// <summary>Base of scripts; the engine calls their Awake, OnEnable, Start, Update, OnDisable and OnDestroy.</summary>
	public class MonoBehaviour : Behaviour {
		static readonly Dictionary<(Type, string), MethodInfo> _methods = new Dictionary<(Type, string), MethodInfo>();
		internal bool _awoken, _started, _onEnabled;

		/// <summary>Finds a parameterless method by name, private ones too, up the class chain (cached per type).</summary>
		internal static MethodInfo FindMethod(Type type, string name) {
			lock (_methods) {
				if (_methods.TryGetValue((type, name), out var m)) return m;
				for (var t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
					m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
				return _methods[(type, name)] = m;
			}
		}

		/// <summary>Calls a message if the script has it; exceptions are logged as Unity does. A returned IEnumerator runs as a coroutine.</summary>
		internal bool Send(string message) {
			var m = FindMethod(GetType(), message);
			if (m == null) return false;
			try {
				if (m.Invoke(this, null) is IEnumerator routine) StartCoroutine(routine);
			} catch (TargetInvocationException e) {
				Debug.LogException(e.InnerException);
			}
			return true;
		}

		internal void Refresh() {
			if (_destroyed) return;
			bool live = gameObject.IsLive;
			if (live && !_awoken) {
				_awoken = true;
				EngineLoop.Behaviours.Add(this);
				Send("Awake");
				if (_destroyed) return;
				live = gameObject.IsLive;
			}
			bool on = live && _enabled;
			if (on != _onEnabled) {
				_onEnabled = on;
				Send(on ? "OnEnable" : "OnDisable");
			}
			if (!gameObject.IsLive) StopAllCoroutines();
		}

		internal override void DestroyNow() {
			if (_destroyed) return;
			if (_onEnabled) { _onEnabled = false; Send("OnDisable"); }
			if (_awoken) Send("OnDestroy");
			StopAllCoroutines();
			EngineLoop.Behaviours.Remove(this);
			base.DestroyNow();
		}

		public Coroutine StartCoroutine(IEnumerator routine) => Run(routine, null);
		public Coroutine StartCoroutine(string methodName) {
			var m = FindMethod(GetType(), methodName);
			if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType)) {
				Debug.LogError($"Coroutine '{methodName}' couldn't be started!", this);
				return null;
			}
			return Run((IEnumerator)m.Invoke(this, null), methodName);
		}

		Coroutine Run(IEnumerator routine, string methodName) {
			if (!gameObject.IsLive) {
				Debug.LogError($"Coroutine couldn't be started because the game object '{name}' is inactive!", this);
				return null;
			}
			var c = new Coroutine(this, routine, methodName);
			EngineLoop.Routines.Add(c);
			c.Advance();
			return c;
		}

		public void StopCoroutine(string methodName) {
			foreach (var c in EngineLoop.Routines) if (c.Owner == this && c.MethodName == methodName) c.Done = true;
		}
		public void StopCoroutine(Coroutine routine) {
			if (routine != null && routine.Owner == this) routine.Done = true;
		}
		public void StopAllCoroutines() {
			foreach (var c in EngineLoop.Routines) if (c.Owner == this) c.Done = true;
		}

		/// <summary>Calls the named method after time seconds of scaled time.</summary>
		public void Invoke(string methodName, float time) {
			if (FindMethod(GetType(), methodName) == null) {
				Debug.LogError($"Trying to Invoke method: {GetType().Name}.{methodName} couldn't be called.", this);
				return;
			}
			EngineLoop.Schedule(this, time, () => Send(methodName));
		}
	}

	/// <summary>Base of what a coroutine may yield.</summary>
	public class YieldInstruction { }

	/// <summary>Waits the given seconds of scaled time.</summary>
	public sealed class WaitForSeconds : YieldInstruction {
		internal readonly float Seconds;
		public WaitForSeconds(float seconds) { Seconds = seconds; }
	}

	/// <summary>A running coroutine; it can be yielded on to wait for its end.</summary>
	public sealed class Coroutine : YieldInstruction {
		internal readonly MonoBehaviour Owner;
		internal readonly string MethodName;
		readonly IEnumerator _routine;
		internal bool Done;
		object _wait;
		int _frame;
		double _until;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName) {
			Owner = owner;
			_routine = routine;
			MethodName = methodName;
		}

		internal bool Ready {
			get {
				if (Time.frameCount <= _frame) return false;
				switch (_wait) {
					case WaitForSeconds _: return Time._time >= _until - 1e-4;
					case Coroutine c: return c.Done;
					case null: return true;
				}
				var type = _wait.GetType();
				if (type.GetProperty("keepWaiting")?.GetValue(_wait) is bool keep) return !keep;
				if (type.GetProperty("isDone")?.GetValue(_wait) is bool done) return done;
				return true;
			}
		}

		internal void Advance() {
			try {
				if (Done || !_routine.MoveNext()) { Finish(); return; }
			} catch (Exception e) {
				Debug.LogException(e);
				Finish();
				return;
			}
			_wait = _routine.Current;
			_frame = Time.frameCount;
			if (_wait is WaitForSeconds w) _until = Time._time + w.Seconds;
			else if (_wait is IEnumerator nested) _wait = Owner.StartCoroutine(nested);
		}

		/// <summary>Ends the routine; one waiting on it goes on at once, as in Unity.</summary>
		void Finish() {
			Done = true;
			foreach (var c in EngineLoop.Routines.ToArray())
				if (c._wait == this && !c.Done && c._frame < Time.frameCount) c.Advance();
		}
	}
}
