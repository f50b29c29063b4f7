using System;

namespace Rennelor.Tools
{
	/// <summary>
	/// Names the content group a CMSDataGroup class is read from.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class)]
	public class CMSKeyAttribute : Attribute {
		public string Key { get; private set; }

		public CMSKeyAttribute(string key) {
			Key = key;
		}
	}

	/// <summary>
	/// Names the content value a field or property is filled from.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
	public class CMSFieldAttribute : Attribute {
		public string Name { get; private set; }

		public CMSFieldAttribute(string name) {
			Name = name;
		}
	}

	/// <summary>
	/// Value used when the content leaves the field out; without it a missing field is an error.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
	public class CMSDefaultAttribute : Attribute {
		public object Value { get; private set; }

		public CMSDefaultAttribute(object value) {
			Value = value;
		}
	}

	/// <summary>
	/// The content holds an id (or an array of ids) of an entry of another group, resolved once
	/// every group is read.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
	public class CMSReferenceAttribute : Attribute {
	}
}
