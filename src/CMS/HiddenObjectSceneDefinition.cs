using System.Collections.Generic;
using Rennelor;
using Rennelor.Tools;

namespace CMS
{
	public class HiddenObjectSceneDefinitionsData : Dictionary<string, HiddenObjectSceneDefinition>
	{
	}

	public class HiddenObjectSceneBonusDefinitionData : Dictionary<string, HiddenObjectSceneBonusDefinition>
	{
	}

	public class HiddenObjectSceneItemsData : Dictionary<string, HiddenObjectSceneItems>
	{
	}

	/// <summary>
	/// A hidden-object scene, set in a location.
	/// </summary>
	[CMSKey("hidden_object_scene_definitions")]
	public class HiddenObjectSceneDefinition : CMSDataGroup
	{
		[CMSField("location")]
		public SceneLocation Location { get; private set; }
	}

	/// <summary>
	/// Where a scene takes place, as shown to the player.
	/// </summary>
	public class SceneLocation : CMSDataCollection
	{
		[CMSField("name")]
		public string Name { get; private set; }
	}

	/// <summary>
	/// A bonus round played on the art of a regular scene.
	/// </summary>
	[CMSKey("hidden_object_scene_bonus_definitions")]
	public class HiddenObjectSceneBonusDefinition : CMSDataGroup
	{
		[CMSReference]
		[CMSField("scene_definition")]
		public HiddenObjectSceneDefinition SceneDefinition { get; private set; }
	}

	/// <summary>
	/// A named set of scene items that scenes refer to.
	/// </summary>
	[CMSKey("hidden_object_scene_items")]
	public class HiddenObjectSceneItems : CMSDataGroup
	{
	}
}
