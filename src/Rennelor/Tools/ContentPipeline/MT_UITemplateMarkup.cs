/*
 * Carries per-object import settings for a UI template object as serialized fields, and Awake logs
 * an error whenever the component loads in a running scene.
 */
using UnityEngine;

namespace Rennelor.Tools.ContentPipeline
{
	/// <summary>
	/// Used in conjuction with the UITemplateRoot component.
	/// </summary>
	public class MT_UITemplateMarkup : MonoBehaviour {

		public enum ImportStyle
		{ 
			UpdateAll,
			PositonOnly,
			HACK_IgnoreUpdates,
			KeepDepth,
			IgnorePosition
		};

		public int DiceUnitX = 64;
		public int DiceUnitY = 64;
		public bool Dice = false;
		public string LayerName;
		public bool IgnoreAlignmentChanges = false;
		public Material CustomMaterial;
		public ImportStyle Import = ImportStyle.UpdateAll;

		/// <summary>
		/// Unity calls Awake when the object is loaded. Passing gameObject as the context lets the
		/// console highlight the object that carries this markup.
		/// </summary>
		void Awake()
		{
			Debug.LogError("Looks like you are using a UI Template in your game scene! This template conponent is part of the UI build process. Please see : Content Pipeline.", gameObject);
		}
	}
}
