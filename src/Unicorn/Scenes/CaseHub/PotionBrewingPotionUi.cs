/*
 * Drives one potion card in the brewing popup: it lays out the ingredient row, shows the name,
 * description, counts and button state from a PotionInfo, and plays the brewing animation. Init
 * must run first, because only its first call (when _ingredientUis is still null) runs
 * InitialSetup, which wires the button handlers and builds the ingredient copies and the effects
 * sprite and material. UpdateUi works out the brew or get state from _potionInfo, _buttonEnabled
 * and the ingredient quantities, and routes glow changes through SetGlowEnabled, which restarts
 * the glow fade coroutine. Brewing runs a fill spring, a cross-fade and the ingredient tweens as
 * coroutines that share _brewingAnimationFillTarget.
 */
using CMS;
using Localisation;
using Rennelor;
using Rennelor.Tools.Extensions;
using Newtonsoft.Json.Utilities;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Unicorn.Maths;
using Unicorn.UI;
using UnityEngine;

namespace Unicorn.Scenes.CaseHub
{
	class PotionBrewingPotionUi : MonoBehaviour
	{
		[SerializeField]
		PotionBrewingIngredientUi IngredientPrefab;
		[SerializeField]
		TMPro.TextMeshPro PotionNameLabel;
		[SerializeField]
		TMPro.TextMeshPro PotionDescriptionLabel;
		[SerializeField]
		tk2dUIItem InfoShowButton;
		[SerializeField]
		tk2dBaseSprite InfoShowBG;

		[SerializeField]
		tk2dBaseSprite PlusPrefab;
		/// <summary>
		/// Horizontal step added to both the ingredient and the plus-sign x position for each slot.
		/// </summary>
		[SerializeField]
		float IngredientOffset;

		[SerializeField]
		tk2dBaseSprite PotionSprite;
		[SerializeField]
		tk2dBaseSprite GlowSprite;

		[SerializeField]
		tk2dUIItem BrewButton;
		[SerializeField]
		tk2dBaseSprite BrewButtonBg;
		[SerializeField]
		TMPro.TextMeshPro BrewButtonLabel;

		[SerializeField]
		TMPro.TextMeshPro InvigorationQuantity;
		[SerializeField]
		TMPro.TextMeshPro MemoryQuantity;
		[SerializeField]
		TMPro.TextMeshPro WitQuantity;

		[SerializeField]
		tk2dSpriteCollectionData PotionSprites;
		[SerializeField]
		tk2dSpriteCollectionData PotionFXSprites;

		[SerializeField]
		GameObject PotionBrewFxPrefab;

		[SerializeField]
		Shader PotionEffectsShader;

		[SerializeField]
		PotionGlow PotionGlow;

		[SerializeField]
		GameObject ButtonGlowFX;

		/// <summary>
		/// Parent of PotionSprite; it is set to scale 0.65 at setup and bounced to 0.85 and back
		/// during brewing.
		/// </summary>
		private GameObject _potionParent;
		private PotionBrewingPopupUi.PotionInfo _potionInfo;
		private PotionBrewingIngredientUi[] _ingredientUis;
		private Action<Potion> _onBrewButtonPressed;

		private tk2dBaseSprite _animationSprite;
		private Renderer _animationSpriteRenderer;
		/// <summary>
		/// Per-instance material owned by this component and destroyed in OnDestroy; brewing drives
		/// its _FillAmount and _GlowColor.
		/// </summary>
		private Material _animationSpriteMaterial;

		private GameObject _potionBrewFx;
		private bool _descriptionShowing = false;

		private AudioClip _potionBrewedSound;

		private Coroutine _glowFadeCoroutine;
		/// <summary>
		/// Starts at the enum's default value; SetGlowEnabled acts only when a new state differs
		/// from this.
		/// </summary>
		private PotionGlow.State _glowState;

		private bool _buttonEnabled;

