/*
 * Runs the potion-brewing popup, with one potion row per allowed potion id. The rows are built
 * once from a prefab and given fresh PotionInfo data and callbacks on every Init. Pressing a
 * potion brews it if it is known and brewable, offers a store prompt if it is known but not
 * brewable, or reports the unlock level once the user has reached it. Brewing turns off tk2d
 * input, ghosts the other rows, plays the chosen row's animation, then restores input and notifies
 * the caller. HideUI fades the abstract background and calls the caller's back action; the static
 * Instantiate loads the popup from Resources in an inactive state.
 */
using CMS;
using Localisation;
using Rennelor;
using Rennelor.Tools.Extensions;
using Newtonsoft.Json.Linq;
using System;
using tk2dRuntime.TileMap;
using UnityEngine;

namespace Unicorn.Scenes.CaseHub
{
    using Unicorn.Store;
    using Unicorn.UI;

    public class PotionBrewingPopupUi : MonoBehaviour
    {
        /// <summary>
        /// Value type, so each row and ingredient widget holds its own copy, and count changes
        /// there do not flow back into these arrays.
        /// </summary>
        public struct IngredientInfo
        {
            public PotionIngredient _ingredient;

            public int _count;

            public IngredientInfo(PotionIngredient ingredient, int count)
            {
                _ingredient = ingredient;
                _count = count;
            }
        }

        public struct PotionInfo
        {
            public bool _known;
            public Potion _potion;
            public int _count;
            public IngredientInfo[] _ingredients;

            public PotionInfo(bool known, Potion potion, int count, IngredientInfo[] ingredients)
            {
                _known = known;
                _potion = potion;
                _count = count;
                _ingredients = ingredients;
            }
        }

        [SerializeField] private tk2dUIItem BackButton;
        [SerializeField] private PotionBrewingPotionUi PotionRowPrefab;
        [SerializeField] private float PotionRowOffset;

        private PotionInfo[] _potions;
        private PotionBrewingPotionUi[] _potionUis;
        private AbstractBackground _abstractBackground;

        /// <summary>
        /// _onBack is the handler attached to BackButton, kept so it can be detached;
        /// _onBackPassedIn is the caller's action that HideUI invokes.
        /// </summary>
        private Action _onBack;
        private Action _onBackPassedIn;
        private Action _onBrewingStarted;
        private Action<Potion> _onPotionBrewed;
        private Action<int> _onPotionGetPressed;
        private SkillTreeUI _skillTreeUI;

        private void OnDestroy()
        {
            if (_onBack != null)
            {
                // Detaches the handler on destroy so the button keeps no reference to this popup.
                BackButton.OnClick -= _onBack;
            }
        }

        private void OnDisable()
        {
            // If we're currently in this scene, turn the settings button back on
            if (SceneManager.DetermineCurrentScene() == SceneManager.SceneName.CaseSelect)
            {
                MainController.Instance.GetUserStatUI().SetSettingsIconActive(true);
            }
        }

        public void Init(PotionInfo[] potions, Action onBack, Action onBrewingStarted, Action<Potion> onPotionBrewed, Action<int> onPotionGetPressed, bool fadeInBackground, Action updatePotionNotifications = null)
        {
            // Fade out settings
            MainController.Instance.GetUserStatUI().FadeSettingsIcon(false);

            if (_abstractBackground == null)
            {
                // Created only once and reused by later Init calls, placed 3 units behind the
                // popup in z.
                _abstractBackground = MainController.Instance.BackgroundController.CreateInstanceOfAbstractBackground(transform.position.z + 3.0f);
            }

            if (fadeInBackground)
            {
                _abstractBackground.FadeInAbstractBackground(0.5f);
            }

            if (_potionUis == null) // Only initial setup
            {
                InitialSetup();
            }

            _potions = potions;

            if (_onBack != null)
            {
                // Removes the previous Init's handler, so repeated Init calls don't stack back
                // actions on the button.
                BackButton.OnClick -= _onBack;
            }

            if(updatePotionNotifications != null)
            {
                updatePotionNotifications();
            }

            _onBackPassedIn = onBack;

            // A new delegate is built each time and stored in _onBack, which is the exact
            // reference the next Init or OnDestroy removes.
            _onBack = delegate
            {
                HideUI();
                GlobalAudio.Instance.PlayGlobalSound(GlobalAudio.SoundType.Cancel);
            };

            BackButton.OnClick += _onBack;
            _onBrewingStarted = onBrewingStarted;
            _onPotionBrewed = onPotionBrewed;
            _onPotionGetPressed = onPotionGetPressed;

            // Iterates over the supplied potions, so the array must not be longer than the row
            // count; any rows beyond it keep their previous data.
            for (var i = 0; i < _potions.Length; i++)
            {
                _potionUis[i].Init(_potions[i], HandlePotionButtonPressed);
            }
        }

        private void InitialSetup()
        {
            // Row count is fixed by the allowed potion ids, not by the PotionInfo array passed to
            // Init.
            int count = Potion.kAllowedPotionIds.Length;
            _potionUis = new PotionBrewingPotionUi[count];

            GameObject potionHolder = new GameObject("Potions");
            potionHolder.transform.SetParent(PotionRowPrefab.transform.parent, false);

            float yStartPos = PotionRowPrefab.transform.localPosition.y;
            for(var i = 0; i < count; i++)
            {
                _potionUis[i] = Instantiate(PotionRowPrefab);
                _potionUis[i].transform.SetParent(potionHolder.transform);

                // Each row keeps its local x and z and steps down the list: row i sits at the
                // prefab's y plus i times PotionRowOffset.
                _potionUis[i].transform.localPosition = _potionUis[i].transform.localPosition.WithY(yStartPos);

                yStartPos += PotionRowOffset;
            }
            
            // The prefab is hidden only after cloning, so the clones start active.
            PotionRowPrefab.gameObject.SetActive(false);
        }

