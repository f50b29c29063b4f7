// Stand-in for the TextMesh Pro plug-in (namespace TMPro): a 3D text that keeps its text, colour, style and font material.
using System;
using UnityEngine;

namespace TMPro {
	/// <summary>Text styles, combinable.</summary>
	[Flags]
	public enum FontStyles { Bold = 1, UpperCase = 16 }

	/// <summary>A text mesh; its font material is its MeshRenderer's shared material (a default one until set).</summary>
	[RequireComponent(typeof(RectTransform)), RequireComponent(typeof(MeshRenderer))]
	public class TextMeshPro : MonoBehaviour {
		public string text { get; set; } = "";
		public Color color { get; set; } = Color.white;
		public float alpha { get => color.a; set { var c = color; c.a = value; color = c; } }
		public FontStyles fontStyle { get; set; }
		public RectTransform rectTransform => (RectTransform)transform;

		public Material fontSharedMaterial {
			get {
				var r = GetComponent<MeshRenderer>();
				if (r.sharedMaterial == null) r.sharedMaterial = new Material(Shader.Find("TextMeshPro/Distance Field")) { name = "Default Font Material" };
				return r.sharedMaterial;
			}
			set => GetComponent<MeshRenderer>().sharedMaterial = value;
		}

		void Awake() => _ = fontSharedMaterial;
	}
}