		/// <summary>
		/// Alphas captured when the description starts fading in, and put back by
		/// ResetDescriptionState.
		/// </summary>
		private float _potionOriginalA = 1;
		private float _descriptionOriginalA;
		private float _buttonOriginalA = 1;
		private float _infoButtonOriginalA = 1;
		/// <summary>
		/// Fill level the spring chases; each ingredient arrival adds 1/count, so 3 ingredients add
		/// about 0.333 each and reach about 1.0 together.
		/// </summary>
		private float _brewingAnimationFillTarget;
		private bool _brewButtonWasEnabled = true;

		const float _fadeInTime = 0.5f;
		const float _descriptionReadTime = 2;
		const float _fadeOutTime = 0.5f;
		/// <summary>
		/// Multiplied by the cross-fade value (0..1) to give the effects material's _GlowColor.
		/// </summary>
		private static readonly Color kGlowColor = new Color(214f / 255, 240f / 255, 1f);

		public Potion PotionDef
		{
			get { return _potionInfo._potion; }
		}

		/// <summary>
		/// The setter refreshes the UI at once, while Init writes the field directly and then calls
		/// UpdateUi itself.
		/// </summary>
		public bool ButtonEnabled
		{
			get { return _buttonEnabled; }
			set 
			{
				_buttonEnabled = value;
				UpdateUi();
			}
		}

        void OnDestroy()
        {
			BrewButton.OnClick -= HandleBrewButtonClicked;
			Destroy(_animationSpriteMaterial);
		}

        /// <summary>
        /// Each frame, if anything has swapped the renderer's shared material, the instance
        /// material is put back so the fill and glow parameters stay visible.
        /// </summary>
        private void Update()
        {
            if ((_animationSprite != null) && (_animationSpriteRenderer.sharedMaterial != _animationSpriteMaterial))
            {
				_animationSpriteRenderer.material = _animationSpriteMaterial;
			}
        }

        /// <summary>
        /// Later calls reuse the ingredient UIs built for the first potion, so
        /// _potionInfo._ingredients needs at least that many entries. The brewed sound is reloaded
        /// on every call.
        /// </summary>
        public void Init(PotionBrewingPopupUi.PotionInfo potionInfo, Action<Potion> onBrewButtonPressed)
		{
			_potionInfo = potionInfo;
			if (_ingredientUis == null)
			{
				InitialSetup(_potionInfo._potion);
			}

			// The brew particles stay hidden until BrewingAnimationCoroutine toggles them.
			_potionBrewFx.SetActive(false);
			// Update the ingredients
			for (int i = 0; i < _ingredientUis.Length; ++i)
			{
				_ingredientUis[i].Init(_potionInfo._ingredients[i], _potionInfo._known, PotionSprites);
			}
			_onBrewButtonPressed = onBrewButtonPressed;
			_buttonEnabled = true;

			// Restarts the glow fade with the current state; UpdateUi may then change the state
			// and restart it again.
			UpdateGlow();
			UpdateUi();

			_potionBrewedSound = Resources.Load("sfx_projectunicorn_brewing_potion") as AudioClip;
		}

		/// <summary>
		/// Raises the held count and refreshes the type-specific quantity label.
		/// </summary>
		public void Gain()
		{
			_potionInfo._count++;
			UpdateUi();
		}

