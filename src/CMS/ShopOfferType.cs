/*
 * Classifies an offer as normal or starter, with an optional case after which it unlocks and an
 * expiry in days that defaults to 0.
 */
using System;
using Rennelor.Tools;
namespace CMS
{	
	public class ShopOfferType : CMSDataCollection
	{
		public enum Type {Normal, Starter}

	    [CMSField("offer_type")]
		public Type OfferType { get; private set; }

	    [CMSDefault(null)]
	    [CMSReference]
		[CMSField("unlock_after_case")]
		public Case UnlockAfterCase { get; private set; }
		
		[CMSField("expiry_days")]
		[CMSDefault(0)]
		public int ExpiresInDays { get; private set; }
	}
}
