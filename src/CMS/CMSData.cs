/*
 * Holds all game content, read either from a JSON text asset in Resources or from a JSON string.
 * Load creates an empty instance and hands it to CMSLoader, which finds the public properties by
 * reflection and sets them through their private setters. Properties typed as dictionaries become
 * groups of entries keyed by id. A dictionary group whose key is missing from the JSON comes out
 * empty, not null. Any property whose type lacks a CMSKey attribute is left null.
 */
using System;
using Rennelor;
using Rennelor.Tools;
using UnityEngine;

namespace CMS
{
	/// <summary>
	/// All game content, one property per content group; a settings group is its single entry,
	/// or null when the content has none.
	/// </summary>
	public class CMSData
	{
		/// <summary>
		/// Path is relative to a Resources folder and has no file extension, as Resources.Load
		/// expects.
		/// </summary>
		private const string kContentPath = "CMS/content";

		public UserInitialSettings UserInitialSettings { get; private set; }
		public EnergySettings EnergySettings { get; private set; }
		public RateAppSettings RateAppSettings { get; private set; }
		public MiscSettings MiscSettings { get; private set; }
		public MailboxSettings MailboxSettings { get; private set; }
		public RubSceneSettings RubSceneSettings { get; private set; }
		public SpotTheDifferenceSettings SpotTheDifferenceSettings { get; private set; }

		public CasesData CasesData { get; private set; }
		public CaseElementsData CaseElementsData { get; private set; }
		public QuestsData QuestsData { get; private set; }
		public PotionsData PotionsData { get; private set; }
		public PotionIngredientsData PotionIngredientsData { get; private set; }
		public HiddenObjectSceneDefinitionsData HiddenObjectSceneDefinitionsData { get; private set; }
		public HiddenObjectSceneBonusDefinitionData HiddenObjectSceneBonusDefinitionData { get; private set; }
		public HiddenObjectSceneItemsData HiddenObjectSceneItemsData { get; private set; }
		public SpotTheDifferenceDefinitionData SpotTheDifferenceDefinitionData { get; private set; }
		public RubSceneDefinitionData RubSceneDefinitionData { get; private set; }
		public PlaceholderBundlesData PlaceholderBundlesData { get; private set; }
		public SpellsData SpellsData { get; private set; }
		public MailboxTemplateData MailboxTemplateData { get; private set; }
		public TipData TipData { get; private set; }
		public TutorialData TutorialData { get; private set; }
		public TutorialStringData TutorialStringData { get; private set; }
		public ShopSectionData ShopSectionData { get; private set; }
		public ShopExternalOfferData ShopExternalOfferData { get; private set; }
		public ShopInGameOfferData ShopInGameOfferData { get; private set; }
		public ShopItemData ShopItemData { get; private set; }
		public SkillTreeData SkillTreeData { get; private set; }
		public SkillData SkillData { get; private set; }
		public UpgradeDefinitionsData UpgradeDefinitionsData { get; private set; }

		/// <summary>
		/// Reads the content file from Resources.
		/// </summary>
		public static CMSData Load()
		{
			// Resources.Load returns null when no text asset exists at that path, and the code
			// turns that null into an exception that names the path.
			TextAsset content = Resources.Load<TextAsset>(kContentPath);
			if (content == null)
			{
				throw new InvalidOperationException("No content at Resources/" + kContentPath);
			}
			return Load(content.text);
		}

		/// <summary>
		/// Bad JSON makes the parser throw, and content that breaks the loader's rules makes it
		/// throw FormatException. In either case the exception propagates and no half-filled
		/// CMSData is returned.
		/// </summary>
		public static CMSData Load(string json)
		{
			CMSData data = new CMSData();
			CMSLoader.Load(data, json);
			return data;
		}
	}
}
