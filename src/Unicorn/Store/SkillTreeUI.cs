namespace Unicorn.Store {
	using CMS;
	using Localisation;
	using System;
	using TMPro;
	using UnityEngine;

	/// <summary>
	/// The skill tree popup: one tier's upgrades with name, cost and whether bought, their icons joined
	/// by connecting lines, with lines leading off to the tiers before and after it.
	/// </summary>
	public class SkillTreeUI : MonoBehaviour {

		const string kSkillTreeId = "skill_tree";

		[SerializeField]
		TextMeshPro TitleLabel;
		[SerializeField]
		TextMeshPro TierLabel;
		[SerializeField]
		tk2dUIItem CloseButton;
		[SerializeField]
		GameObject[] UpgradeSlots;
		[SerializeField]
		tk2dSprite[] UpgradeIcons;
		[SerializeField]
		TextMeshPro[] UpgradeNames;
		[SerializeField]
		TextMeshPro[] UpgradeCosts;
		[SerializeField]
		GameObject[] PurchasedMarks;
		// Lines[i] joins slot i to slot i + 1.
		[SerializeField]
		SkillTreeConnectingLines[] Lines;
		[SerializeField]
		SkillTreeConnectingLines LineFromPreviousTier;
		[SerializeField]
		SkillTreeConnectingLines LineToNextTier;

		Action _onClosed;
		Action _previousBack;
		bool _closed;

		/// <summary>
		/// The close button and the back key close the popup, then onClosed runs.
		/// </summary>
		public void Init(string title, Action onClosed) {
			_onClosed = onClosed;
			TitleLabel.text = title;
			CloseButton.OnClick += Close;
			_previousBack = MainController.Instance.AndroidBackButton.GetCurrentAndroidBackButton();
			MainController.Instance.AndroidBackButton.SetBackButton(Close);
		}

		/// <summary>
		/// Shows the upgrades of one tier (0-based; clamped to the tiers there are).
		/// </summary>
		public void DisplayUpgrades(int tierIndex) {
			UpgradeTier[] tiers = MainController.Instance.CMSData.SkillTreeData[kSkillTreeId].SkillTreeArray;
			tierIndex = Mathf.Clamp(tierIndex, 0, tiers.Length - 1);
			UpgradeDefinition[] upgrades = tiers[tierIndex].UpgradesForTier ?? new UpgradeDefinition[0];
			User user = MainController.Instance.User;

			TierLabel.text = Localiser.Localise("skill_tree_level", (tierIndex + 1).ToString());
			int shown = Mathf.Min(upgrades.Length, UpgradeSlots.Length);
			for(int i = 0; i < UpgradeSlots.Length; ++i) {
				UpgradeSlots[i].SetActive(i < shown);
				if(i < shown) {
					bool purchased = user.UpgradePurchased(upgrades[i]);
					UpgradeNames[i].text = upgrades[i].Name;
					UpgradeCosts[i].text = upgrades[i].Cost.ToString("N0", Locale.Culture);
					UpgradeIcons[i].SetSprite(purchased ? upgrades[i].PurchasedSpriteID : upgrades[i].NotYetPurchasedSpriteID);
					PurchasedMarks[i].SetActive(purchased);
				}
			}
			for(int i = 0; i < Lines.Length; ++i) {
				SetLine(Lines[i], i + 1 < shown, UpgradeIcons[i].transform, i + 1 < UpgradeIcons.Length ? UpgradeIcons[i + 1].transform : null);
			}
			SetLine(LineFromPreviousTier, shown > 0 && tierIndex > 0, null, UpgradeIcons[0].transform);
			SetLine(LineToNextTier, shown > 0 && tierIndex < tiers.Length - 1, shown > 0 ? UpgradeIcons[shown - 1].transform : null, null);
		}

		static void SetLine(SkillTreeConnectingLines line, bool shown, Transform left, Transform right) {
			line.gameObject.SetActive(shown);
			if(shown) {
				line.Init(left, right);
			}
		}

		void Close() {
			if(_closed) {
				return;
			}
			_closed = true;
			MainController.Instance.AndroidBackButton.SetBackButton(_previousBack);
			Destroy(gameObject);
			if(_onClosed != null) {
				_onClosed();
			}
		}
	}
}
