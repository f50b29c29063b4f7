using System.Linq;
using Facebook.Unity;
using Localisation;
using TMPro;
using UnityEngine;

namespace Unicorn.Store {
	/// <summary>
	/// The popup that sends Facebook requests: invites to friends not playing yet, or energy requests to
	/// the friends who play. It closes once the requests are sent, or on close.
	/// </summary>
	public class FacebookFriendsList : MonoBehaviour {
		public enum Mode { Invite, RequestEnergy }

		private const string kPrefabPath = "UI/FacebookFriendsList/UI_1920x1080";
		private const string kEnergyRequestData = "energy_request";

		[SerializeField] TextMeshPro TitleText;
		[SerializeField] TextMeshPro FriendsText;
		[SerializeField] tk2dUIItem SendButton;
		[SerializeField] tk2dUIItem CloseButton;

		private static FacebookFriendsList _open;
		private Mode _mode;

		public static bool IsOpen() {
			return _open != null;
		}

		public static void Open(Mode mode, float z) {
			var go = Instantiate(Resources.Load(kPrefabPath)) as GameObject;
			go.transform.position = new Vector3(0f, 0f, z);
			_open = go.GetComponent<FacebookFriendsList>();
			_open.Init(mode);
		}

		private void Init(Mode mode) {
			_mode = mode;
			Localiser.LocaliseMesh(TitleText, mode == Mode.Invite ? "facebook_invite_title" : "facebook_request_energy_title");
			FriendsText.text = mode == Mode.Invite ? string.Empty : string.Join("\n", FacebookManager.Instance.ListFriends.Select(f => f.GetName()));
			SendButton.OnClick += Send;
			CloseButton.OnClick += Close;
		}

		private void Send() {
			GlobalAudio.Instance.PlayGlobalSound(GlobalAudio.SoundType.Click);
			bool invite = _mode == Mode.Invite;
			FB.AppRequest(Localiser.Localise(invite ? "facebook_invite_message" : "facebook_request_energy_message"),
				invite ? null : FacebookManager.Instance.ListFriends.Select(f => f.FacebookId).ToList(),
				null, null, null, invite ? null : kEnergyRequestData, TitleText.text, result => {
					// A cancelled dialog leaves the popup open to try again.
					if (!result.Cancelled && string.IsNullOrEmpty(result.Error) && this != null) {
						Destroy(gameObject);
					}
				});
		}

		private void Close() {
			GlobalAudio.Instance.PlayGlobalSound(GlobalAudio.SoundType.Cancel);
			Destroy(gameObject);
		}
	}
}
