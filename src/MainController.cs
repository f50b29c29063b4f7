using System;
using Rennelor;
using UnityEngine;

/// <summary>
/// Root of the game's systems, kept across scenes: loads the content and the user and creates the
/// controllers the scenes reach through it.
/// </summary>
public class MainController : MonoBehaviourSingleton<MainController> {
    private const string kUserStatUIPath = "UI/UserStatBar/UI_1920x1080";

    private UserStatUI _userStatUI;
    private bool _started;

    public Unicorn.User User { get; private set; }
    public CMS.CMSData CMSData { get; private set; }
    public BackgroundController BackgroundController { get; private set; }
    public GlobalFXController GlobalFXController { get; private set; }
    public AndroidBackButton AndroidBackButton { get; private set; }
    public PopupController PopupController { get; private set; }
    public Unicorn.Store.StoreManager StoreManager { get; private set; }
    public CaseManager CaseManager { get; private set; }
    public Achievements Achievements { get; private set; }
    public RateAppController RateAppController { get; private set; }

    public UserStatUI GetUserStatUI() {
        return _userStatUI;
    }

    /// <summary>
    /// Runs once; a later call (a scene starting, or the start-up scene entered again) only calls back.
    /// </summary>
    public void StartupGameSystems(Action onComplete) {
        if (!_started) {
            CMSData = CMS.CMSData.Load();
            User = Unicorn.User.LoadOrCreate(CMSData.UserInitialSettings);

            BackgroundController = gameObject.AddComponent<BackgroundController>();
            GlobalFXController = gameObject.AddComponent<GlobalFXController>();
            AndroidBackButton = gameObject.AddComponent<AndroidBackButton>();
            PopupController = gameObject.AddComponent<PopupController>();
            StoreManager = gameObject.AddComponent<Unicorn.Store.StoreManager>();
            CaseManager = new CaseManager();
            Achievements = new Achievements();
            RateAppController = new RateAppController();
            // Up with the rest, so that a player still signed in has friends before a scene reads them.
            _ = FacebookManager.Instance;

            _userStatUI = (Instantiate(Resources.Load(kUserStatUIPath)) as GameObject).GetComponent<UserStatUI>();
            _userStatUI.name = "UserStatBar";
            _userStatUI.transform.parent = transform;
            _userStatUI.ForceUpdate();

            StoreManager.Init();
            _started = true;
        }

        if (onComplete != null) {
            onComplete();
        }
    }
}
