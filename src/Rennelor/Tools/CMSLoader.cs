/*
 * Fills an object's content properties from JSON in two passes. The first pass creates an empty
 * entry for every id in every recognised group, records it by entry class and id, and stores it on
 * the target. The second pass fills each entry's CMSField members from that entry's JSON object.
 * Because every entry exists before any field is set, a reference field can name an entry in any
 * group, including one that appears later or the entry itself. All errors are FormatExceptions
 * whose message carries a path such as KEY/ID.field[2].
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using Newtonsoft.Json.Linq;

namespace Rennelor.Tools
{
	/// <summary>
	/// Builds typed content from the content JSON: { "group key": { "id": { "field": value } } }.
	/// Every public property of the target whose type is a Dictionary of string to a [CMSKey] class
	/// becomes that group; a property of a [CMSKey] class is a settings group holding one entry.
	/// </summary>
	public static class CMSLoader {
		/// <summary>
		/// DeclaredOnly is used because Fill walks the base types itself; this way each member,
		/// private ones included, is visited once, by the class that declares it.
		/// </summary>
		private const BindingFlags kMembers = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		public static void Load(object target, string json) {
			JObject root = JObject.Parse(json);
			var entries = new Dictionary<Type, Dictionary<string, CMSDataGroup>>();
			var toFill = new List<KeyValuePair<CMSDataGroup, JObject>>();

			// Every entry of every group is created first, so that references can point anywhere.
			foreach (PropertyInfo property in target.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public)) {
				// A property typed as Dictionary<string, X>, or as a class derived from one, is a
				// group of X. Any other property's own type is treated as a settings entry.
				Type entryType = GetDictionaryEntryType(property.PropertyType);
				bool isSettings = entryType == null;
				if (isSettings) entryType = property.PropertyType;
				CMSKeyAttribute key = entryType.GetCustomAttribute<CMSKeyAttribute>(false);
				// A property is skipped and left untouched when its entry class lacks a CMSKey
				// attribute declared directly on it, or when that class is not a CMSDataGroup.
				if (key == null || !typeof(CMSDataGroup).IsAssignableFrom(entryType)) continue;

				JObject group = root[key.Key] as JObject;
				// A settings group may be absent from the JSON, which leaves its property null. If
				// it is present, it must hold exactly one id.
				if (isSettings && group != null && group.Count != 1) {
					throw new FormatException("CMS " + key.Key + ": a settings group holds one entry, found " + group.Count);
				}
				// The dictionary is created even when the JSON lacks the group, so such a property
				// ends up empty rather than null.
				IDictionary dictionary = isSettings ? null : (IDictionary)Activator.CreateInstance(property.PropertyType);
				Dictionary<string, CMSDataGroup> byId;
				// Two properties with the same entry class share one id table. If an id appears in
				// both, reference lookups see the entry created later.
				if (!entries.TryGetValue(entryType, out byId)) entries[entryType] = byId = new Dictionary<string, CMSDataGroup>();
				if (group != null) {
					foreach (JProperty item in group.Properties()) {
						var entry = (CMSDataGroup)Activator.CreateInstance(entryType, true);
						entry.Id = item.Name;
						byId[item.Name] = entry;
						// When an entry's JSON value is not an object, the entry is filled from an
						// empty object, so it loads only if every one of its fields has a default.
						toFill.Add(new KeyValuePair<CMSDataGroup, JObject>(entry, item.Value as JObject ?? new JObject()));
						if (dictionary != null) dictionary.Add(item.Name, entry);
						else property.SetValue(target, entry);
					}
				}
				if (dictionary != null) property.SetValue(target, dictionary);
			}

			foreach (var item in toFill) {
				// The entry's class is sure to carry CMSKey, because the first pass created
				// entries only for such classes. This gives the path prefix KEY/ID.
				Fill(item.Key, item.Value, entries, item.Key.GetType().GetCustomAttribute<CMSKeyAttribute>(false).Key + "/" + item.Key.Id);
			}
		}

		/// <summary>
		/// Walks up the base types, so a class derived from Dictionary&lt;string, X&gt; also yields
		/// X. Any other key type yields null.
		/// </summary>
		static Type GetDictionaryEntryType(Type type) {
			for (Type t = type; t != null; t = t.BaseType) {
				if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Dictionary<,>) && t.GetGenericArguments()[0] == typeof(string)) {
					return t.GetGenericArguments()[1];
				}
			}
			return null;
		}

		static void Fill(object obj, JObject data, Dictionary<Type, Dictionary<string, CMSDataGroup>> entries, string where) {
			// Visits the derived class first, then each base class, stopping before object. Every
			// CMSField member found is required unless it also carries a CMSDefault attribute.
			for (Type type = obj.GetType(); type != null && type != typeof(object); type = type.BaseType) {
				foreach (MemberInfo member in type.GetMembers(kMembers)) {
					CMSFieldAttribute field = member.GetCustomAttribute<CMSFieldAttribute>();
					if (field == null) continue;
					Type memberType = member is FieldInfo ? ((FieldInfo)member).FieldType : ((PropertyInfo)member).PropertyType;
					string at = where + "." + field.Name;

					object value;
					JToken token;
					if (data.TryGetValue(field.Name, out token)) {
						value = Convert(token, memberType, member.IsDefined(typeof(CMSReferenceAttribute)), entries, at);
					} else {
						CMSDefaultAttribute fallback = member.GetCustomAttribute<CMSDefaultAttribute>();
						if (fallback == null) throw new FormatException("CMS " + at + ": missing, and it has no default");
						// A default whose Value is null gives the member type's zero value, for
						// example 0 for int, or null for a reference type.
						value = fallback.Value ?? (memberType.IsValueType ? Activator.CreateInstance(memberType) : null);
					}

					if (member is FieldInfo) {
						((FieldInfo)member).SetValue(obj, value);
					} else {
						((PropertyInfo)member).SetValue(obj, value);
					}
				}
			}
		}

		static object Convert(JToken token, Type type, bool isReference, Dictionary<Type, Dictionary<string, CMSDataGroup>> entries, string at) {
			// An explicit JSON null likewise gives the zero value or null, before any array,
			// reference or type check is made.
			if (token.Type == JTokenType.Null) return type.IsValueType ? Activator.CreateInstance(type) : null;

			// Each array element is converted with the same reference flag, and the index is added
			// to the error path, for example KEY/ID.items[3].
			if (type.IsArray) {
				JArray array = token as JArray;
				if (array == null) throw new FormatException("CMS " + at + ": expected an array");
				Array list = Array.CreateInstance(type.GetElementType(), array.Count);
				for (int i = 0; i < array.Count; i++) {
					list.SetValue(Convert(array[i], type.GetElementType(), isReference, entries, at + "[" + i + "]"), i);
				}
				return list;
			}

			// The token is read as an id string. The entry it resolves to was created in the first
			// pass, so that entry's own fields may still be unset at this moment; they are set
			// before Load returns.
			if (isReference) return Resolve(type, (string)token, entries, at);

			if (type.IsEnum) {
				// Only a string that names a defined member is accepted, matched with exact case.
				// A JSON number is rejected even when it matches an enum value.
				if (token.Type != JTokenType.String || !Enum.IsDefined(type, (string)token)) {
					throw new FormatException("CMS " + at + ": '" + token + "' is not a " + type.Name);
				}
				return Enum.Parse(type, (string)token);
			}

			// A nested CMSDataCollection is filled recursively through Fill, using this field's
			// path as its prefix.
			if (typeof(CMSDataCollection).IsAssignableFrom(type)) {
				JObject nested = token as JObject;
				if (nested == null) throw new FormatException("CMS " + at + ": expected an object");
				object collection = Activator.CreateInstance(type, true);
				Fill(collection, nested, entries, at);
				return collection;
			}

			// Any other type goes to Newtonsoft's ToObject. A failure is rethrown with the path,
			// and the original exception is kept as the inner exception.
			try {
				return token.ToObject(type);
			} catch (Exception e) {
				throw new FormatException("CMS " + at + ": '" + token + "' is not a " + type.Name, e);
			}
		}

		/// <summary>
		/// Finds the id among the entries of the groups whose class is the referenced type.
		/// </summary>
		static CMSDataGroup Resolve(Type type, string id, Dictionary<Type, Dictionary<string, CMSDataGroup>> entries, string at) {
			// Searches every id table whose class is the referenced type or derives from it, and
			// returns the first match. The error message tells apart the case where no group could
			// hold the type from the case where the id was simply absent.
			bool groupFound = false;
			foreach (var group in entries) {
				if (!type.IsAssignableFrom(group.Key)) continue;
				groupFound = true;
				CMSDataGroup entry;
				if (group.Value.TryGetValue(id, out entry)) return entry;
			}
			throw new FormatException("CMS " + at + ": " + (groupFound ? "no " + type.Name + " '" + id + "'" : "no content group holds " + type.Name));
		}
	}
}
