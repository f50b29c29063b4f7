using System.Collections.Generic;
using Rennelor;
using Rennelor.Tools;

namespace CMS
{
	public class PlaceholderBundlesData : Dictionary<string, PlaceholderBundle>
	{
	}

	public class RubSceneDefinitionData : Dictionary<string, RubSceneDefinition>
	{
	}

	/// <summary>
	/// A bundle that stands in for the art of definitions that have none of their own, keyed by
	/// the kind it serves (e.g. "placeholder_rubbing").
	/// </summary>
	[CMSKey("placeholder_bundles")]
	public class PlaceholderBundle : AssetBundleDefinition
	{
	}
}
