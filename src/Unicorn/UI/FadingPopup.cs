using System;
using UnityEngine;

namespace Unicorn.UI {
	/// <summary>
	/// Popup whose sprites and texts fade in and out together, over an abstract background that
	/// fades to _abstractBGTargetAlpha.
	/// </summary>
	public class FadingPopup : MonoBehaviour {
		private const float kFadeTime = 0.3f;
		private const float kBackgroundDepth = 2f;

		protected float _abstractBGTargetAlpha = 1f;

		private AlphaFader _fader;
		private float _fraction = 1f;
		private AbstractBackground _background;

		/// <summary>
		/// Records each sprite's and text's own alpha, which a full fade-in returns to.
		/// </summary>
		protected void SetDefaultAlphaRanges() {
			_fader = gameObject.AddComponent<AlphaFader>();
			_fader.Add(gameObject);
		}

		protected void SetAlphaToZero() {
			SetFraction(0f);
		}

		protected void StartFadeIn() {
			if (_background == null) {
				_background = MainController.Instance.BackgroundController.CreateInstanceOfAbstractBackground(transform.position.z + kBackgroundDepth);
			}
			_background.FadeInAbstractBackground(kFadeTime, null, _abstractBGTargetAlpha);
			FadeTo(1f, null);
		}

		/// <summary>
		/// The background is destroyed once faded out; onComplete runs when the popup is invisible.
		/// </summary>
		protected void StartFadeOut(Action onComplete) {
			AbstractBackground background = _background;
			_background = null;
			if (background != null) {
				background.FadeOutAbstractBackground(kFadeTime, () => Destroy(background.gameObject));
			}
			FadeTo(0f, onComplete);
		}

		private void FadeTo(float fraction, Action onComplete) {
			LeanTween.cancel(gameObject);
			LeanTween.value(gameObject, _fraction, fraction, kFadeTime).setOnUpdate(SetFraction).setOnComplete(() => {
				SetFraction(fraction);
				if (onComplete != null) {
					onComplete();
				}
			});
		}

		private void SetFraction(float fraction) {
			_fraction = fraction;
			_fader.SetAlpha(fraction);
		}
	}
}
