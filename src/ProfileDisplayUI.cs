/*
 * Fills a profile panel's text fields from strings the caller has already formatted, attaches the
 * caller's click callbacks to its tk2d buttons, and shows either a logged-in block or a login
 * button. InitForFriend first disables the mailbox and trophy buttons and hides both badges. It
 * then reuses Init with login forced on and only a back callback, and afterwards writes the
 * friend's name into the logged-in label. SetFacebookStatus starts a picture download, and Update
 * polls it each frame, applies the texture and releases the request. UpdateMailboxIndicator
 * recounts messages and shows or hides the count badge.
 */
using System;
using Localisation;
using TMPro;
using UnityEngine;

public class ProfileDisplayUI : MonoBehaviour 
{
    [SerializeField]
    private TextMeshPro PlayerNameText;
    [SerializeField]
    private TextMeshPro PlayerLevelText;
    [SerializeField]
    private TextMeshPro BeastsEncounteredText;
    [SerializeField]
    private TextMeshPro ObjectsFoundText;
    [SerializeField]
    private TextMeshPro HighScoreNumberText;
    [SerializeField]
    private TextMeshPro HighScoreSceneText;
    [SerializeField]
    private TextMeshPro BeastQuestCompletedBronzeText;
    [SerializeField]
    private TextMeshPro BeastQuestCompletedSilverText;
    [SerializeField]
    private TextMeshPro BeastQuestCompletedGoldText;
    [SerializeField]
    private tk2dUIItem BackButton;
    [SerializeField]
    private tk2dUIItem MailBoxButton; 
    [SerializeField]
    private tk2dSprite MailBoxImage;
    [SerializeField]
    private tk2dUIItem TrophyButton;
    [SerializeField]
    private tk2dSprite TrophyImage;
    [SerializeField]
    private TextMeshPro MessageCountText; 
    [SerializeField]
    private GameObject MessageCountGO;
    [SerializeField]
    private TextMeshPro TrophyCountText; 
    [SerializeField]
    private GameObject TrophyCountGO;
    [SerializeField]
    private GameObject FacebookLoggedIn;
    [SerializeField]
    private TextMeshPro FacebookLoggedInText;
    [SerializeField]
    private tk2dUIItem FacebookLoginButton;
    [SerializeField]
    private Renderer FacebookPicture;
 
    /// <summary>
    /// Pending picture request: set by SetFacebookStatus and cleared by Update once it finishes.
    /// </summary>
    private WWW _www;

    // Public Methods ----------------------------------------------------------------------------|

    public void Init(string playerName, string playerLevel, string beastsEncountered, string objectsFound, string highScoreNumber, string highScoreScene, string beastQuestCompletedBronze, string beastQuestCompletedSilver, string beastQuestCompletedGold, bool isLoggedIn, string facebookImage, System.Action onBack, System.Action onShowMailbox, System.Action onShowTrophies, System.Action onClickFacebookLogin)
    {
        Localiser.ReassignMeshMaterial(PlayerNameText);
        Localiser.ReassignMeshMaterial(HighScoreSceneText);

        PlayerNameText.text = playerName;
        PlayerLevelText.text = playerLevel;
        BeastsEncounteredText.text = beastsEncountered;
        ObjectsFoundText.text = objectsFound;
        HighScoreNumberText.text = highScoreNumber; 
        HighScoreSceneText.text = highScoreScene;
        BeastQuestCompletedBronzeText.text = beastQuestCompletedBronze;
        BeastQuestCompletedSilverText.text = beastQuestCompletedSilver;
        BeastQuestCompletedGoldText.text = beastQuestCompletedGold;

        // Null callbacks are skipped, so any button whose callback is null gets no click handler.
        if (onBack != null)
        {
            BackButton.OnClick += onBack;
        }

        if(onShowMailbox != null)
        {
            MailBoxButton.OnClick += onShowMailbox;
        }

        if(onShowTrophies != null)
        {
            TrophyButton.OnClick += onShowTrophies;
        }

        if (onClickFacebookLogin != null)
        {
            FacebookLoginButton.OnClick += onClickFacebookLogin;
        }

        // Runs after the texts are set; for friends isLoggedIn is always true, so their portrait
        // download starts here.
        SetFacebookStatus(isLoggedIn, facebookImage);

        // A friend's profile passes no mailbox callback and keeps the badge InitForFriend hid.
        if (onShowMailbox != null)
        {
            UpdateMailboxIndicator();
        }
        // The trophy badge is hidden on every call, whatever the callbacks.
        TrophyCountGO.SetActive(false);
    }

