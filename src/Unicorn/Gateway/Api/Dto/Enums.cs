namespace Unicorn.Gateway.Api.Dto
{
	/// <summary>
	/// Whether the player plays a witch or a wizard.
	/// </summary>
	public enum IdentityType
	{
		Witch,
		Wizard,
		// Not picked yet.
		None
	}

	/// <summary>
	/// What a mailbox template is for.
	/// </summary>
	public enum MailboxMessageType
	{
		ADMIN,
		GIFT,
		INVITATION,
		FRIENDREQUEST
	}

	/// <summary>
	/// What a message's gift gives.
	/// </summary>
	public enum GiftType
	{
		ENERGY
	}
}
