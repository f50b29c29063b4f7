using System;
using Rennelor;
using Rennelor.Tools;

namespace CMS
{
	/// <summary>
	/// Settings that belong to no other group.
	/// </summary>
	[CMSKey("misc_settings")]
	public class MiscSettings : CMSDataGroup
	{
		/// <summary>
		/// Devices with at most this many processor cores get the cheaper effects; 0 means none do.
		/// </summary>
		[CMSField("low_end_max_processor_count")]
		[CMSDefault(0)]
		public int LowEndMaxProcessorCount { get; private set; }
	}

	/// <summary>
	/// Answers drawn from the misc settings.
	/// </summary>
	public static class MiscSettingsUtils
	{
		public static bool IsLowEndDevice(MiscSettings settings)
		{
			return settings != null && Environment.ProcessorCount <= settings.LowEndMaxProcessorCount;
		}
	}
}
