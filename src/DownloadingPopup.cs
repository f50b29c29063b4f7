/*
 * Shows a download status popup over a background that it creates and fades in behind itself. Init
 * must run first: it builds the background, fills the texts, hooks the confirm button, hides that
 * button and starts in the spinner state. Later calls update the message, label, icons and button
 * as the download goes on. Pressing confirm may fade out and destroy the background and popup,
 * then runs the caller's callback.
 */
using System;
using Rennelor;
using UnityEngine;

public class DownloadingPopup : MonoBehaviour
{
	/// <summary>
	/// Seconds used for both the background fade in and the fade out.
	/// </summary>
	private const float _fadeTime = 0.8f;

	[SerializeField]
	private TMPro.TextMeshPro Title;

	[SerializeField]
	private TMPro.TextMeshPro Message;

	[SerializeField]
	private tk2dUIItem SingleConfirm;

	[SerializeField]
	private TMPro.TextMeshPro SingleConfirmLabel;

	[SerializeField]
	private GameObject RefreshIcon;

	[SerializeField]
	private GameObject SpinnerIcon;

	[SerializeField]
	private GameObject Spinner;

	[SerializeField]
	private GameObject ErrorIcon;

	private AbstractBackground _abstractBackground;

	private Action _onConfirm;

	private bool _destroyOnConfirm;

	/// <summary>
	/// Each call to Init creates a new background and adds another OnClick handler.
	/// </summary>
	public void Init(string title, string message, string confirmLabel, Action onConfirm)
	{
		InstantiateBG();

		Localisation.Localiser.ReassignMeshMaterial(Title);
		Localisation.Localiser.ReassignMeshMaterial(Message);
		Localisation.Localiser.ReassignMeshMaterial(SingleConfirmLabel);

		Title.text = title;
		Message.text = message;
		SingleConfirmLabel.text = confirmLabel;

		_onConfirm = onConfirm;
		SingleConfirm.OnClick += OnConfirmButtonPressed;

		SingleConfirm.gameObject.SetActive(false);

		SetIcon(false, true);

		// Init resets this to true, so SetDestroyOnConfirm(false) only takes effect when called
		// after Init.
		_destroyOnConfirm = true;
	}

	private void InstantiateBG()
	{
		_abstractBackground = MainController.Instance.BackgroundController.CreateInstanceOfAbstractBackground(0f);
		// Keeps the background's x and y but places it 3 units further along z than the popup.
		_abstractBackground.transform.position = new Vector3(_abstractBackground.transform.position.x, _abstractBackground.transform.position.y, gameObject.transform.position.z + 3f);
		_abstractBackground.FadeInAbstractBackground(_fadeTime, null, 1f);
	}

	public void SetMessage(string messageText)
	{
		Localisation.Localiser.ReassignMeshMaterial(Message);
		Message.text = messageText;
	}

	public void SetDestroyOnConfirm(bool value)
	{
		_destroyOnConfirm = value;
	}

	public void SetSingleConfirmLabel(string text)
	{
		Localisation.Localiser.ReassignMeshMaterial(SingleConfirmLabel);
		SingleConfirmLabel.text = text;
	}

	/// <summary>
	/// The button stays hidden after Init until this is called with isActive true.
	/// </summary>
	public void SetSingleConfirmButtonActive(bool isActive, bool isRefreshActive = false)
	{
		SingleConfirm.gameObject.SetActive(isActive);
		RefreshIcon.SetActive(isRefreshActive);
	}

	public void SetIcon(bool error, bool spinner)
	{
		// An error shows only ErrorIcon. Otherwise SpinnerIcon shows and Spinner follows the flag,
		// so SetIcon(false, false) shows SpinnerIcon alone.
		SpinnerIcon.SetActive(!error);
		Spinner.SetActive(!error && spinner);
		ErrorIcon.SetActive(error);
	}

	private void OnConfirmButtonPressed()
	{
		if (_destroyOnConfirm)
		{
			// Destruction waits for the fade to finish, while the callback below runs at once,
			// before the popup is gone.
			_abstractBackground.FadeOutAbstractBackground(_fadeTime, delegate
			{
				Destroy(_abstractBackground.gameObject);
				Destroy(gameObject);
			}, 0f);
		}

		if (_onConfirm != null)
		{
			_onConfirm();
		}
	}
}
