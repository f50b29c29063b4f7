using UnityEngine;

namespace Scenes.CaseSelect
{
    /// <summary>
    /// A friend's portrait pinned to a case button; its portrait shows once the web image loads.
    /// </summary>
    public class FacebookFriendMarker : MonoBehaviour
    {
        [SerializeField] public tk2dUIItem Button;
        [SerializeField] Renderer Portrait;

        private WWW _portraitRequest;

        public void Init(string webPortraitUrl)
        {
            Portrait.gameObject.SetActive(false);
            _portraitRequest = string.IsNullOrEmpty(webPortraitUrl) ? null : new WWW(webPortraitUrl);
        }

        private void Update()
        {
            if (_portraitRequest != null && FacebookManager.ShowPictureWhenLoaded(_portraitRequest, Portrait))
            {
                _portraitRequest = null;
            }
        }
    }
}
