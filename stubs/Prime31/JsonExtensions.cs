// Stands in for Prime31's JsonExtensions (its MiniJSON helpers); parses with Newtonsoft.Json.
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Prime31 {
	/// <summary>
	/// JSON text to plain dictionaries, lists and values.
	/// </summary>
	public static class JsonExtensions {
		public static Dictionary<string, object> dictionaryFromJson(this string json) {
			return ToPlain(JObject.Parse(json)) as Dictionary<string, object>;
		}

		static object ToPlain(JToken token) {
			switch(token.Type) {
				case JTokenType.Object:
					return ((JObject)token).Properties().ToDictionary(p => p.Name, p => ToPlain(p.Value));
				case JTokenType.Array:
					return token.Select(ToPlain).ToList();
				default:
					return ((JValue)token).Value;
			}
		}
	}
}
