// Stand-in for the LeanTween plug-in: value, scale and local-move tweens on GameObjects, advanced by the engine's frames.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>Easing curves the scripts name.</summary>
public enum LeanTweenType { linear, easeInOutCubic, easeOutBack, easeOutQuart, easeInOutSine }

/// <summary>Starts and cancels tweens; they run in scaled time after each frame's updates.</summary>
public static class LeanTween {
	static readonly List<LTDescr> _tweens = new List<LTDescr>();

	static LeanTween() {
		EngineLoop.Ticked += Tick;
		EngineLoop.ResetDone += _tweens.Clear;
	}

	public static LTDescr value(GameObject gameObject, float from, float to, float time) =>
		Add(new LTDescr(gameObject, time, () => new Vector4(from, 0, 0, 0), () => new Vector4(to, 0, 0, 0), null));
	public static LTDescr value(GameObject gameObject, Color from, Color to, float time) =>
		Add(new LTDescr(gameObject, time, () => new Vector4(from.r, from.g, from.b, from.a), () => new Vector4(to.r, to.g, to.b, to.a), null));
	/// <summary>Tweens localScale from the scale the object has when the tween starts.</summary>
	public static LTDescr scale(GameObject gameObject, Vector3 to, float time) {
		var t = gameObject.transform;
		return Add(new LTDescr(gameObject, time, () => V4(t.localScale), () => V4(to), v => t.localScale = new Vector3(v.x, v.y, v.z)));
	}
	/// <summary>Tweens localPosition from where the object is when the tween starts.</summary>
	public static LTDescr moveLocal(GameObject gameObject, Vector3 to, float time) {
		var t = gameObject.transform;
		return Add(new LTDescr(gameObject, time, () => V4(t.localPosition), () => V4(to), v => t.localPosition = new Vector3(v.x, v.y, v.z)));
	}

	/// <summary>Stops every tween on the object without completing it.</summary>
	public static void cancel(GameObject gameObject) => _tweens.RemoveAll(t => ReferenceEquals(t.Target, gameObject));

	static Vector4 V4(Vector3 v) => new Vector4(v.x, v.y, v.z, 0);
	static LTDescr Add(LTDescr tween) {
		_tweens.Add(tween);
		return tween;
	}

	static void Tick(float deltaTime) {
		foreach (var tween in _tweens.ToArray()) {
			// A tween whose object was destroyed just stops; one cancelled meanwhile (even by its own update) never completes.
			if (!_tweens.Contains(tween)) continue;
			if (tween.Target == null) _tweens.Remove(tween);
			else if (tween.Advance(deltaTime) && _tweens.Remove(tween)) tween.onComplete?.Invoke();
		}
	}
}

/// <summary>One tween; every setter returns it so calls chain.</summary>
public class LTDescr {
	internal readonly GameObject Target;
	readonly float _time;
	readonly Func<Vector4> _getFrom, _getTo;
	readonly Action<Vector4> _apply;
	Vector4 _from, _to;
	bool _started;
	float _delay, _passed;
	int _legsLeft = 1, _direction = 1;
	LeanTweenType _ease = LeanTweenType.linear;
	Action<float> _onUpdateFloat;
	Action<Color> _onUpdateColor;
	Action<Vector3> _onUpdateVector;

	public Action onComplete;

	internal LTDescr(GameObject target, float time, Func<Vector4> from, Func<Vector4> to, Action<Vector4> apply) {
		Target = target;
		_time = time;
		_getFrom = from;
		_getTo = to;
		_apply = apply;
	}