		private void InitialSetup(Potion potion)
		{
			BrewButton.OnClick += HandleBrewButtonClicked;
			InfoShowButton.OnClick += HandleInfoButtonClicked;

			// Sized from this potion's ingredient count and never resized afterwards.
			_ingredientUis = new PotionBrewingIngredientUi[potion.Ingredients.Length];

			// Instantiate some ingredient ui to show underneath
			float ingredientStart = IngredientPrefab.transform.localPosition.x;
			float plusStart = PlusPrefab.transform.localPosition.x;

			var ingredientHolder = new GameObject("Ingredients");
			ingredientHolder.transform.SetParent(IngredientPrefab.transform.parent, false);
			// With a prefab x of 0, an offset of 1.5 and 3 ingredients, ingredients land at x 0,
			// 1.5 and 3, and two plus signs are placed, one after each ingredient except the last.
			for(int i = 0; i < _ingredientUis.Length; ++i)
			{
				_ingredientUis[i] = Instantiate(IngredientPrefab);
				_ingredientUis[i].transform.SetParent(ingredientHolder.transform);
				_ingredientUis[i].transform.localPosition = _ingredientUis[i].transform.localPosition.WithX(ingredientStart);

				// Instantiate a plus sign
				if (i < _ingredientUis.Length - 1)
				{
					tk2dBaseSprite plusSprite = Instantiate(PlusPrefab);
					plusSprite.transform.SetParent(ingredientHolder.transform);
					plusSprite.transform.localPosition = plusSprite.transform.localPosition.WithX(plusStart);
				}

				ingredientStart += IngredientOffset;
				plusStart += IngredientOffset;
			}

			// Hide the ingredient and plus prefabs
			IngredientPrefab.gameObject.SetActive(false);
			PlusPrefab.gameObject.SetActive(false);

			// Set the name, description etc
			PotionSprite.SetSprite(PotionSprites, _potionInfo._potion.SpriteID);
			_potionParent = PotionSprite.transform.parent.gameObject;
			// The base scale must match the value the brewing bounce returns to.
			_potionParent.transform.localScale = new Vector3(0.65f, 0.65f, 1f);
			PotionGlow.Init(_potionInfo._potion, PotionFXSprites);

			// With no "<SpriteID>_effects" sprite in the FX collection, _animationSprite and its
			// material stay null, and brewing fills and glows nothing.
			if (_animationSprite == null)
			{
				string animationSpriteName = _potionInfo._potion.SpriteID + "_effects";

				// not all potions have a FX animation so check first
				var effectDefinition = PotionFXSprites.GetSpriteDefinition(animationSpriteName);
				if (effectDefinition != null)
				{
					// A copy of the potion sprite is shifted 0.1 along -z and shows the effects
					// frame over the normal sprite.
					_animationSprite = Instantiate(PotionSprite);
					_animationSprite.name = "AnimationPotion";
					_animationSprite.gameObject.transform.SetParent(PotionSprite.transform.parent);
					_animationSprite.transform.position += Vector3.back * 0.1f;
					_animationSprite.SetSprite(PotionFXSprites, animationSpriteName);
					_animationSpriteRenderer = _animationSprite.GetComponent<Renderer>();
					if (_animationSpriteMaterial == null)
					{
						var currentSpriteDef = _animationSprite.GetCurrentSpriteDef();
						_animationSpriteMaterial = Instantiate(currentSpriteDef.material);
						_animationSpriteMaterial.shader = PotionEffectsShader;
						// The material starts with a black glow, so nothing glows until
						// CrossFadeToEffect raises it.
						_animationSpriteMaterial.SetColor("_GlowColor", Color.black);
						var region = SpriteUtils.CalculateSpriteRegion(currentSpriteDef);
						_animationSpriteMaterial.SetVector("_SpriteRegion", region);
						_animationSpriteMaterial.SetFloat("_Theta", 0.33f);
					}
				}
			}

			Localiser.ReassignMeshMaterial(PotionNameLabel);
			Localiser.ReassignMeshMaterial(PotionDescriptionLabel);
			PotionNameLabel.text = potion.Name;
			PotionDescriptionLabel.text = potion.Description;

			// The brew effect is parented to the potion sprite so that it follows it, and is
			// placed 0.1 along -z from it.
			_potionBrewFx = Instantiate(PotionBrewFxPrefab);
			_potionBrewFx.transform.SetParent(PotionSprite.transform);
			_potionBrewFx.transform.position = PotionSprite.transform.position + Vector3.back * 0.1f;
		}

		/// <summary>
		/// Only forwards the potion; a null callback makes a click do nothing beyond fading the
		/// settings icon.
		/// </summary>
		private void HandleBrewButtonClicked()
		{
			MainController.Instance.GetUserStatUI().FadeSettingsIcon(false);

			if (_onBrewButtonPressed != null)
				_onBrewButtonPressed(_potionInfo._potion);
		}

