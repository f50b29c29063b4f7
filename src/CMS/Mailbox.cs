using System.Collections.Generic;
using Rennelor;
using Rennelor.Tools;
using Unicorn.Gateway.Api.Dto;

namespace CMS
{
	public class MailboxTemplateData : Dictionary<string, MailboxTemplate>
	{
	}

	/// <summary>
	/// What kind of message a mailbox message of this template is.
	/// </summary>
	[CMSKey("mailbox_templates")]
	public class MailboxTemplate : CMSDataGroup
	{
		[CMSField("type")]
		public MailboxMessageType Type { get; private set; }

		/// <summary>
		/// The daily bonus message, which the mailbox badge does not count.
		/// </summary>
		[CMSField("daily_bonus")]
		[CMSDefault(false)]
		public bool IsDailyBonus { get; private set; }
	}

	/// <summary>
	/// Mailbox rules.
	/// </summary>
	[CMSKey("mailbox_settings")]
	public class MailboxSettings : CMSDataGroup
	{
		/// <summary>
		/// Whole days a message is kept before it expires.
		/// </summary>
		[CMSField("message_expiry_days")]
		public int MessageExpiryDays { get; private set; }
	}
}
