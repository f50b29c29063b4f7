/*
 * Defines a spell, kept by id in SpellsData, as a resource id and a display name.
 */
using System.Collections.Generic;
using Rennelor;
using Rennelor.Tools;

namespace CMS
{
    public class SpellsData : Dictionary<string, Spell>
    {
    }

	[CMSKey("spells")]
	public class Spell : CMSDataGroup
	{
		[CMSField("resource_id")]
		public string ResourceId { get; private set; }

		[CMSField("display_name")]
		public string DisplayName { get; private set; }
	}
}
