/*
 * Defines a spot-the-difference setup, kept by id in SpotTheDifferenceDefinitionData. It
 * references two HiddenObjectSceneItems entries: the items to display and the pool that hidden
 * items come from.
 */
using Rennelor;
using Rennelor.Tools;
using System.Collections.Generic;

namespace CMS
{
    public class SpotTheDifferenceDefinitionData : Dictionary<string, SpotTheDifferenceDefinition>
    {

	}

	[CMSKey("spot_the_difference_definition")]
	public class SpotTheDifferenceDefinition : CMSDataGroup
	{
		[CMSField("items_to_display")]
		[CMSReference]
		public HiddenObjectSceneItems ItemsToDisplay { get; private set; }

        [CMSReference]
        [CMSField("item_pool_to_be_hidden")]
        public HiddenObjectSceneItems HiddenItemsPool { get; private set; }
    }
}