	public LTDescr setOnUpdate(Action<float> onUpdate) { _onUpdateFloat = onUpdate; return this; }
	public LTDescr setOnUpdate(Action<Color> onUpdate) { _onUpdateColor = onUpdate; return this; }
	public LTDescr setOnUpdate(Action<Vector3> onUpdate) { _onUpdateVector = onUpdate; return this; }
	public LTDescr setOnComplete(Action onComplete) { this.onComplete = onComplete; return this; }
	public LTDescr setEase(LeanTweenType ease) { _ease = ease; return this; }
	public LTDescr setDelay(float delay) { _delay = delay; return this; }
	/// <summary>Each loop goes to the end value and back again.</summary>
	public LTDescr setLoopPingPong(int loops) { _legsLeft = 2 * Math.Max(loops, 1); return this; }

	/// <summary>Moves the tween on by a frame; true once it has finished.</summary>
	internal bool Advance(float deltaTime) {
		if (_delay > 0) {
			_delay -= deltaTime;
			if (_delay > 0) return false;
			deltaTime = -_delay;
		}
		if (!_started) {
			_started = true;
			_from = _getFrom();
			_to = _getTo();
		}
		_passed += deltaTime;
		float ratio = _time > 0 ? Mathf.Clamp01(_passed / _time) : 1;
		float eased = Ease(_ease, _direction > 0 ? ratio : 1 - ratio);
		var v = new Vector4(Lerp(_from.x, _to.x, eased), Lerp(_from.y, _to.y, eased), Lerp(_from.z, _to.z, eased), Lerp(_from.w, _to.w, eased));
		_apply?.Invoke(v);
		_onUpdateFloat?.Invoke(v.x);
		_onUpdateColor?.Invoke(new Color(v.x, v.y, v.z, v.w));
		_onUpdateVector?.Invoke(new Vector3(v.x, v.y, v.z));
		if (ratio < 1) return false;
		if (--_legsLeft <= 0) return true;
		_direction = -_direction;
		_passed = Math.Max(0, _passed - _time);
		return false;
	}

	static float Lerp(float a, float b, float t) => a + (b - a) * t;

	static float Ease(LeanTweenType ease, float t) {
		switch (ease) {
			case LeanTweenType.easeInOutCubic: return t < 0.5f ? 4 * t * t * t : 1 - (float)Math.Pow(-2 * t + 2, 3) / 2;
			case LeanTweenType.easeOutBack: { const float c1 = 1.70158f, c3 = c1 + 1; return 1 + c3 * (float)Math.Pow(t - 1, 3) + c1 * (float)Math.Pow(t - 1, 2); }
			case LeanTweenType.easeOutQuart: return 1 - (float)Math.Pow(1 - t, 4);
			case LeanTweenType.easeInOutSine: return -((float)Math.Cos(Math.PI * t) - 1) / 2;
			default: return t;
		}
	}
}

/// <summary>A cubic Bezier path given as start, end control, start control, end (LeanTween's point order), walked at an
/// even speed: point(ratio) lies that fraction of the way along the curve's length, as LeanTween measures it.</summary>
public class LTBezierPath {
	const int kSteps = 20;
	readonly Vector3[] _pts;
	readonly float[] _lengths = new float[kSteps + 1];

	public LTBezierPath(Vector3[] pts) {
		if (pts.Length < 4) throw new ArgumentException("LTBezierPath needs 4 points");
		_pts = pts;
		for (int i = 1; i <= kSteps; i++) _lengths[i] = _lengths[i - 1] + Vector3.Distance(At((i - 1f) / kSteps), At((float)i / kSteps));
	}

	public Vector3 point(float ratio) {
		float target = Mathf.Clamp01(ratio) * _lengths[kSteps];
		int i = 1;
		while (i < kSteps && _lengths[i] < target) i++;
		float span = _lengths[i] - _lengths[i - 1];
		return At((i - 1 + (span > 0 ? (target - _lengths[i - 1]) / span : 0)) / kSteps);
	}

	Vector3 At(float t) {
		float u = 1 - t;
		return u * u * u * _pts[0] + 3 * u * u * t * _pts[2] + 3 * u * t * t * _pts[1] + t * t * t * _pts[3];
	}
}
