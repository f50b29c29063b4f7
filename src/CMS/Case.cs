using System.Collections.Generic;
using Rennelor;
using Rennelor.Tools;

namespace CMS
{
	public class CasesData : Dictionary<string, Case>
	{
	}

	public class CaseElementsData : Dictionary<string, CaseElement>
	{
	}

	/// <summary>
	/// A case the player works through; its flow lists the case elements in play order.
	/// </summary>
	[CMSKey("cases")]
	public class Case : CMSDataGroup
	{
		[CMSField("display_name")]
		public string DisplayName { get; private set; }

		[CMSReference]
		[CMSField("case_flow")]
		public CaseElement[] CaseFlow { get; private set; }

		/// <summary>
		/// The case's beast quests; each completed one earns a star.
		/// </summary>
		[CMSReference]
		[CMSField("quests")]
		public Quest[] Quests { get; private set; }

		[CMSReference]
		[CMSDefault(null)]
		[CMSField("beast_identification_element")]
		public CaseElement BeastIdentificationElement { get; private set; }

		/// <summary>
		/// A case whose assets are not bundled with the game cannot be played until downloaded.
		/// </summary>
		[CMSDefault(false)]
		[CMSField("requires_download")]
		public bool RequiresDownload { get; private set; }
	}

	/// <summary>
	/// One step of a case flow; it opens once every element it depends on is completed.
	/// </summary>
	[CMSKey("case_elements")]
	public class CaseElement : CMSDataGroup
	{
		[CMSReference]
		[CMSField("dependencies")]
		public CaseElement[] Dependencies { get; private set; }
	}
}