		/// <summary>
		/// The coroutine is started by name so that a second click can stop it by name, and then
		/// the alphas snap back at once.
		/// </summary>
		private void HandleInfoButtonClicked()
		{
			if (!_descriptionShowing)
			{
				StartCoroutine("ShowDescriptionOverTime");
			}
			else
			{
				StopCoroutine("ShowDescriptionOverTime");
				ResetDescriptionState();
			}
		}

		/// <summary>
		/// Fades the card down and the description up over 0.5s, holds for 2s, fades back, then
		/// resets. The brew button is disabled for the whole run.
		/// </summary>
		private IEnumerator ShowDescriptionOverTime()
		{
			_descriptionShowing = true;
			_brewButtonWasEnabled = BrewButton.enabled;
			BrewButton.enabled = false;

			// Do a tween down of the main ui and up of the description ui
			_descriptionOriginalA = 0;
			_potionOriginalA = PotionSprite.color.a;
			_buttonOriginalA = BrewButtonBg.color.a;
			_infoButtonOriginalA = InfoShowBG.color.a;

			float timer = 0;
			while (timer < _fadeInTime)
			{
				timer += Time.deltaTime;

				// Lerp the alpha values over time
				PotionNameLabel.color = PotionNameLabel.color.WithA(Mathf.Lerp(_potionOriginalA, 0.1f, timer / _fadeInTime));
				PotionDescriptionLabel.color = PotionDescriptionLabel.color.WithA(Mathf.Lerp(_descriptionOriginalA, 1, timer / _fadeInTime));
				PotionSprite.color = PotionSprite.color.WithA(Mathf.Lerp(_potionOriginalA, 0.1f, timer / _fadeInTime));
				GlowSprite.color = GlowSprite.color.WithA(Mathf.Lerp(_potionOriginalA, 0.1f, timer / _fadeInTime));
				BrewButtonBg.color = BrewButtonBg.color.WithA(Mathf.Lerp(_buttonOriginalA, 0.1f, timer / _fadeInTime));
				BrewButtonLabel.color = BrewButtonLabel.color.WithA(Mathf.Lerp(_buttonOriginalA, 0.1f, timer / _fadeInTime));
				InfoShowBG.color = InfoShowBG.color.WithA(Mathf.Lerp(_infoButtonOriginalA, 0.1f, timer / _fadeInTime));
				PotionGlow.SetGlowAlpha(Mathf.Lerp(_potionOriginalA, 0.1f, timer / _fadeInTime));

				yield return null;
			}

			yield return new WaitForSeconds(_descriptionReadTime);

			timer = 0;
			while (timer < _fadeOutTime)
			{
				timer += Time.deltaTime;

				// Lerp the alpha values over time
				PotionNameLabel.color = PotionNameLabel.color.WithA(Mathf.Lerp(0.1f, _potionOriginalA, timer / _fadeInTime));
				PotionDescriptionLabel.color = PotionDescriptionLabel.color.WithA(Mathf.Lerp(1, _descriptionOriginalA, timer / _fadeInTime));
				PotionSprite.color = PotionSprite.color.WithA(Mathf.Lerp(0.1f, _potionOriginalA, timer / _fadeInTime));
				GlowSprite.color = GlowSprite.color.WithA(Mathf.Lerp(0.1f, _potionOriginalA, timer / _fadeInTime));
				BrewButtonBg.color = BrewButtonBg.color.WithA(Mathf.Lerp(0.1f, _buttonOriginalA, timer / _fadeInTime));
				BrewButtonLabel.color = BrewButtonLabel.color.WithA(Mathf.Lerp(0.1f, _buttonOriginalA, timer / _fadeInTime));
				InfoShowBG.color = InfoShowBG.color.WithA(Mathf.Lerp(0.1f, _infoButtonOriginalA, timer / _fadeInTime));
				PotionGlow.SetGlowAlpha(Mathf.Lerp(0.1f, _potionOriginalA, timer / _fadeInTime));

				yield return null;
			}

			ResetDescriptionState();
		}

