namespace Unicorn.Store {
	using Localisation;
	using System;
	using TMPro;
	using UnityEngine;

	/// <summary>
	/// A store button: icon, a title on one or two lines, description, amount and price; a press
	/// reports the button's id.
	/// </summary>
	public class ShopItemButton : MonoBehaviour {

		[SerializeField]
		protected tk2dSprite Icon;
		[SerializeField]
		protected TextMeshPro TitleLabel;
		[SerializeField]
		protected TextMeshPro SubtitleLabel;
		[SerializeField]
		protected TextMeshPro DescriptionLabel;
		[SerializeField]
		protected TextMeshPro AmountLabel;
		[SerializeField]
		protected TextMeshPro PriceLabel;
		[SerializeField]
		protected GameObject PriceButtonHolder;

		tk2dUIItem _uiItem;
		string _id;
		Action<string> _onClick;

		protected virtual void Awake() {
			_uiItem = GetComponent<tk2dUIItem>();
		}

		/// <summary>
		/// A spriteId of -1 keeps the icon as it is; without a collection the id is one of the icon's own.
		/// Empty texts hide their labels.
		/// </summary>
		public void Init(string id, int spriteId, tk2dSpriteCollectionData collection, string title, string subtitle, string description, string amount, string price, Action<string> onClick) {
			_id = id;
			_onClick = onClick;

			if(Icon != null && spriteId >= 0) {
				Icon.SetSprite(collection != null ? collection : Icon.Collection, spriteId);
			}
			SetLabel(TitleLabel, title);
			SetLabel(SubtitleLabel, subtitle);
			SetLabel(DescriptionLabel, description);
			SetLabel(AmountLabel, amount);
			SetLabel(PriceLabel, price);

			_uiItem.OnClick -= OnClicked;
			_uiItem.OnClick += OnClicked;
		}

		/// <summary>
		/// Moves the icon to the given world height.
		/// </summary>
		public void SetIconYPosition(float y) {
			if(Icon != null) {
				Vector3 position = Icon.transform.position;
				Icon.transform.position = new Vector3(position.x, y, position.z);
			}
		}

		protected virtual void OnClicked() {
			if(_onClick != null) {
				_onClick(_id);
			}
		}

		static void SetLabel(TextMeshPro label, string text) {
			if(label == null) {
				return;
			}
			Localiser.ReassignMeshMaterial(label);
			label.text = text;
			label.gameObject.SetActive(!string.IsNullOrEmpty(text));
		}
	}
}
