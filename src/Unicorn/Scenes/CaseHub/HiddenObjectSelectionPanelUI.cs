/*
 * Sets up the panel from an entry each time Init is called, and on a press hands the stored entry
 * to the latest callback. A locked entry hides the completion and score and also suppresses the
 * new badge and its sound.
 */
using System;
using TMPro;
using UnityEngine;

namespace Unicorn.Scenes.CaseHub
{
	/// <summary>
	/// One panel of the scene grid: the scene's thumbnail, dimmed with a lock when locked, a badge
	/// when new, its completion and best score; a press hands the entry back.
	/// </summary>
	public class HiddenObjectSelectionPanelUI : MonoBehaviour
	{
		private const float kLockedAlpha = 0.4f;

		[SerializeField] tk2dUIItem Button;
		[SerializeField] tk2dSprite Thumbnail;
		[SerializeField] GameObject LockedNode;
		[SerializeField] GameObject NewNode;
		[SerializeField] TextMeshPro CompletionText;
		[SerializeField] TextMeshPro HighScoreText;

		private HiddenObjectSceneEntry _entry;
		private Action<HiddenObjectSceneEntry> _onSelected;

		public void Init(HiddenObjectSceneEntry entry, Action<HiddenObjectSceneEntry> onSelected, tk2dSpriteCollectionData thumbnailSprites, AudioClip newSceneSound)
		{
			_entry = entry;
			_onSelected = onSelected;

			bool locked = entry.IsSet(HiddenObjectSceneEntry.Flag.Locked);
			CMS.HiddenObjectSceneDefinition scene = entry.SceneDefinition;
			Thumbnail.gameObject.SetActive(scene != null);
			if (scene != null)
			{
				Thumbnail.SetSprite(thumbnailSprites, scene.Id);
				// The alpha is set on every Init, so a reused panel returns to fully opaque once
				// its scene is no longer locked.
				Thumbnail.color = new Color(1f, 1f, 1f, locked ? kLockedAlpha : 1f);
			}
			LockedNode.SetActive(locked);

			bool isNew = !locked && entry.IsSet(HiddenObjectSceneEntry.Flag.IsNew);
			NewNode.SetActive(isNew);
			if (isNew && newSceneSound != null)
			{
				AudioLib.Instance.PlayOneShotSFX(newSceneSound);
			}

			CompletionText.gameObject.SetActive(!locked);
			// Completion is a fraction from 0 to 1 shown as a floored percentage, so 0.999 shows
			// 99%.
			CompletionText.text = Mathf.FloorToInt(entry.Completion * 100f) + "%";
			// A negative high score, such as -1, hides the score text, while a score of zero still
			// shows. The text itself is set either way.
			HighScoreText.gameObject.SetActive(!locked && entry.HighScore >= 0);
			// The score is written with digit grouping from the locale's culture, for example
			// 12,345 in English.
			HighScoreText.text = entry.HighScore.ToString("N0", Localisation.Locale.Culture);

			// Removing the handler before adding it keeps exactly one handler when Init is called
			// again on the same panel.
			Button.OnClick -= OnPressed;
			Button.OnClick += OnPressed;
		}

		private void OnPressed()
		{
			_onSelected(_entry);
		}
	}
}
