using System;

namespace Unicorn.Gateway.Api.Dto
{
	/// <summary>
	/// A message in the player's mailbox, as the server sends it. A null sender is the game itself.
	/// </summary>
	public class MailboxMessage
	{
		public string TemplateId { get; set; }
		public string SenderUserId { get; set; }
		public DateTime Timestamp { get; set; }
		public MailboxGift Gift { get; set; }
	}

	/// <summary>
	/// What a message gives when accepted.
	/// </summary>
	public class MailboxGift
	{
		public GiftType Type { get; set; }
		public int Amount { get; set; }
	}
}
