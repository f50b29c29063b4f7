/*
 * Stores template-wide settings on a root object. Like the markup component, it only carries
 * serialized values, and its Awake logs an error if it loads in a running scene.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Rennelor.Tools.ContentPipeline
{
	/// <summary>
	/// Should be placed on the root of your template. 
	/// </summary>
	[AddComponentMenu("MT/UI/Template Root")]
	public class MT_UITemplateRoot : MonoBehaviour {

		public List<string> IgnoreLayerNames;
		public bool AllowMultipleAtlases = false;
		public bool PremultipliedAlpha = false;
		public bool DisableRotation = false;
		/// <summary>
		/// With the defaults, LayerMinZ is 1.0 and LayerMaxZ is 2.0.
		/// </summary>
		public float LayerMinZ = 1.0f;
		public float LayerMaxZ = 2.0f;
		public int MaxTextureSize = 4096;
		public int PadAmount = -1;
		public bool ForceSquare = true;

		void Awake()
		{
			// No context object is passed here, so, unlike the markup component, the console entry
			// does not point to the root object.
			Debug.LogError("Looks like you are using a UI Template in your game scene! This template conponent is part of the UI build process. Please see : Content Pipeline.");
		}
	} // end of class
}