    public void InitForFriend(string friendName, string friendLevel, string beastsEncountered, string objectsFound, string highScoreNumber, string highScoreScene, string beastQuestCompletedBronze, string beastQuestCompletedSilver, string beastQuestCompletedGold, string facebookImage, System.Action onBack)
    {
        MessageCountGO.SetActive(false);
        TrophyCountGO.SetActive(false);
        DisableButtonAndGreyOutImage(ref TrophyButton, ref TrophyImage);
        DisableButtonAndGreyOutImage(ref MailBoxButton, ref MailBoxImage);

        // Runs after the buttons are disabled; the three null callbacks leave the mailbox, trophy
        // and login buttons unwired.
        Init(friendName, friendLevel, beastsEncountered, objectsFound, highScoreNumber, highScoreScene, beastQuestCompletedBronze, beastQuestCompletedSilver, beastQuestCompletedGold, true, facebookImage, onBack, null, null, null);

        // Comes after Init, so the friend's name replaces whatever the logged-in label held.
        Localiser.ReassignMeshMaterial(FacebookLoggedInText);
        FacebookLoggedInText.text = friendName;
    }

    /// <summary>
    /// Stops the item from reacting by disabling the tk2d item and, if present, its BoxCollider,
    /// then dims the image.
    /// </summary>
    private void DisableButtonAndGreyOutImage(ref tk2dUIItem button, ref tk2dSprite image)
    {
        button.enabled = false;

        BoxCollider boxCollider = button.gameObject.GetComponent<BoxCollider>();
        if (boxCollider != null)
        {
            boxCollider.enabled = false;
        }

        Color color = image.color;
        // Alpha is set to exactly 0.5 rather than scaled, so repeated calls give the same result.
        image.color = new Color(color.r, color.g, color.b, 0.5f);
    }

    /// <summary>
    /// The logged-in block and the login button are always toggled to opposite states. A download
    /// starts only when logged in; when logged out, any pending request is left as it is.
    /// </summary>
    public void SetFacebookStatus(bool isLoggedIn, string facebookImage)
    {
        FacebookLoggedIn.SetActive(isLoggedIn);
        FacebookLoginButton.gameObject.SetActive(!isLoggedIn);

        if (isLoggedIn)
        {
            if (_www != null)
            {
                // Releasing the earlier request means only the picture from the latest call can
                // reach Update.
                _www.Dispose();
            }
            _www = new WWW(facebookImage);
        }
    }

    /// <summary>
    /// Once the request finishes, its texture is read, and then the request is disposed and nulled
    /// so it is handled only once.
    /// </summary>
    void Update()
    {
        if (_www != null && _www.isDone)
        {
            Texture2D texture = _www.texture;
            // The texture is applied only when its width is not 8; otherwise the picture keeps its
            // current texture.
            if (texture.width != 8)
            {
                // Renderer.material gives this renderer its own material instance, so other
                // objects sharing the material are unaffected.
                FacebookPicture.material.mainTexture = texture;
            }

            _www.Dispose();
            _www = null;
        }
    }

    /// <summary>
    /// Expiration handling runs before the count, so the badge reflects its result; counts of zero
    /// or less hide the badge.
    /// </summary>
    public void UpdateMailboxIndicator()
    {
        Unicorn.Mailbox.MailboxUtils.HandleMailboxExpiration();

        int mailCount = MainController.Instance.User.GetNonDailyBonusMessagesCount();

        if (mailCount > 0)
        {
            MessageCountText.text = mailCount.ToString();
            MessageCountGO.SetActive(true);
        }
        else
        {
            MessageCountGO.SetActive(false);
        }
    }
}
