namespace Unicorn.Store {
	using TMPro;
	using UnityEngine;

	/// <summary>
	/// A ribbon across a store button with a short promotional text; hidden when the text is empty.
	/// </summary>
	public class PromotionalBanner : MonoBehaviour {

		[SerializeField]
		TextMeshPro Label;

		public void SetLabel(string text) {
			Label.text = text;
			gameObject.SetActive(!string.IsNullOrEmpty(text));
		}
	}
}
