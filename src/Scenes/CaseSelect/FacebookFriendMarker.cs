using UnityEngine;

namespace Scenes.CaseSelect
{
	/// <summary>
	/// A friend's portrait pinned to a case button; its portrait shows once the web image loads.
	/// </summary>
	public class FacebookFriendMarker : MonoBehaviour
	{
		// An image this wide is the engine's failed-download texture.
		private const int kErrorTextureWidth = 8;

		[SerializeField] public tk2dUIItem Button;
		[SerializeField] private Renderer Portrait;

		private WWW _portraitRequest;

		public void Init(string webPortraitUrl)
		{
			Portrait.gameObject.SetActive(false);
			_portraitRequest = string.IsNullOrEmpty(webPortraitUrl) ? null : new WWW(webPortraitUrl);
		}

		private void Update()
		{
			if (_portraitRequest != null && _portraitRequest.isDone)
			{
				Texture2D texture = _portraitRequest.texture;
				if (texture.width != kErrorTextureWidth)
				{
					Portrait.material.mainTexture = texture;
					Portrait.gameObject.SetActive(true);
				}
				_portraitRequest = null;
			}
		}
	}
}
