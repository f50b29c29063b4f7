/*
 * Holds rubbing tuning: the percentage of the surface to uncover, plus a minimum and maximum alpha
 * drain rate per second.
 */
using Rennelor.Tools;
using Rennelor;

namespace CMS
{
	[CMSKey("rub_scene_settings")]
	public class RubSceneSettings : CMSDataGroup
	{
		[CMSField("percentage_to_uncover")]
		public int percentageToUncover;

		[CMSField("min_alpha_drain_per_second")]
		public float minAlphaDrainPerSecond;

		[CMSField("max_alpha_drain_per_second")]
		public float maxAlphaDrainPerSecond;
	}
}
