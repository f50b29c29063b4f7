/*
 * Looks up mailbox message templates, works out a sender's display name and portrait download, and
 * decides whether a message can be accepted. HandleMailboxExpiration cleans the user's inbox by
 * declining messages for three reasons: the message is too old, its sender is no longer a friend,
 * or it is an older duplicate of a gift from the same sender. Both the template lookup and the
 * Facebook friend lookup feed into these decisions.
 */
using CMS;
using Rennelor;
using Rennelor.Tools.Extensions;
using System;
using System.Collections.Generic;
using Unicorn.Gateway.Api.Dto;
using UnityEngine;

namespace Unicorn.Mailbox
{
	public static class MailboxUtils
	{
		public enum MessageAcceptable
		{
			Acceptable,
			NotAcceptableEnergyFull,
			NotAcceptableNoTemplate
		}

		public struct MessageVisuals
		{
			public string Name;

			public WWW www;

			public Texture Portrait;
		}

		/// <summary>
		/// Returns null for a null message or for a TemplateId that has no entry in the CMS data.
		/// </summary>
		public static MailboxTemplate GetTemplate(MailboxMessage message)
		{
			if (message == null)
			{
				return null;
			}

			MailboxTemplateData mailboxTemplateData = MainController.Instance.CMSData.MailboxTemplateData;
			if (mailboxTemplateData.ContainsKey(message.TemplateId))
			{
				return mailboxTemplateData[message.TemplateId];
			}

			return null;
		}

		public static MessageVisuals GetMessageVisuals(MailboxMessage message)
		{
			MessageVisuals result = default(MessageVisuals);
			if (message.SenderUserId != null)
			{
				FacebookFriend facebookFriend = FacebookManager.Instance.FindFriend(message.SenderUserId);
				if (facebookFriend != null)
				{
					result.Name = facebookFriend.GetName();
					string webPortrait = facebookFriend.GetWebPortrait();
					if (webPortrait != null)
					{
						result.www = new WWW(webPortrait);
					}
				}
				else
				{
					result.Name = message.SenderUserId;
				}
			}
			else
			{
				result.Name = Localisation.Localiser.Localise("mailbox_adminstrator_sender");
			}
			return result;
		}

		public static void HandleMailboxExpiration()
		{
			List<MailboxMessage> mailboxMessages = MonoBehaviourSingleton<MainController>.Instance.User.GetMailboxMessages();
			if (mailboxMessages.IsNullOrEmpty())
			{
				return;
			}

			// Walks a copy of the list made before any decline, from the last message to the
			// first.
			List<MailboxMessage> list = new List<MailboxMessage>(mailboxMessages);
			int messageExpiryDays = MonoBehaviourSingleton<MainController>.Instance.CMSData.MailboxSettings.MessageExpiryDays;
			Dictionary<string, List<MailboxMessage>> dictionary = new Dictionary<string, List<MailboxMessage>>();
			for (int i = list.Count; i > 0; i--)
			{
				MailboxMessage mailboxMessage = list[i - 1];
				MailboxTemplate template = GetTemplate(list[i - 1]);

				// TimeSpan.Days counts whole days only. With an expiry of 7, a message 7 days and
				// 23 hours old is kept, and one 8 days old is declined.
				if ((DateTime.UtcNow - mailboxMessage.Timestamp).Days > messageExpiryDays)
				{
					MonoBehaviourSingleton<MainController>.Instance.User.DeclineMailboxMessage(mailboxMessage);
					continue;
				}

				// A sender who is no longer a friend drops the message unless its template is
				// ADMIN; either way it skips gift grouping. A message whose template is missing is
				// not ADMIN.
				if (mailboxMessage.SenderUserId != null && MonoBehaviourSingleton<FacebookManager>.Instance.FindFriend(mailboxMessage.SenderUserId) == null)
				{
					if (template == null || template.Type != MailboxMessageType.ADMIN)
					{
						MonoBehaviourSingleton<MainController>.Instance.User.DeclineMailboxMessage(mailboxMessage);
					}

					continue;
				}

				if (template != null && template.Type == MailboxMessageType.GIFT)
				{
					if (!dictionary.ContainsKey(mailboxMessage.SenderUserId))
					{
						dictionary[mailboxMessage.SenderUserId] = new List<MailboxMessage>();
					}

					dictionary[mailboxMessage.SenderUserId].Add(mailboxMessage);
				}
			}

			// Within each sender's gifts, the list is sorted oldest first and every gift except
			// the last (newest) one is declined. For example, three gifts from one sender leave
			// only the newest.
			foreach (KeyValuePair<string, List<MailboxMessage>> item in dictionary)
			{
				int count = item.Value.Count;
				if (count <= 1)
				{
					continue;
				}

				item.Value.Sort((MailboxMessage a, MailboxMessage b) => a.Timestamp.CompareTo(b.Timestamp));
				for (int j = 0; j < count - 1; j++)
				{
					MonoBehaviourSingleton<MainController>.Instance.User.DeclineMailboxMessage(item.Value[j]);
				}
			}
		}

		public static MessageAcceptable CanBeAccepted(MailboxMessage message)
		{
			MailboxTemplate template = GetTemplate(message);
			if (template == null)
			{
				return MessageAcceptable.NotAcceptableNoTemplate;
			}

			switch (template.Type)
			{
				case MailboxMessageType.INVITATION:
				case MailboxMessageType.FRIENDREQUEST:
					// Only invitations and friend requests that carry an ENERGY gift check the
					// cap. With a HardCap of 100, energy at 99 is acceptable and energy at 100
					// gives NotAcceptableEnergyFull.
					if (message.Gift != null && message.Gift.Type == GiftType.ENERGY)
					{
						User user = MainController.Instance.User;
						if (user.CurrentEnergy < MainController.Instance.CMSData.EnergySettings.HardCap)
						{
							return MessageAcceptable.Acceptable;
						}

						return MessageAcceptable.NotAcceptableEnergyFull;
					}
					return MessageAcceptable.Acceptable;

				default:
					return MessageAcceptable.Acceptable;
			}
		}
	}
}
