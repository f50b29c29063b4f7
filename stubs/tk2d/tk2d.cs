// Stand-in for the 2D Toolkit (tk2d) plug-in: sprite collections and sprites (names, colour, scale; no images) and the
// UI items that raise OnDown/OnRelease/OnClick when pressed.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace tk2dRuntime.TileMap {
	/// <summary>Makes the namespace exist for the scripts' using directives (nothing of tk2d's tile maps is used).</summary>
	internal static class NamespaceMarker { }
}

/// <summary>A sprite in a collection: its name, the collection's material and its corners' texture coordinates
/// (placeholder art fills its whole texture).</summary>
public class tk2dSpriteDefinition {
	public string name;
	public Material material;
	public Vector2[] uvs = { new Vector2(0, 0), new Vector2(1, 0), new Vector2(0, 1), new Vector2(1, 1) };
}

/// <summary>A sprite collection; its layout lists the sprite names (field spriteNames), ids are their indices.</summary>
public class tk2dSpriteCollectionData : MonoBehaviour {
	public string[] spriteNames = new string[0];
	Material _material;

	internal int GetSpriteIdByName(string name) => Array.IndexOf(spriteNames, name);
	public tk2dSpriteDefinition GetSpriteDefinition(string name) => GetSpriteDefinition(GetSpriteIdByName(name));
	internal tk2dSpriteDefinition GetSpriteDefinition(int id) {
		if (id < 0 || id >= spriteNames.Length) return null;
		if (_material == null) _material = new Material((Shader)null) { name = name + " material" };
		return new tk2dSpriteDefinition { name = spriteNames[id], material = _material };
	}
}

/// <summary>A sprite of a collection, drawn as a unit quad times scale (its mesh), tinted by color.</summary>
[RequireComponent(typeof(MeshRenderer)), RequireComponent(typeof(MeshFilter))]
public class tk2dBaseSprite : MonoBehaviour {
	[SerializeField] tk2dSpriteCollectionData collection;
	[SerializeField] int _spriteId;
	[SerializeField] Color _color = Color.white;
	[SerializeField] Vector3 _scale = Vector3.one;

	public tk2dSpriteCollectionData Collection { get => collection; set => collection = value; }
	public int spriteId { get => _spriteId; set => _spriteId = value; }
	public Color color { get => _color; set => _color = value; }
	public Vector3 scale { get => _scale; set { _scale = value; BuildMesh(); } }
	public tk2dSpriteDefinition CurrentSprite => collection != null ? collection.GetSpriteDefinition(_spriteId) : null;

	public tk2dSpriteDefinition GetCurrentSpriteDef() => CurrentSprite;
	public bool SetSprite(string spriteName) => SetSprite(collection, spriteName);
	public bool SetSprite(tk2dSpriteCollectionData newCollection, string spriteName) =>
		SetSprite(newCollection, newCollection != null ? newCollection.GetSpriteIdByName(spriteName) : -1, spriteName);
	public bool SetSprite(tk2dSpriteCollectionData newCollection, int newSpriteId) => SetSprite(newCollection, newSpriteId, "#" + newSpriteId);

	/// <summary>A sprite the collection lacks is logged and the sprite stays as it was.</summary>
	bool SetSprite(tk2dSpriteCollectionData newCollection, int id, string spriteName) {
		if (newCollection == null || id < 0 || id >= newCollection.spriteNames.Length) {
			Debug.LogError($"SetSprite - Sprite not found in collection: {spriteName}", this);
			return false;
		}
		collection = newCollection;
		_spriteId = id;
		return true;
	}

	void Awake() => BuildMesh();

	void BuildMesh() {
		var filter = GetComponent<MeshFilter>();
		if (filter == null) return;
		Vector3 h = _scale * 0.5f;
		filter.mesh = new Mesh {
			vertices = new[] { new Vector3(-h.x, -h.y), new Vector3(h.x, -h.y), new Vector3(-h.x, h.y), new Vector3(h.x, h.y) },
			triangles = new[] { 0, 2, 1, 2, 3, 1 }
		};
	}
}

