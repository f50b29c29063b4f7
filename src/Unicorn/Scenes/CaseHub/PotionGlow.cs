using CMS;
using UnityEngine;

namespace Unicorn.Scenes.CaseHub
{
	/// <summary>
	/// The glow behind a potion, tinted by the potion's type: full while the potion can be brewed,
	/// dimmed while another potion brews, off otherwise. It fades between states.
	/// </summary>
	public class PotionGlow : MonoBehaviour
	{
		public enum State
		{
			None,
			Active,
			Inactive
		}

		private const float kInactiveLevel = 0.3f;
		private const float kFadeSpeed = 2f;
		// FreezeTime, MaxOutMultiplier, MaxOutHints
		private static readonly Color[] kTypeColours = { new Color(0.6f, 0.85f, 1f), new Color(1f, 0.8f, 0.3f), new Color(0.6f, 1f, 0.6f) };

		[SerializeField] tk2dSprite GlowSprite;

		private Color _colour = Color.white;
		private State _state;
		private float _level;
		private float _alpha = 1f;

		public void Init(Potion potion, tk2dSpriteCollectionData effectSprites)
		{
			GlowSprite.SetSprite(effectSprites, potion.SpriteID + "_effects");
			_colour = kTypeColours[(int)potion.TypeSettings.Type];
			Apply();
		}

		/// <summary>
		/// Scales the glow, e.g. while the potion's description shows.
		/// </summary>
		public void SetGlowAlpha(float alpha)
		{
			_alpha = alpha;
			Apply();
		}

		public void SetState(State state)
		{
			_state = state;
		}

		private void Update()
		{
			float target = _state == State.Active ? 1f : (_state == State.Inactive ? kInactiveLevel : 0f);
			float step = kFadeSpeed * Time.deltaTime;
			_level += Mathf.Clamp(target - _level, -step, step);
			Apply();
		}

		private void Apply()
		{
			GlowSprite.color = new Color(_colour.r, _colour.g, _colour.b, _level * _alpha);
		}
	}
}
