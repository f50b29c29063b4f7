using System;

namespace Unicorn.Scenes.CaseHub
{
	/// <summary>
	/// The popup of a hidden-object scene, opened from the scene grid; its Params say which entry it
	/// shows and what Play and Back do.
	/// </summary>
	public static class HiddenObjectScenePopup
	{
		/// <summary>
		/// What the grid hands to its popup handler when a panel is pressed.
		/// </summary>
		public class Params
		{
			public HiddenObjectSceneEntry Entry;
			public tk2dSpriteCollectionData ThumbnailSprites;
			public Action<HiddenObjectSceneEntry> OnPlay;
			public Action OnBack;
		}
	}
}
