namespace Unicorn.Gateway.Api.Dto
{
	public enum IdentityType
	{
		Witch,
		Wizard,
		// Not picked yet.
		None
	}

	public enum MailboxMessageType
	{
		ADMIN,
		GIFT,
		INVITATION,
		FRIENDREQUEST
	}

	public enum GiftType
	{
		ENERGY
	}
}
