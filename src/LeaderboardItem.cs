/*
 * Fills one leaderboard row with rank, name, score and icon, plus an optional downloaded portrait
 * and a button that opens a friend's profile. The partner overload delegates to the plain Init,
 * then decides whether the row is clickable. Update polls the WWW download that Init started and
 * applies the texture when it is done.
 */
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;
using Unicorn;
using Localisation;
using TMPro;
using Rennelor;

class LeaderboardItem : MonoBehaviour
{
    [SerializeField] TextMeshPro TextPlace;
    [SerializeField] TextMeshPro TextName;
    [SerializeField] TextMeshPro TextScore;
    [SerializeField] tk2dBaseSprite Icon;
    [SerializeField] tk2dBaseSprite IconGold;
    [SerializeField] tk2dBaseSprite IconSilver;
    [SerializeField] tk2dBaseSprite IconBronze;
    [SerializeField] Renderer RendererIconSocial;

    [SerializeField] tk2dUIItem Button;
    [SerializeField] bool Dark = false;
    FacebookFriend _friendData = null;
    /// <summary>
    /// Scene entry stored in session state on click, so the profile screen can return to it.
    /// </summary>
    HiddenObjectSceneEntry? _entryToReturnTo = null;
    
    WWW _wwwTexture = null;
    
    public void Init(IPartner partner, int place, int score, HiddenObjectSceneEntry? entry)
    {
        // The plain Init clears _entryToReturnTo at its end, so the entry must be assigned after
        // this call.
        Init(place, partner.GetName(), score, partner.GetBakedPortrait(), partner.GetWebPortrait());

        _entryToReturnTo = entry;
        // Rows become clickable only once the tutorial case is complete, and only for Facebook
        // friends.
        if (MainController.Instance.User.IsTutorialCaseComplete()
                && partner is FacebookFriend)
        {
            _friendData = partner as FacebookFriend;
            SetButtonEnabled(true);
        }
        else
        {
            SetButtonEnabled(false);
        }
    }

    public void Init(int place, string name, int score, string icon, string iconRendererFile)
    {
        SetButtonEnabled(false);

        //All icons same place
        IconSilver.transform.localPosition = IconGold.transform.localPosition;
        IconBronze.transform.localPosition = IconGold.transform.localPosition;

        //Show icons, if set
        IconGold.gameObject.SetActive(place == 1);
        // Places 1–3 show a medal and places from 4 upward show the number. A place of 0 or below
        // shows neither.
        IconSilver.gameObject.SetActive(place == 2);
        IconBronze.gameObject.SetActive(place == 3);
        TextPlace.gameObject.SetActive(place >= 4);

        //Texts
        TextPlace.text = string.Format("{0:n0}", place);
        TextName.ReassignMeshMaterial();
        TextName.text = name;
        TextName.fontStyle = FontStyles.Bold | FontStyles.UpperCase;
        // The score uses group separators of the current locale, e.g. 12345 reads 12,345 under an
        // English culture.
        TextScore.text = score.ToString ("N0", Localisation.Locale.Culture);

        //Icon
        if (icon != null)
        {
            Icon.gameObject.SetActive(true);
            
            //Dark variant for popups
            if (Dark)
            {
                // Only these four default icons get the _dark suffix for dark popups; other names
                // are used unchanged.
                if (icon == "wizard_png" || icon == "witch_png" || icon == "neutral_png" || icon == "ministry_png")
                {
                    icon += "_dark";
                }
            }

            //Set
            Icon.SetSprite(icon);
            Icon.scale = Vector3.one;
        }
        else
        {
            Icon.gameObject.SetActive(false);
        }

        if (RendererIconSocial != null)
        {
            if (iconRendererFile != null)
            {
                RendererIconSocial.gameObject.SetActive(false);
                // An unfinished earlier download is disposed, so its texture cannot land on a row
                // that has been re-initialised.
                if (_wwwTexture != null)
                {
                    _wwwTexture.Dispose();
                }
                _wwwTexture = new WWW (iconRendererFile);
            }
            else if (Icon != null)
            {
                // With no portrait URL, the social renderer is hidden only while the sprite icon
                // is shown. Otherwise it keeps its current state.
                if (Icon.gameObject.activeInHierarchy)
                {
                    RendererIconSocial.gameObject.SetActive(false);
                }
            }
            else
            {
                RendererIconSocial.gameObject.SetActive(false);
            }
        }

        _entryToReturnTo = null;
    }
    void Update()
    {
        if (_wwwTexture != null && _wwwTexture.isDone)
        {
            Texture2D texture = _wwwTexture.texture;
            // Textures exactly 8 pixels wide are not applied, and the renderer stays hidden.
            if (texture.width != 8)
            {
                RendererIconSocial.material.mainTexture = texture;
                RendererIconSocial.gameObject.SetActive(true);
            }
            _wwwTexture.Dispose();
            _wwwTexture = null;
        }
    }
    
    private void SetButtonEnabled(bool isEnabled)
    {
        if (Button != null)
        {
            Button.enabled = isEnabled;
      
            // The collider is toggled too, so a disabled row also stops catching touches.
            var boxCollider = Button.GetComponent<BoxCollider>();
            if (boxCollider)
            {
                boxCollider.enabled = isEnabled;
            }

            if (isEnabled)
            {
                // Removing before adding keeps a single subscription however often the row is
                // enabled. Disabling leaves the handler attached but turns the item and its
                // collider off.
                Button.OnClick -= OnFacebookFriendClicked;
                Button.OnClick += OnFacebookFriendClicked;
            }
        }
    }

    private void OnFacebookFriendClicked()
    {
        if (_friendData != null)
        {
            SessionState.Instance.FacebookFriendForProfile = _friendData;

            // ScenePopupToReturnTo is set only when an entry exists; otherwise its previous value
            // stays.
            if (_entryToReturnTo != null)
            {
                SessionState.Instance.ScenePopupToReturnTo = _entryToReturnTo;
            }

            SceneManager.LoadScene (SceneManager.SceneName.ProfileDisplay);
        }
    }
}
