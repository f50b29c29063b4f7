using Rennelor;
using Rennelor.Tools;

namespace CMS
{
	/// <summary>
	/// When a level up asks the player to rate the app.
	/// </summary>
	[CMSKey("rate_app_settings")]
	public class RateAppSettings : CMSDataGroup
	{
		[CMSField("trigger_after_level_up")]
		public bool TriggerAfterLevelUp { get; private set; }

		[CMSField("trigger_level")]
		public int TriggerLevel { get; private set; }

		[CMSField("trigger_for_greater_than_or_equal_level")]
		public bool TriggerForGreaterThanOrEqualLevel { get; private set; }

		/// <summary>
		/// The app's page in the store, opened when the player chooses to rate.
		/// </summary>
		[CMSField("store_url")]
		public string StoreUrl { get; private set; }
	}
}