        private void HandlePotionButtonPressed(Potion potion)
        {
            // Potions that are neither known nor at their unlock level do nothing when pressed.
            if (MainController.Instance.User.KnowsPotion(potion))
            {
                if (MainController.Instance.User.CanUserBrewThisPotion(potion.Id))
                {
                    HandlePotionBrewed(potion);
                }
                else
                {
                    MainController.Instance.PopupController.Game.ShowPrompt(Localiser.Localise("potion_brewing_cannot_brew_potion"),
                                                         	               Localiser.Localise("potion_brewing_store_or_close"),
                                                                           Localiser.Localise("potion_brewing_go_to_store"),
                                                                           () =>
                                                                           {
                                                                                var storeManager = MainController.Instance.StoreManager;
                                                                                var backButton = MainController.Instance.AndroidBackButton;
                                                                                var currentBack = backButton.GetCurrentAndroidBackButton();

                                                                                // The store opens with the current Android back
                                                                                // handler, and the popup hides itself behind it.
                                                                                storeManager.Open(StoreManager.Sections.Potions, null, -10f, null, null, currentBack, false);
                                                                                HideUI();
                                                                           },
                                                                           Localiser.Localise("potion_brewing_close"),
                                                                           () =>
                                                                           {
                                                                               MainController.Instance.PopupController.Game.HidePrompt();
                                                                           });
                }
            }
            else if (MainController.Instance.User.AtLevelRequiredForPotionUnlock(potion.Id))
            {
                if (_onPotionGetPressed != null)
                {
                    // The caller receives the unlock level, not the potion.
                    _onPotionGetPressed(MainController.Instance.User.GetLevelRequiredForPotionUnlock(potion.Id));
                }
            }
        }

        private void HandlePotionBrewed(Potion potion)
        {
            if (_onBrewingStarted != null)
            {
                _onBrewingStarted();
                // Cleared after the first call, so the brewing-started callback fires once per
                // Init even if several potions are brewed.
                _onBrewingStarted = null;
            }

            // Stop input
            tk2dUIManager.Instance.enabled = false;

            PotionBrewingPotionUi brewedPotionUi = null;

            foreach (PotionBrewingPotionUi potionUi in _potionUis)
            {
                potionUi.ButtonEnabled = false;

                // Matches by reference, so the pressed Potion must be the same object the row was
                // initialised with.
                if (potionUi.PotionDef == potion)
                {
                    brewedPotionUi = potionUi;
                }
                else
                {
                    potionUi.GhostPotionAndIngredients();
                }
            }

            GlobalAudio.Instance.PlayGlobalSound(GlobalAudio.SoundType.Click);

            if(!brewedPotionUi.gameObject.activeInHierarchy)
            {
                brewedPotionUi.gameObject.SetActive(true);
            }

            // tk2d input stays off until this callback runs. Inside it, the row gains the potion,
            // buttons are re-enabled, the rows are unghosted and the caller is notified, with
            // input resumed last so no press can land mid-update.
            brewedPotionUi.StartBrewingAnimation(() =>
            {
                brewedPotionUi.Gain();
                SetAllButtonsEnabled(true);

                foreach (PotionBrewingPotionUi potionUi in _potionUis)
                {
                    potionUi.UnGhostPotionAndIngredients();
                }

                if (_onPotionBrewed != null)
                {
                    _onPotionBrewed(potion);
                }
                
                tk2dUIManager.Instance.enabled = true; // Resume input
            });
        }

        private void SetAllButtonsEnabled(bool enabled)
        {
            foreach (PotionBrewingPotionUi potionUi in _potionUis)
            {
                potionUi.ButtonEnabled = enabled;
            }
        }

        public void RefreshPotionUIs(PotionInfo[] newPotionInfos)
        {
            // Does nothing before the first Init has built the rows; otherwise newPotionInfos
            // needs an entry for every row.
            if (_potionUis != null)
            {
                for (var i = 0; i < _potionUis.Length; i++)
                {
                    _potionUis[i].RefreshPotionAppearance(newPotionInfos[i]);
                }
            }
        }

        /// <summary>
        /// This static method hides Object.Instantiate by name, but its float parameter lets the
        /// call inside resolve to Unity's version. Setting the component's name renames the
        /// GameObject, and the popup is returned inactive, so the caller must activate it.
        /// </summary>
        public static PotionBrewingPopupUi Instantiate(float zDepth)
        {
            var gameObj = Instantiate(Resources.Load("UI/PotionBrewing/UI_1920x1080")) as GameObject;
            gameObj.transform.position = gameObj.transform.position.WithZ(zDepth);
            var gui = gameObj.GetComponent<PotionBrewingPopupUi>();
            gui.name = "PotionBrewing";
            gameObj.SetActive(false);
            return gui;
        }

        /// <summary>
        /// The popup does not deactivate itself here; it only fades the background and leaves the
        /// rest to the caller's back action.
        /// </summary>
        public void HideUI()
        {
            if (_abstractBackground != null)
            {
                _abstractBackground.FadeOutAbstractBackground(0.5f);
            }

            if (_onBackPassedIn != null)
            {
                _onBackPassedIn();
            }
        }
    }
}
