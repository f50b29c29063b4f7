/*
 * Shows an integer on a label, with an "x" prefix when UseMultiplier is set, and pulses the label
 * when the value changes. SetQuantity ignores unchanged values. The instant path just rewrites the
 * text; otherwise the label material is cloned once, and scale and reflection colour tween up over
 * 0.2s, the text swaps at the peak, and both tween back down.
 */
using Unicorn.UI;
using UnityEngine;

namespace Unicorn.Scenes.CaseHub
{
	class PotionBrewingQuantity : MonoBehaviour
	{
		[SerializeField]
		TMPro.TextMeshPro QuantityLabel;
		[SerializeField]
		private bool UseMultiplier;

		private Renderer _labelRenderer;
		private Material _labelMaterial;
		private Color _initialEnvMapColor;

		/// <summary>
		/// Starts at -1, so the first SetQuantity with any other value triggers an update.
		/// </summary>
		private int _quantity = -1;
		
		public int GetQuantity()
		{
			return _quantity;
		}

		public void SetQuantity(int value, bool instant = false)
		{
			if(_quantity != value)
			{
				_quantity = value;
				UpdateQuantity(instant);
			}
		}

		private void Update()
		{
			// Keeps the cloned material on the label so the reflection tween shows.
			if ((_labelMaterial != null) && (_labelRenderer.sharedMaterial != _labelMaterial))
			{
				_labelRenderer.material = _labelMaterial;
			}
		}

		private void UpdateQuantity(bool instant)
		{
			if (instant)
			{
				Debug.Log("update quantity now!");
				UpdateQuantityText();
			}
			else
			{
				if (_labelMaterial == null)
				{
					_labelRenderer = QuantityLabel.GetComponent<Renderer>();
					var currentMaterial = _labelRenderer.sharedMaterial;
					_initialEnvMapColor = currentMaterial.GetColor("_ReflectFaceColor");
					_labelMaterial = Instantiate(currentMaterial);
				}

				LeanTween.value(gameObject, 0, 1, 0.2f).setOnUpdate((float value) =>	{
					// Make it scale
					SetChangeEffect(value);
				}).setEase(LeanTweenType.easeInOutSine).setOnComplete(() => {
					UpdateQuantityText();

					LeanTween.value(gameObject, 1, 0, 0.2f).setOnUpdate((float value) => {
						// Make it scale
						SetChangeEffect(value);
					}).setEase(LeanTweenType.easeInOutSine);
				});
			}
		}

		private void SetChangeEffect(float t)
		{
			// At t 0.5 the scale is 1.1 and the reflection colour is halfway to white.
			float scale = 1 + (0.2f * t);
			gameObject.transform.localScale = new Vector3(scale, scale, 1);

			Color reflectionColor = Color.Lerp(_initialEnvMapColor, Color.white, t);
			_labelMaterial.SetColor("_ReflectFaceColor", reflectionColor);
		}

		private void UpdateQuantityText()
		{
			var prefix = UseMultiplier ? "x" : string.Empty;
			QuantityLabel.text = prefix + _quantity.ToString();
		}
	}
}