		/// <summary>
		/// Restores every saved alpha and the brew button's enabled flag, and clears
		/// _descriptionShowing, so a toggle can run again.
		/// </summary>
		private void ResetDescriptionState()
		{
			PotionNameLabel.color = PotionNameLabel.color.WithA(_potionOriginalA);
			PotionDescriptionLabel.color = PotionDescriptionLabel.color.WithA(_descriptionOriginalA);
			PotionSprite.color = PotionSprite.color.WithA(_potionOriginalA);
			GlowSprite.color = GlowSprite.color.WithA(_potionOriginalA);
			BrewButtonBg.color = BrewButtonBg.color.WithA(_buttonOriginalA);
			BrewButtonLabel.color = BrewButtonLabel.color.WithA(_buttonOriginalA);
			InfoShowBG.color = InfoShowBG.color.WithA(_infoButtonOriginalA);
			PotionGlow.SetGlowAlpha(_potionOriginalA);

			BrewButton.enabled = _brewButtonWasEnabled;
			_descriptionShowing = false;
		}

		/// <summary>
		/// For example, a known potion with the button enabled and quantities 2 and 0 gives
		/// lowestQuantity 0: the button stays clickable but sits at alpha 0.1 with no glow or
		/// button FX. With no ingredient UIs, lowestQuantity stays int.MaxValue.
		/// </summary>
		private void UpdateUi()
		{
			// Determine what the lowest ingredient quantity is
			int lowestQuantity = int.MaxValue;
			for (int i = 0; _ingredientUis != null && i < _ingredientUis.Length; ++i)
			{
				var ingredient = _ingredientUis[i];
				lowestQuantity = Math.Min(ingredient.Quantity, lowestQuantity);
			}

			bool canBrew = _potionInfo._known && _buttonEnabled;
			bool ingredientsAvailable = lowestQuantity > 0 && _buttonEnabled;
			// Get is offered only for unknown potions once the user has reached the unlock level.
			bool canGet = !_potionInfo._known && MainController.Instance.User.AtLevelRequiredForPotionUnlock(_potionInfo._potion.Id);

			BrewButton.enabled = canBrew || canGet;

			SetGlowEnabled(canBrew && ingredientsAvailable ? PotionGlow.State.Active : PotionGlow.State.None);

			// Unknown potions are drawn half transparent.
			float potionAlpha = _potionInfo._known ? 1 : 0.5f;
			PotionSprite.color = PotionSprite.color.WithA(potionAlpha);

			float buttonAlpha = (canBrew && ingredientsAvailable || canGet ? 1: 0.1f);
			BrewButtonLabel.color = BrewButtonLabel.color.WithA(buttonAlpha);
			BrewButtonBg.color = BrewButtonBg.color.WithA(buttonAlpha);

			ButtonGlowFX.SetActive(canBrew && ingredientsAvailable || canGet);
			if (canGet)
			{
				Localiser.LocaliseMesh(BrewButtonLabel, "potion_brewing_get_button");
			}
			else
			{
				Localiser.LocaliseMesh(BrewButtonLabel, "potion_brewing_brew_button");
			}

			Localiser.ReassignMeshMaterial(PotionDescriptionLabel);
			if (_potionInfo._known)
			{
				// Simply update it to whatever the description of the potion is
				PotionDescriptionLabel.text = _potionInfo._potion.Description;
			}
			else if (canGet)
			{
				PotionDescriptionLabel.text = Localiser.Localise("potion_brewing_upgrade_available");
			}
			else
			{
				PotionDescriptionLabel.text = Localiser.Localise("potion_brewing_upgrade_available_at_level", new string[] {
						MainController.Instance.User.GetLevelRequiredForPotionUnlock(_potionInfo._potion.Id).ToString()
					});
			}
			// The description is kept invisible here and is only revealed by the info-button fade.
			PotionDescriptionLabel.color = PotionDescriptionLabel.color.WithA(0);

			// The count goes to one of three labels by potion type; other types update no label.
			switch (_potionInfo._potion.TypeSettings.Type)
			{
				case Potion.Types.FreezeTime:
					WitQuantity.text = _potionInfo._count.ToString();
					break;
				case Potion.Types.MaxOutMultiplier:
					MemoryQuantity.text = _potionInfo._count.ToString();
					break;
				case Potion.Types.MaxOutHints:
					InvigorationQuantity.text = _potionInfo._count.ToString();
					break;
			}
		}

