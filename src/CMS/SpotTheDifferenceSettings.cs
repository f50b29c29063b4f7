/*
 * Holds spot-the-difference tuning arrays and time bonus levels, along with static helpers that
 * index into those arrays.
 */
using Rennelor;
using Rennelor.Tools;

namespace CMS
{
	[CMSKey("spot_the_difference_settings")]
	public class SpotTheDifferenceSettings : CMSDataGroup
	{
		[CMSField("number_of_differences")]
		public int[] NumberOfDifferences { get; private set; }

        [CMSField("multiplier_times")]
        public float[] MultiplierTimes{ get; private set; }

		[CMSField("time_bonus")]
		public TimeBonus[] TimeBonusLevels{ get; private set; }
    }

	public class TimeBonus : CMSDataCollection
	{
		[CMSField("up_to_seconds_per_item")]
		public float UpToSeconds{ get; private set; }

		[CMSField("points")]
		public int Points{ get; private set; }
	}

    public class SpotTheDifferenceSettingsUtils
    {
        /// <summary>
        /// Truncates the star count toward zero to index NumberOfDifferences, so 2.7 stars reads
        /// element 2; the result must fall within the array.
        /// </summary>
        public static int GetNumberOfDifferences(SpotTheDifferenceSettings settings, float numStars)
        {
            return settings.NumberOfDifferences[(int)numStars];
        }

        /// <summary>
        /// Levels are 1-based: level 1 reads MultiplierTimes[0], so level must run from 1 to the
        /// array length.
        /// </summary>
        public static float GetMultiplierCooldown(SpotTheDifferenceSettings settings, int level)
        {
            return settings.MultiplierTimes[level - 1];
        }
    }
}
