using TMPro;

namespace Rennelor
{
	/// <summary>
	/// Extension form of the localiser's mesh helpers, for scripts that do not import Localisation.
	/// </summary>
	public static class TextMeshProExtensions {
		public static void ReassignMeshMaterial(this TextMeshPro mesh) {
			Localisation.Localiser.ReassignMeshMaterial(mesh);
		}
	}
}
