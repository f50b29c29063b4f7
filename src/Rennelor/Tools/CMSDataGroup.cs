namespace Rennelor.Tools
{
	/// <summary>
	/// An entry of a content group, known by its id.
	/// </summary>
	public abstract class CMSDataGroup {
		public string Id { get; internal set; }
	}

	/// <summary>
	/// A block of content values nested inside an entry.
	/// </summary>
	public abstract class CMSDataCollection {
	}
}
