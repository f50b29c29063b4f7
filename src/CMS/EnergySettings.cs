using Rennelor;
using Rennelor.Tools;

namespace CMS
{
	/// <summary>
	/// Energy rules: the maximum that recharges over time, the hard cap that grants may not pass,
	/// and the energy a level up gives.
	/// </summary>
	[CMSKey("energy_settings")]
	public class EnergySettings : CMSDataGroup
	{
		[CMSField("maximum_energy")]
		public int MaximumEnergy { get; private set; }

		[CMSField("hard_cap")]
		public int HardCap { get; private set; }

		/// <summary>
		/// Seconds for one point of energy to recharge while below MaximumEnergy.
		/// </summary>
		[CMSField("recharge_seconds")]
		public int RechargeSeconds { get; private set; }

		[CMSField("energy_rewarded_per_level_up")]
		public int EnergyRewardedPerLevelUp { get; private set; }
	}
}
