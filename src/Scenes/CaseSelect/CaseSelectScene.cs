/*
 * Builds the case select screen when the scene initialises: one button per case in content order,
 * the potions button wired to the brewing popup, and the tutorial for this screen. Choosing a case
 * makes it the current case and loads the case hub. The potions popup is created on first use and
 * then hidden and shown again. While it is visible it owns the Android back action, and the action
 * that was current before it is restored when it closes. A potions tutorial can register two
 * callbacks, each cleared as it runs, so each fires once.
 */
using System;
using System.Linq;
using CMS;
using Tutorial;
using Unicorn.Scenes.CaseHub;
using Unicorn.Store;
using UnityEngine;

namespace Scenes.CaseSelect
{
    /// <summary>
    /// The case select screen: a button per case, the potions button that opens the brewing popup,
    /// and the screen's current tutorial.
    /// </summary>
    public class CaseSelectScene : Unicorn.SceneController
    {
        /// <summary>
        /// Depth of the popup. The store opened from the popup is placed 5 further along z, at -10.
        /// </summary>
        private const float kPopupZ = -5f;
        private const float kAutoScrollDelay = 0.5f;

        [SerializeField] CaseSelectButton ButtonTemplate;
        [SerializeField] Vector3 ButtonOffset;
        [SerializeField] FacebookFriendMarker FriendMarkerPrefab;
        [SerializeField] tk2dUIItem PotionsButton;
        [SerializeField] Material OutlinedMaterial;
        [SerializeField] Material OutlinedInactiveMaterial;

        private PotionBrewingPopupUi _potionPopup;
        private Action _onPotionsDisplayed;
        private Action _onBrewStarted;
        private Action _backBeforePopup;

        protected override void Init()
        {
            base.Init();
            CreateCaseButtons();
            PotionsButton.OnClick += ShowPotionBrewingPopup;
            StartTutorial();
        }

        /// <summary>
        /// Cases up to the user's open one are unlocked; the open one gets the footsteps.
        /// </summary>
        private void CreateCaseButtons()
        {
            CaseManager caseManager = MainController.Instance.CaseManager;
            Case[] cases = MainController.Instance.CMSData.CasesData.Values.ToArray();
            // Position of the user's open case in content order. If it is not found the index is
            // -1, so every button is locked and none is marked open.
            int openIndex = Array.IndexOf(cases, MainController.Instance.User.GetCurrentOpenCase());

            for (int i = 0; i < cases.Length; i++)
            {
                CaseSelectButton button = Instantiate(ButtonTemplate);
                button.name = cases[i].Id;
                button.transform.SetParent(ButtonTemplate.transform.parent, false);
                // Buttons are laid out in a row starting from the template. Button i sits at the
                // template's position plus i times ButtonOffset, so the third button is offset by
                // ButtonOffset * 2.
                button.transform.localPosition = ButtonTemplate.transform.localPosition + ButtonOffset * i;
                button.gameObject.SetActive(true);
                // The per-index flags passed here are: unlocked while i <= openIndex, open only at
                // openIndex, and a flag that is false only for the last case.
                button.Init(cases[i], i, IsCaseDownloaded, OnCaseSelected, IsCaseDownloaded(cases[i]), i <= openIndex, FriendMarkerPrefab,
                    kAutoScrollDelay, caseManager.CaseSelectShownOnce, i == openIndex, i < cases.Length - 1, OutlinedMaterial, OutlinedInactiveMaterial);
            }
            // This is set only after every button has been built, so all buttons on the first
            // visit receive false.
            caseManager.CaseSelectShownOnce = true;
        }

        /// <summary>
        /// Passed to each button both as a callback and as an already computed value for its own
        /// case.
        /// </summary>
        private static bool IsCaseDownloaded(Case caseDef)
        {
            return !caseDef.RequiresDownload;
        }

        private void OnCaseSelected(Case caseDef)
        {
            GlobalAudio.Instance.PlayGlobalSound(GlobalAudio.SoundType.Click);
            MainController.Instance.CaseManager.SetCurrentCase(caseDef);
            Unicorn.SceneManager.LoadScene(Unicorn.SceneManager.SceneName.CaseHub);
        }

        private void StartTutorial()
        {
            Unicorn.User user = MainController.Instance.User;
            // When no tutorial matches this screen, this user and the open case, the scene runs
            // without a tutorial.
            CMS.Tutorial tutorial = TutorialUtils.GetCurrentTutorial(MainController.Instance.CMSData.TutorialData, Unicorn.SceneManager.SceneName.CaseSelect, user, user.GetCurrentOpenCase());
            if (tutorial == null)
            {
                return;
            }

            // The tutorial's controller prefab is loaded from the Resources path given in the
            // content, and the instance is named after the tutorial's id.
            GameObject tutorialObject = Instantiate(Resources.Load(tutorial.ControllerPrefab)) as GameObject;
            tutorialObject.name = tutorial.Id;
            var controller = tutorialObject.GetComponent<TutorialController>();
            controller.Init(tutorial);
            // Only a potions tutorial is handed the scene, which gives it a way to call
            // SetupPotionsTutorial.
            var potionsTutorial = controller as PotionsTutorialController;
            if (potionsTutorial != null)
            {
                potionsTutorial.SetupCustomCallbacks(this);
            }
        }

