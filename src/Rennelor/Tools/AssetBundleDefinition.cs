using System;

namespace Rennelor.Tools
{
	/// <summary>
	/// Content entry whose art comes from an asset bundle; one without a bundle of its own uses its
	/// kind's placeholder bundle.
	/// </summary>
	public abstract class AssetBundleDefinition : CMSDataGroup {
		[CMSField("asset_bundle_uri")]
		[CMSDefault(null)]
		private string AssetBundleUri { get; set; }

		public string GetAssetBundleUri() {
			return string.IsNullOrEmpty(AssetBundleUri) ? GetPlaceholderUri() : AssetBundleUri;
		}

		/// <summary>
		/// Kinds that have a placeholder override this; the others have none to fall back on.
		/// </summary>
		protected virtual string GetPlaceholderUri() {
			throw new InvalidOperationException(GetType().Name + " '" + Id + "' has no asset bundle and no placeholder");
		}
	}
}
