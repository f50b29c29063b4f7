namespace Rennelor
{
	/// <summary>
	/// Build-wide switches.
	/// </summary>
	public static class Config {
		/// <summary>
		/// Internal (test) builds buy through the sandbox products and the development licence key.
		/// </summary>
		public static bool InternalIAP;
	}
}
