namespace Unicorn.Store {
	using Localisation;
	using TMPro;
	using UnityEngine;

	/// <summary>
	/// An offers-panel button that can be locked until a level, or wait for its potions' upgrades.
	/// </summary>
	public class PotionButton : ShopItemButton {

		public enum State {
			unlocked,
			locked,
			readyToUnlock
		}

		[SerializeField]
		GameObject LockedNode;
		[SerializeField]
		TextMeshPro LockedLabel;
		[SerializeField]
		GameObject ReadyToUnlockNode;
		[SerializeField]
		GameObject UnlockHint;

		public State CurrentState { get; private set; }

		/// <summary>
		/// Unlocked shows the price; locked shows the level it needs and ignores presses; ready to unlock
		/// shows the skill-tree hint when showHint is set.
		/// </summary>
		public void SetState(State state, int level = 0, bool showHint = true) {
			CurrentState = state;
			PriceButtonHolder.SetActive(state == State.unlocked);
			LockedNode.SetActive(state == State.locked);
			ReadyToUnlockNode.SetActive(state == State.readyToUnlock);
			UnlockHint.SetActive(state == State.readyToUnlock && showHint);
			if(state == State.locked) {
				Localiser.ReassignMeshMaterial(LockedLabel);
				LockedLabel.text = Localiser.Localise("shop_unlocks_at_level", level.ToString());
			}
		}

		protected override void OnClicked() {
			if(CurrentState != State.locked) {
				base.OnClicked();
			}
		}
	}
}
