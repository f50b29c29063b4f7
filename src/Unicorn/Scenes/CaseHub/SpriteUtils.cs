using System;
using UnityEngine;

namespace Unicorn.Scenes.CaseHub
{
	/// <summary>
	/// Sprite helpers for shaders that work inside a sprite's part of its atlas.
	/// </summary>
	public static class SpriteUtils
	{
		/// <summary>
		/// The sprite's region in its atlas as (u min, v min, width, height), in texture coordinates.
		/// </summary>
		public static Vector4 CalculateSpriteRegion(tk2dSpriteDefinition definition)
		{
			Vector2 min = definition.uvs[0];
			Vector2 max = definition.uvs[0];
			foreach (Vector2 uv in definition.uvs)
			{
				min = new Vector2(Math.Min(min.x, uv.x), Math.Min(min.y, uv.y));
				max = new Vector2(Math.Max(max.x, uv.x), Math.Max(max.y, uv.y));
			}
			return new Vector4(min.x, min.y, max.x - min.x, max.y - min.y);
		}
	}
}
