using System.Collections.Generic;
using Rennelor;
using Rennelor.Tools;

namespace CMS
{
	public class QuestsData : Dictionary<string, Quest>
	{
	}

	/// <summary>
	/// A beast quest of a case; its tier says which medal completing it earns.
	/// </summary>
	[CMSKey("quests")]
	public class Quest : CMSDataGroup
	{
		public enum QuestTier
		{
			None,
			Bronze,
			Silver,
			Gold,
			Complete
		}

		[CMSField("tier")]
		public QuestTier Tier { get; private set; }
	}
}
