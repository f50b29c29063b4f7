// Stand-in for outside SDK namespaces the scripts import but take nothing from (I2 Localization, Stan's Assets common
// patterns); a namespace reaches a referencing assembly only with a type in it.
namespace I2.Loc {
	/// <summary>Makes the namespace exist for the scripts' using directives.</summary>
	internal static class NamespaceMarker { }
}

namespace SA_Common.Pattern {
	/// <summary>Makes the namespace exist for the scripts' using directives.</summary>
	internal static class NamespaceMarker { }
}
