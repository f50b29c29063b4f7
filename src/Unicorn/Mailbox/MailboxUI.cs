using System;
using System.Collections.Generic;
using TMPro;
using Unicorn.Gateway.Api.Dto;
using UnityEngine;

namespace Unicorn.Mailbox {
	/// <summary>
	/// The mailbox popup: one row per message with the sender's name and portrait, accept (only when the
	/// message can be accepted now) and decline, and a back button. The owner acts on the buttons.
	/// </summary>
	public class MailboxUI : MonoBehaviour {
		private const string kPrefabPath = "UI/Mailbox/UI_Mailbox_1920x1080";
		private const float kRowSpacing = 1.5f;

		/// <summary>
		/// What the owner does on accept, decline and back.
		/// </summary>
		public class Callbacks {
			public Action<MailboxMessage> _onAccept;
			public Action<MailboxMessage> _onDecline;
			public Action _onBack;
		}

		[SerializeField] GameObject RowTemplate;
		[SerializeField] Transform Rows;
		[SerializeField] tk2dUIItem BackButton;
		[SerializeField] GameObject EmptyText;

		private Callbacks _callbacks;
		private readonly List<GameObject> _rows = new List<GameObject>();
		private readonly List<KeyValuePair<WWW, Renderer>> _portraits = new List<KeyValuePair<WWW, Renderer>>();

		/// <summary>
		/// Creates the popup hidden, at depth z.
		/// </summary>
		public static MailboxUI Instantiate(float z) {
			var go = Instantiate(Resources.Load(kPrefabPath)) as GameObject;
			go.transform.position = new Vector3(0f, 0f, z);
			go.SetActive(false);
			return go.GetComponent<MailboxUI>();
		}

		void Awake() {
			RowTemplate.SetActive(false);
			BackButton.OnClick += () => {
				if (_callbacks != null && _callbacks._onBack != null) {
					_callbacks._onBack();
				}
			};
		}

		/// <summary>
		/// Lists the messages afresh.
		/// </summary>
		public void Init(List<MailboxMessage> messages, Callbacks callbacks) {
			_callbacks = callbacks;
			foreach (GameObject row in _rows) {
				Destroy(row);
			}
			_rows.Clear();
			_portraits.Clear();

			for (int i = 0; i < messages.Count; i++) {
				AddRow(messages[i], i);
			}
			EmptyText.SetActive(messages.Count == 0);
		}

		private void AddRow(MailboxMessage message, int index) {
			GameObject row = Instantiate<GameObject>(RowTemplate);
			row.transform.SetParent(Rows, false);
			row.transform.localPosition = Vector3.down * (kRowSpacing * index);
			row.SetActive(true);
			_rows.Add(row);

			MailboxUtils.MessageVisuals visuals = MailboxUtils.GetMessageVisuals(message);
			Localisation.Localiser.ReassignMeshMaterial(Find<TextMeshPro>(row, "Name"));
			Find<TextMeshPro>(row, "Name").text = visuals.Name;
			Renderer portrait = Find<Renderer>(row, "Portrait");
			portrait.gameObject.SetActive(false);
			if (visuals.www != null) {
				_portraits.Add(new KeyValuePair<WWW, Renderer>(visuals.www, portrait));
			}

			tk2dUIItem accept = Find<tk2dUIItem>(row, "Accept");
			accept.gameObject.SetActive(MailboxUtils.CanBeAccepted(message) == MailboxUtils.MessageAcceptable.Acceptable);
			accept.OnClick += () => _callbacks._onAccept(message);
			Find<tk2dUIItem>(row, "Decline").OnClick += () => _callbacks._onDecline(message);
		}

		private static T Find<T>(GameObject row, string child) where T : Component {
			return row.transform.FindChild(child).GetComponent<T>();
		}

		void Update() {
			_portraits.RemoveAll(p => FacebookManager.ShowPictureWhenLoaded(p.Key, p.Value));
		}
	}
}