/// <summary>The usual tk2d sprite.</summary>
public class tk2dSprite : tk2dBaseSprite { }

/// <summary>A pressable UI element: a press raises OnDown, lifting the finger OnRelease, and OnClick when it is lifted
/// over the item; nothing happens while the item, its collider or the tk2dUIManager is disabled.</summary>
public class tk2dUIItem : MonoBehaviour {
	public event Action OnDown, OnRelease, OnClick;

	/// <summary>Presses and lifts the item at once, as a tap on it does.</summary>
	internal void SimulateClick() {
		if (!CanPress) return;
		Press();
		Release(true);
	}

	internal bool CanPress => enabled && gameObject.activeInHierarchy && tk2dUIManager.Instance.enabled && (!(GetComponent<Collider>() is Collider c) || c.enabled);

	internal void Press() => OnDown?.Invoke();

	internal void Release(bool click) {
		OnRelease?.Invoke();
		if (click && CanPress) OnClick?.Invoke();
	}

	void OnEnable() => tk2dUIManager.Items.Add(this);
	void OnDisable() => tk2dUIManager.Items.Remove(this);
}

/// <summary>Shrinks its object to onDownScale while uiItem is held down.</summary>
public class tk2dUITweenItem : MonoBehaviour {
	public tk2dUIItem uiItem;
	public Vector3 onDownScale = new Vector3(0.9f, 0.9f, 0.9f);
	Vector3 _onUpScale;
	[NonSerialized] tk2dUIItem _hooked;

	void Awake() => _onUpScale = transform.localScale;
	void OnEnable() => Hook();
	// uiItem may be wired after AddComponent, so Start hooks again.
	void Start() => Hook();
	void OnDestroy() {
		uiItem = null;
		Hook();
	}

	void Hook() {
		if (_hooked == uiItem) return;
		if (_hooked != null) {
			_hooked.OnDown -= Down;
			_hooked.OnRelease -= Up;
		}
		_hooked = uiItem;
		if (_hooked != null) {
			_hooked.OnDown += Down;
			_hooked.OnRelease += Up;
		}
	}
	void Down() => transform.localScale = onDownScale;
	void Up() => transform.localScale = _onUpScale;
}

/// <summary>Routes touches to the UI items under them; disabling it blocks all UI input.</summary>
public class tk2dUIManager : MonoBehaviour {
	internal static readonly List<tk2dUIItem> Items = new List<tk2dUIItem>();
	static tk2dUIManager _instance;
	static tk2dUIItem _pressed;

	static tk2dUIManager() {
		EngineLoop.TouchDownEvent += p => {
			_pressed = ItemAt(p);
			_pressed?.Press();
		};
		EngineLoop.TouchUpEvent += p => {
			var item = _pressed;
			_pressed = null;
			if (item != null) item.Release(ItemAt(p) == item);
		};
		EngineLoop.ResetDone += () => {
			Items.Clear();
			_instance = null;
			_pressed = null;
		};
	}

	/// <summary>The manager of the scene, created when none exists; it lasts across scene loads.</summary>
	public static tk2dUIManager Instance {
		get {
			if (_instance == null) {
				var go = new GameObject("tk2dUIManager");
				DontDestroyOnLoad(go);
				_instance = go.AddComponent<tk2dUIManager>();
			}
			return _instance;
		}
	}

	void Awake() {
		if (_instance == null) _instance = this;
	}

	/// <summary>The pressable item whose collider is under the screen point, nearest the camera first.</summary>
	internal static tk2dUIItem ItemAt(Vector2 screenPx) {
		tk2dUIItem best = null;
		float bestZ = float.MaxValue;
		foreach (var item in Items.ToArray()) {
			var collider = item.GetComponent<Collider>();
			if (collider == null || !item.CanPress || !collider.ContainsScreenPoint(screenPx)) continue;
			float z = collider.bounds.min.z;
			if (z < bestZ) { best = item; bestZ = z; }
		}
		return best;
	}
}