        /// <summary>
        /// Setup is complete once the buttons exist, so onSetupComplete runs at once; the other two
        /// run the first time the potions popup shows and the first time brewing starts.
        /// </summary>
        public void SetupPotionsTutorial(Action onSetupComplete, Action onPotionsDisplayed, Action onBrewStarted)
        {
            // These fields stay set until RunOnce consumes them, so a registration that has not
            // yet fired is replaced by a newer one.
            _onPotionsDisplayed = onPotionsDisplayed;
            _onBrewStarted = onBrewStarted;
            onSetupComplete();
        }

        private void ShowPotionBrewingPopup()
        {
            // A second press while the popup is visible does nothing. If it ran again, the popup's
            // own HideUI would be saved as the back action to restore.
            if (_potionPopup != null && _potionPopup.gameObject.activeSelf)
            {
                return;
            }
            GlobalAudio.Instance.PlayGlobalSound(GlobalAudio.SoundType.Click);
            if (_potionPopup == null)
            {
                _potionPopup = PotionBrewingPopupUi.Instantiate(kPopupZ);
            }
            _potionPopup.gameObject.SetActive(true);
            // Init runs on every showing with freshly built potion counts. Its brew-start callback
            // passes through RunOnce, so the tutorial hears only the first brew.
            _potionPopup.Init(BuildPotionInfos(), HidePotionBrewingPopup, () => RunOnce(ref _onBrewStarted), OnPotionBrewed, OnPotionGetPressed, true);
            // The current back action is saved before it is replaced, so that closing the popup,
            // or the store opened from it, can restore it.
            _backBeforePopup = MainController.Instance.AndroidBackButton.GetCurrentAndroidBackButton();
            MainController.Instance.AndroidBackButton.SetBackButton(_potionPopup.HideUI);
            RunOnce(ref _onPotionsDisplayed);
        }

        private void HidePotionBrewingPopup()
        {
            _potionPopup.gameObject.SetActive(false);
            // The store opened from the popup may have set its own back action meanwhile.
            AndroidBackButton backButton = MainController.Instance.AndroidBackButton;
            // Delegate equality compares the target and the method, so a new delegate for HideUI
            // on the same popup instance matches the one set on show.
            if (backButton.GetCurrentAndroidBackButton() == (Action)_potionPopup.HideUI)
            {
                backButton.SetBackButton(_backBeforePopup);
            }
        }

        private void OnPotionBrewed(Potion potion)
        {
            // After a brew, the counts are rebuilt so the popup shows the new potion and
            // ingredient totals.
            MainController.Instance.User.BrewPotion(potion.Id);
            _potionPopup.RefreshPotionUIs(BuildPotionInfos());
        }

        /// <summary>
        /// A recipe whose level is reached is bought in the store's potions section.
        /// </summary>
        private void OnPotionGetPressed(int level)
        {
            // The store opens before the popup hides, and it is given the back action that was
            // current before the popup appeared.
            MainController.Instance.StoreManager.Open(StoreManager.Sections.Potions, null, kPopupZ - 5f, null, null, _backBeforePopup, false);
            _potionPopup.HideUI();
        }

        private static PotionBrewingPopupUi.PotionInfo[] BuildPotionInfos()
        {
            Unicorn.User user = MainController.Instance.User;
            // Builds one info per id in kAllowedPotionIds, in that order. Each info holds whether
            // the user knows the potion, how many the user holds, and the held count of each
            // ingredient.
            return Potion.kAllowedPotionIds.Select(id => MainController.Instance.CMSData.PotionsData[id]).Select(potion => new PotionBrewingPopupUi.PotionInfo(
                user.KnowsPotion(potion), potion, user.GetPotionCount(potion.Id),
                potion.Ingredients.Select(i => new PotionBrewingPopupUi.IngredientInfo(i, user.GetIngredientCount(i.Id))).ToArray())).ToArray();
        }

        /// <summary>
        /// The field is cleared before the call, so an action that triggers its own event again
        /// does not run twice. A new action registered during the call is kept.
        /// </summary>
        private static void RunOnce(ref Action action)
        {
            Action run = action;
            action = null;
            if (run != null)
            {
                run();
            }
        }
    }
}
