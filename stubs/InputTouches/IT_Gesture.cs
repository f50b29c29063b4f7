// Stand-in for the Input.Touches plug-in (IT_Gesture and its event data): gestures made from the engine's touches.
using System;
using UnityEngine;

/// <summary>A swipe so far: where it started and where the finger is.</summary>
public class SwipeInfo {
	public Vector2 startPoint, endPoint;
	public SwipeInfo(Vector2 startPoint, Vector2 endPoint) { this.startPoint = startPoint; this.endPoint = endPoint; }
}

/// <summary>A drag step: the finger's position.</summary>
public class DragInfo {
	public Vector2 pos;
	public DragInfo(Vector2 pos) { this.pos = pos; }
}

/// <summary>Raises touch, drag and swipe events from the touches the engine receives (one finger, which is also mouse 1).</summary>
public static class IT_Gesture {
	public static event Action<Vector2> onTouchDownPosE, onTouchUpPosE, onMouse1DownE, onMouse1UpE;
	public static event Action<DragInfo> onDraggingE;
	public static event Action<SwipeInfo> onSwipeStartE, onSwipingE, onSwipeEndE;

	static Vector2 _start;
	static bool _down, _moved;

	static IT_Gesture() {
		EngineLoop.TouchDownEvent += Down;
		EngineLoop.TouchMoveEvent += Move;
		EngineLoop.TouchUpEvent += Up;
		EngineLoop.ResetDone += () => {
			onTouchDownPosE = onTouchUpPosE = onMouse1DownE = onMouse1UpE = null;
			onDraggingE = null;
			onSwipeStartE = onSwipingE = onSwipeEndE = null;
			_down = _moved = false;
		};
	}

	static void Down(Vector2 p) {
		_start = p;
		_down = true;
		_moved = false;
		onTouchDownPosE?.Invoke(p);
		onMouse1DownE?.Invoke(p);
	}

	static void Move(Vector2 p) {
		if (!_down) return;
		onDraggingE?.Invoke(new DragInfo(p));
		if (!_moved) {
			_moved = true;
			onSwipeStartE?.Invoke(new SwipeInfo(_start, p));
		} else onSwipingE?.Invoke(new SwipeInfo(_start, p));
	}

	static void Up(Vector2 p) {
		if (!_down) return;
		_down = false;
		onTouchUpPosE?.Invoke(p);
		onMouse1UpE?.Invoke(p);
		if (_moved) onSwipeEndE?.Invoke(new SwipeInfo(_start, p));
	}
}
