using System.Globalization;

namespace Localisation
{
	/// <summary>
	/// The language the game is shown in and its number formatting.
	/// </summary>
	public static class Locale {
		public const string kLanguage = "en-GB";

		private static CultureInfo _culture;

		public static CultureInfo Culture {
			get {
				if (_culture == null) {
					try {
						_culture = CultureInfo.GetCultureInfo(kLanguage);
					} catch (CultureNotFoundException) {
						_culture = CultureInfo.InvariantCulture;
					}
				}
				return _culture;
			}
		}
	}
}
