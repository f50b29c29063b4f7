// The Player: does the Unity player's part for the game (folders, first scene, frames) and reads commands.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

/// <summary>
/// Runs the game from a scene: `[--data DIR] SCENE [SCRIPT]`; commands come from SCRIPT or standard input.
/// </summary>
static class Player {
	/// <summary>
	/// One frame is 1/30 s; commands and waits are counted in these fixed steps.
	/// </summary>
	const float kFrame = 1f / 30;

	static int Main(string[] args) {
		var rest = args.ToList();
		string data = "playerdata";
		int at = rest.IndexOf("--data");
		// The "--data" flag and its value are both removed, so the scene name and the script path
		// stay first and second.
		if (at >= 0 && at + 1 < rest.Count) {
			data = rest[at + 1];
			rest.RemoveRange(at, 2);
		}
		// Resources are looked for in a folder named Resources beside the loaded Game assembly.
		EngineLoop.ResourcesPath = Path.Combine(Path.GetDirectoryName(Assembly.Load("Game").Location), "Resources");
		// The data folder is created if missing, and its full path is stored.
		EngineLoop.PersistentDataPath = Directory.CreateDirectory(data).FullName;
		SceneManager.LoadScene(rest.Count > 0 ? rest[0] : "Bootstrap");
		// One frame runs so the first scene is in place before any command.
		EngineLoop.Step(kFrame);
		var input = rest.Count > 1 ? new StreamReader(rest[1]) : Console.In;
		for (string line; (line = input.ReadLine()) != null;) {
			var w = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
			// Blank lines and lines starting with # are skipped without an echo or a frame.
			if (w.Length == 0 || w[0].StartsWith("#")) continue;
			Console.WriteLine("> " + line.Trim());
			if (w[0] == "quit") break;
			// FormatException covers unknown commands and bad numbers, and
			// IndexOutOfRangeException covers missing arguments; any other exception ends the
			// program.
			try {
				Run(w);
			} catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException) {
				Console.WriteLine("usage: wait S | click NAME | touch X Y | drag X1 Y1 X2 Y2 [STEPS] | release X Y | back | show [NAME] | quit");
			}
			// One frame follows every command, failed ones included.
			EngineLoop.Step(kFrame);
		}
		return 0;
	}

	/// <summary>
	/// Invariant culture, so "0.5" parses the same under any system locale.
	/// </summary>
	static float F(string s) => float.Parse(s, CultureInfo.InvariantCulture);
	static Vector2 Px(string[] w, int i) => new Vector2(F(w[i]), F(w[i + 1]));

	static void Run(string[] w) {
		switch (w[0]) {
			case "wait":
				// "wait 1" rounds 1/kFrame to 30 and steps 29 frames here; Main's step after the
				// command makes 30.
				for (int n = (int)Math.Round(F(w[1]) / kFrame); n > 1; n--) EngineLoop.Step(kFrame);
				break;
			case "click": Click(w[1]); break;
			case "touch": EngineLoop.TouchDown(Px(w, 1)); break;
			case "release": EngineLoop.TouchUp(Px(w, 1)); break;
			case "drag":
				Vector2 from = Px(w, 1), to = Px(w, 3);
				int steps = w.Length > 5 ? int.Parse(w[5]) : 10;
				// Moving from (0,0) to (100,0) in 4 steps touches 25, 50, 75 and then 100; the
				// start point itself is never sent.
				for (int i = 1; i <= steps; i++) {
					EngineLoop.TouchMove(from + (to - from) * ((float)i / steps));
					// No frame is stepped after the last move, because Main steps once after the
					// command.
					if (i < steps) EngineLoop.Step(kFrame);
				}
				break;
			case "back": EngineLoop.PressBack(); break;
			case "show":
				var roots = w.Length > 1 ? Named(w[1]) : Object.FindObjectsOfType<Transform>().Where(t => t.parent == null);
				foreach (var t in roots) Show(t);
				break;
			default: throw new FormatException();
		}
	}

	static string PathOf(Transform t) => t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;

	/// <summary>
	/// A name matches a whole path or a path ending in "/" plus the name, so "Panel/OK" matches
	/// "Root/Panel/OK" but not "Root/MyPanel/OK".
	/// </summary>
	static IEnumerable<Transform> Named(string name) =>
		Object.FindObjectsOfType<Transform>().Where(t => PathOf(t) == name || PathOf(t).EndsWith("/" + name));

	/// <summary>Taps the middle of the collider of the active button whose path ends with the name, as a finger would,
	/// and says what the tap reaches when that is not the button.</summary>
	static void Click(string name) {
		var items = Named(name).Select(t => t.GetComponent<tk2dUIItem>()).Where(i => i != null).ToList();
		// A disabled button is still taken when it is the only match, so the message can say it is
		// disabled.
		var item = items.FirstOrDefault(i => i.enabled) ?? items.FirstOrDefault();
		var collider = item?.GetComponent<Collider>();
		Vector3 middle = collider != null ? collider.bounds.center : Vector3.zero;
		var px = Camera.WorldToScreen(middle);
		if (item == null) Console.WriteLine($"no active button {name}");
		else if (!item.enabled || collider == null || !collider.enabled) Console.WriteLine($"button {PathOf(item.transform)} is disabled");
		else if (px.x < 0 || px.y < 0 || px.x > Screen.width || px.y > Screen.height) Console.WriteLine($"button {PathOf(item.transform)} is off the screen");
		else if (!tk2dUIManager.Instance.enabled) Console.WriteLine("input is blocked");
		else {
			// The tap is sent even when another item covers the button; the message then names
			// what it reaches.
			var reached = tk2dUIManager.ItemAt(px);
			Console.WriteLine(reached == item ? "click " + PathOf(item.transform)
				: $"tap on {PathOf(item.transform)} reaches {(reached == null ? "nothing" : PathOf(reached.transform))}");
			// Press, one frame, then release; Main's frame after the command delivers the release.
			EngineLoop.TouchDown(px);
			EngineLoop.Step(kFrame);
			EngineLoop.TouchUp(px);
		}
	}

	/// <summary>Prints the active objects under t: path, text, sprite, alpha.</summary>
	static void Show(Transform t) {
		// An inactive object's children are skipped too.
		if (!t.gameObject.activeInHierarchy) return;
		var line = PathOf(t);
		var text = t.GetComponent<TextMeshPro>();
		var sprite = t.GetComponent<tk2dBaseSprite>();
		// Newlines become " / " so each object stays on one line; alpha prints as, e.g., 0.5 or 1.
		if (text != null) line += $"  \"{text.text?.Replace("\n", " / ")}\" alpha {text.color.a:0.##}";
		if (sprite != null) line += $"  sprite {sprite.CurrentSprite?.name} alpha {sprite.color.a:0.##}";
		Console.WriteLine(line);
		foreach (Transform c in t) Show(c);
	}
}