		/// <summary>
		/// This check keeps a glow fade from restarting when the state is unchanged.
		/// </summary>
		private void SetGlowEnabled(PotionGlow.State state)
		{
			if (_glowState != state)
			{
				_glowState = state;
				UpdateGlow();
			}
		}

		private void UpdateGlow()
		{
			if (_glowFadeCoroutine != null)
			{
				StopCoroutine(_glowFadeCoroutine);
			}

			// A speed of ±2 alpha per second gives a full fade in 0.5s.
			float direction = _glowState == PotionGlow.State.Active ? 2.0f : -2.0f;
			_glowFadeCoroutine = StartCoroutine(FadeGlowCoroutine(direction));

			PotionGlow.SetState(_glowState);
		}

		/// <summary>
		/// Starts from the current alpha, so an interrupted fade carries on from where it stopped.
		/// At speed 2 and 60fps the alpha moves about 0.033 per frame. The loop stops once the raw
		/// value leaves 0..1, with the alpha clamped to the end value.
		/// </summary>
		private IEnumerator FadeGlowCoroutine(float speed)
		{
			float currentValue = GlowSprite.color.a;

			while (true)
			{
				currentValue += speed * Time.deltaTime;
				float alpha = Mathf.Clamp01(currentValue);
				GlowSprite.color = GlowSprite.color.WithA(alpha);

				if (currentValue < 0 || currentValue > 1)
				{
					break;
				}

				yield return null;
			}
		}

		/// <summary>
		/// onComplete fires only after the whole sequence, including the second cross-fade.
		/// </summary>
		public void StartBrewingAnimation(Action onComplete)
		{
			StartCoroutine(BrewingAnimationCoroutine(onComplete));
		}

		private IEnumerator BrewingAnimationCoroutine(Action onComplete)
		{
			SetGlowEnabled(PotionGlow.State.None);

			// Start filling the potion and fade in the glowy effect

			_brewingAnimationFillTarget = 0;
			bool potionIsFull = false;
			// The fill runs in parallel and is polled through potionIsFull.
			StartCoroutine(StartPotionFillAnimation(() =>
			{
				potionIsFull = true;
			}));

			// Over 0.5s the effect glow rises while the potion sprite alpha falls to 0.
			yield return StartCoroutine(CrossFadeToEffect(0, 1.0f, 0.5f));

			// Tween the ingredients to the pot and remove them
			int ingredientCount = _ingredientUis.Length;
			// With 4 ingredients each arrival raises the fill target by 0.25.
			float ingredientDelta = 1.0f / ingredientCount;
			// The gaps between ingredient launches shrink by 10% each time: 0.3s, 0.27s, 0.243s
			// and so on.
			float ingredientDelay = 0.3f;

			for (int i = 0; i < ingredientCount; ++i)
			{
				_ingredientUis[i].AnimateToPotion(PotionSprite.transform.position, () =>
				{
					_brewingAnimationFillTarget += ingredientDelta;
				});

				yield return new WaitForSeconds(ingredientDelay);
				ingredientDelay *= 0.9f;
			}

			// Make sure we're done filling the potion
			while(!potionIsFull)
			{
				yield return null;
			}

			// Do some tricky stuff for the particles
			_potionBrewFx.gameObject.SetActive(false);
			_potionBrewFx.gameObject.SetActive(true);
			PlaySoundIfLoaded(_potionBrewedSound);

			// Hit the potion up and down a bit

			Vector3 scaleMax = new Vector3(0.85f, 0.85f, 1f);

			// The bounce goes 0.65 to 0.85 and back over 0.8s in total and is not waited on.
			LeanTween.scale(_potionParent, scaleMax, 0.4f).setEase(LeanTweenType.easeInOutSine).setOnComplete(() =>
			{
				LeanTween.scale(_potionParent, new Vector3(0.65f, 0.65f, 1f), 0.4f).setEase(LeanTweenType.easeInOutSine);
			});

			// The glow fades out and the potion sprite alpha returns to 1.
			yield return StartCoroutine(CrossFadeToEffect(1.0f, 0, 0.5f));

			if (onComplete != null)
			{
				onComplete();
			}
		}

