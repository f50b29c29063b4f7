using Rennelor.Tools.Extensions;
using UnityEngine;

public class PageMarker : MonoBehaviour
{
	[SerializeField] private tk2dSprite ActivePageIcon = null;

	private void Awake()
	{
	}

	/// <summary>
	/// Activating fades from transparent to opaque over 0.3 s. Deactivating stops that fade and
	/// hides the icon at once.
	/// </summary>
	public void SetActivePage(bool active)
	{
		float newAlpha = active ? 1f : 0f;
		float oldAlpha = active ? 0f : 1f;

		if (active)
		{
			SetAlpha(oldAlpha);

			LeanTween.value(gameObject , oldAlpha , newAlpha , 0.3f).setOnUpdate(SetAlpha);
		}
		else
		{
			LeanTween.cancel(gameObject);
			SetAlpha(newAlpha);
		}
	}

	private void SetAlpha(float alpha)
	{
		ActivePageIcon.color = ActivePageIcon.color.WithA(alpha);
	}
}