		/// <summary>
		/// A LeanTween value drives both the glow (kGlowColor times the value) and the potion
		/// sprite alpha (1 minus the value); at 0.5 both are half. The coroutine yields until the
		/// tween completes.
		/// </summary>
		private IEnumerator CrossFadeToEffect(float from, float to, float time)
		{
			bool fadeComplete = false;
			LeanTween.value(gameObject, from, to, time).setOnUpdate((float value) =>
			{
				if (_animationSpriteMaterial != null)
				{
					_animationSpriteMaterial.SetColor("_GlowColor", kGlowColor * value);
				}
				PotionSprite.color = PotionSprite.color.WithA(1 - value);
			}).setOnComplete(() => {
				fadeComplete = true;
			});

			while (!fadeComplete)
			{
				yield return null;
			}
		}

		/// <summary>
		/// The critically damped spring reads the shared target every frame, so ingredient arrivals
		/// raise it during the loop. It also resets the target to 0 and reports completion once
		/// Current reaches 0.95.
		/// </summary>
		private IEnumerator StartPotionFillAnimation(Action onComplete)
		{
			CriticallyDampedSpringFloat spring = new CriticallyDampedSpringFloat();
			_brewingAnimationFillTarget = spring.Target = spring.Current = 0;
			spring.SmoothTime = 0.2f;

			while (spring.Current < 0.95f)
			{
				spring.Target = _brewingAnimationFillTarget;
				spring.Update(Time.deltaTime);
				if (_animationSpriteMaterial != null)
				{
					_animationSpriteMaterial.SetFloat("_FillAmount", spring.Current);
				}
				yield return null;
			}

			onComplete();
		}

		/// <summary>
		/// Requires Init to have built _ingredientUis.
		/// </summary>
		public void GhostPotionAndIngredients()
		{
			PotionSprite.color = PotionSprite.color.WithA(0.3f);
			SetGlowEnabled(PotionGlow.State.Inactive);

			// Update the ingredients
			for (int i = 0; i < _ingredientUis.Length; ++i)
			{
				_ingredientUis[i].GhostIngredientAppearance();
			}
		}

		public void UnGhostPotionAndIngredients()
		{
			PotionSprite.color = PotionSprite.color.WithA(1);
			// Forces Active whatever the brew state, so a later UpdateUi may change it again.
			SetGlowEnabled(PotionGlow.State.Active);

			// Update the ingredients
			for (int i = 0; i < _ingredientUis.Length; ++i)
			{
				_ingredientUis[i].UnGhostIngredientAppearance();
			}
		}

		/** This really is just a flip to a potion, do this when you don't want to do the whole animation gubbins and it'll do the job quickly  */
		public void RefreshPotionAppearance(PotionBrewingPopupUi.PotionInfo newPotionInfo)
		{
			_potionInfo = newPotionInfo;

			// Before Init there are no ingredient UIs, so only UpdateUi runs.
			if(_ingredientUis != null)
			{
				// Update the ingredients
				for (int i = 0; i < _ingredientUis.Length; ++i)
				{
					_ingredientUis[i].Init(_potionInfo._ingredients[i], _potionInfo._known, PotionSprites);
				}
			}

			UpdateUi();
		}

		/// <summary>
		/// Plays nothing when Resources.Load found no clip.
		/// </summary>
		void PlaySoundIfLoaded(AudioClip clip)
		{
			if (clip != null)
			{
				AudioLib.Instance.PlayOneShotSFX(clip);
			}
		}
	}
}
