/*
 * Builds the case hub grid of hidden-object scene panels. Init stores the callbacks and entry
 * arrays and titles the view from the current case. It then clones the ScenePanel template for
 * each regular scene (first two columns) and each bonus scene (third column), hides the template,
 * and clones RowBackground for the remaining rows. Choosing a panel asks the caller to show a
 * scene popup, whose Play action goes to the bonus or regular callback depending on the entry's
 * IsBonus flag. The seals label refreshes on enable and on every star-total change, through an
 * event subscription that is removed on disable.
 */
using CMS;
using Localisation;
using Rennelor;
using Rennelor.Tools.Extensions;
using System;
using TMPro;
using tk2dRuntime.TileMap;
using UnityEngine;

namespace Unicorn.Scenes.CaseHub
{
    public class HiddenObjectSelectionUI : MonoBehaviour
    {
        private const int kColumnCount = 3;
        private const int kRowCount = 3;
        private const int kPanelCount = 9;

        /// <summary>
        /// Bonus scenes fill the third column, one per row, and regular scenes fill the first two
        /// columns, so 3 bonus plus 6 regular panels make up the 3 by 3 grid.
        /// </summary>
        private const int kBonusScenePanelCount = 3;
        private const int kScenePanelCount = 6;

        [SerializeField]
        private TextMeshPro Title;

        [SerializeField]
        private TextMeshPro TotalSealsAvailableValue;

        [SerializeField]
        private HiddenObjectSelectionPanelUI ScenePanel;

        [SerializeField]
        private GameObject RowBackground;

        [SerializeField]
        private Vector2 PanelOffset;

        [SerializeField]
        private float BonusPanelOffset;
        
        [SerializeField]
        private CommonHeader CommonHeader;

        /// <summary>
        /// Caller-supplied handlers set in Init; OnSceneSelected and OnScenePlayed invoke them
        /// without rebuilding any panel.
        /// </summary>
        private Action<CMS.HiddenObjectSceneDefinition> _handleSceneSelected;
        private Action<HiddenObjectSceneBonusDefinition> _handleBonusSceneSelected;
        private Action<HiddenObjectScenePopup.Params> _handleScenePopup;
        private Action _hideCurrentPopup;
        private tk2dSpriteCollectionData _thumbnailSprites;

        private HiddenObjectSelectionPanelUI[] _scenePanels;
        private HiddenObjectSelectionPanelUI[] _bonusPanels;
        private GameObject[] _bonusPanelDecorations;

        private HiddenObjectSceneEntry[] _sceneEntries;
        private HiddenObjectSceneEntry[] _bonusSceneEntries;

        /// <summary>
        /// Loaded lazily by LoadNewSceneSoundIfNeeded and handed to every panel, so all panels
        /// share one clip.
        /// </summary>
        AudioClip _newSceneSound;

        /// <summary>
        /// Looked up from the case manager on each access rather than cached, so it follows
        /// whichever case is current.
        /// </summary>
        private string CurrentCaseId
        {
            get { return MainController.Instance.CaseManager.GetCurrentCase().Id; }
        }

        private void OnEnable()
        {
            MainController.Instance.User.OnStarTotalChange += UpdateStarsAvailable;
            // Refreshing right after subscribing keeps the label correct even if stars changed
            // while this object was disabled.
            UpdateStarsAvailable(CurrentCaseId, MainController.Instance.User.GetStarsForCase(CurrentCaseId));
        }

        private void OnDisable()
        {
            // Skips unsubscribing when no MainController instance exists, so disabling never
            // creates or touches a missing controller.
            if (MainController.InstanceExists)
            {
                MainController.Instance.User.OnStarTotalChange -= UpdateStarsAvailable;
            }
        }

        /// <summary>
        /// Panels are cloned before the ScenePanel template is deactivated, because Instantiate
        /// copies the template's active state and clones made afterwards would start hidden.
        /// </summary>
        public void Init(HiddenObjectSceneEntry[] sceneEntries, HiddenObjectSceneEntry[] bonusEntries, Action<CMS.HiddenObjectSceneDefinition> handleSceneSelected, Action<HiddenObjectSceneBonusDefinition> bonusSceneSelected, Action<HiddenObjectScenePopup.Params> handleScenePopup, Action handleHideCurrentPopup, tk2dSpriteCollectionData thumbnailSpriteCollection, int caseNumber, int starCount)
        {
            _sceneEntries = sceneEntries;
            _bonusSceneEntries = bonusEntries;
            _handleSceneSelected = handleSceneSelected;
            _handleBonusSceneSelected = bonusSceneSelected;
            _handleScenePopup = handleScenePopup;
            _hideCurrentPopup = handleHideCurrentPopup;
            _thumbnailSprites = thumbnailSpriteCollection;
            var caseData = MainController.Instance.CaseManager.GetCurrentCase();

            Localiser.ReassignMeshMaterial(Title);
            Title.text = caseData.DisplayName;

            CreateScenePanels(caseData.Id, sceneEntries);
            CreateBonusPanels(caseData.Id, bonusEntries);
            ScenePanel.gameObject.SetActive(false);
            CreateBonusDecorations();
            UpdateStarsAvailable(caseData.Id, MainController.Instance.User.GetStarsForCase(caseData.Id));
            CommonHeader.InitCaseNumber(caseNumber, CommonHeader.CaseNumFormat.HashPadded);
            CommonHeader.InitStarCount(starCount);
        }

        public HiddenObjectSceneEntry[] GetSceneEntries()
        {
            return _sceneEntries;
        }

        public HiddenObjectSceneEntry[] GetBonusSceneEntries()
        {
            return _bonusSceneEntries;
        }

        void LoadNewSceneSoundIfNeeded()
        {
            if(_newSceneSound == null)
            {
                _newSceneSound = (AudioClip)Resources.Load("sfx_hp_new_scene_unlocked");
            }
        }

        private void CreateScenePanels(string caseId, HiddenObjectSceneEntry[] sceneEntries)
        {
            // create a fallback object in case something goes horribly awry.
            var fallbackEntry = new HiddenObjectSceneEntry(null, HiddenObjectSceneEntry.Flag.Locked, 0f, -1, null);

            // This one case id gets 2 scene panels and 1 bonus panel; every other case gets 6 and
            // 3.
            int count = (caseId == "hippogriff_01" ? 2 : kScenePanelCount);
            _scenePanels = new HiddenObjectSelectionPanelUI[count];

            LoadNewSceneSoundIfNeeded();

            for (var i = 0; i < count; i++)
            {
                // With 4 entries and 6 slots, panels 4 and 5 use the locked fallback entry.
                HiddenObjectSceneEntry entry = ((i < sceneEntries.Length) ? sceneEntries[i] : fallbackEntry);
                Vector3 pos = GetScenePosition(i);
                _scenePanels[i] = CreatePanel(pos, entry, _thumbnailSprites, _newSceneSound);
            }
        }

        private void CreateBonusPanels(string caseId, HiddenObjectSceneEntry[] bonusSceneEntries)
        {
            int count = (caseId == "hippogriff_01" ? 1 : kBonusScenePanelCount);
            _bonusPanels = new HiddenObjectSelectionPanelUI[count];

            LoadNewSceneSoundIfNeeded();

            for (var i = 0; i < count; i++)
            {
                // There is no fallback here, so bonusSceneEntries must hold at least count
                // elements.
                HiddenObjectSceneEntry entry = bonusSceneEntries[i];
                Vector3 pos = GetBonusScenePosition(i);
                // Shifts bonus panels sideways by BonusPanelOffset, on top of their column
                // position.
                pos = pos.WithX(pos.x + BonusPanelOffset);
                _bonusPanels[i] = CreatePanel(pos, entry, _thumbnailSprites, _newSceneSound);
            }
        }

        /// <summary>
        /// Lays regular scenes out in two columns, row by row: index 3 gives x 1, y 1, and index 4
        /// gives x 0, y 2.
        /// </summary>
        private Vector3 GetScenePosition(int index)
        {
            const int columns = kColumnCount - 1;
            int x = index % columns;
            int y = index / columns;
        	
            return GetPanelPosition(x, y);
        }

        private Vector3 GetBonusScenePosition(int index)
        {
            // Bonus panel i sits in the last column (x 2) on row i.
            return GetPanelPosition(kColumnCount - 1, index);
        }

        /// <summary>
        /// Cell (x, y) is the template's world position plus PanelOffset scaled by column and row,
        /// so cell (0, 0) coincides with the template.
        /// </summary>
        private Vector3 GetPanelPosition(int x, int y)
        {
            var position = ScenePanel.transform.position;
            position.x += PanelOffset.x * x;
            position.y += PanelOffset.y * y;

            return position;
        }

        private HiddenObjectSelectionPanelUI CreatePanel(Vector3 position, HiddenObjectSceneEntry entry, tk2dSpriteCollectionData spriteCollection, AudioClip newSceneSound)
        {
            // The clone is placed and initialised first, then reparented under the template's
            // parent; SetParent keeps world position by default, so the placement survives.
            HiddenObjectSelectionPanelUI panel = Instantiate(ScenePanel);
            panel.transform.position = position;
            panel.Init(entry, OnSceneSelected, spriteCollection, newSceneSound);
            panel.transform.SetParent(ScenePanel.transform.parent);
            return panel;
        }

        private void OnSceneSelected(HiddenObjectSceneEntry entry)
        {
            // Selecting a panel never starts a scene directly; it opens a popup whose Play routes
            // through OnScenePlayed and whose Back hides the popup.
            _handleScenePopup(new HiddenObjectScenePopup.Params
                              {
                                  Entry = entry,
                                  ThumbnailSprites = _thumbnailSprites,
                                  OnPlay = OnScenePlayed,
                                  OnBack = _hideCurrentPopup
                              });
        }

        private void OnScenePlayed(HiddenObjectSceneEntry entry)
        {
            if (_handleSceneSelected != null)
            {
                // Bonus entries hand the bonus definition to the bonus callback; all others pass
                // the regular scene definition.
                if (entry.IsSet(HiddenObjectSceneEntry.Flag.IsBonus))
                {
                    _handleBonusSceneSelected(entry.BonusScene.BonusSceneDefinition);
                }
                else
                {
                    _handleSceneSelected(entry.Definition);
                }
            }
        }

        private void CreateBonusDecorations()
        {
            var position = RowBackground.transform.position;
            // -1 since 0 is the one already created.
            for(var i = 1; i < kRowCount; ++i)
            {
                // The offset accumulates, so row i's background lands at the original's y plus i
                // times PanelOffset.y, matching GetPanelPosition's rows.
                position.y += PanelOffset.y;
                CreateBonusDecoration(position);
            }
        }

        private GameObject CreateBonusDecoration(Vector3 position)
        {
            var panelDecoration = Instantiate(RowBackground);
            panelDecoration.transform.position = position;
            panelDecoration.transform.SetParent(RowBackground.transform.parent);
            return panelDecoration;
        }

        /// <summary>
        /// Signature matches the OnStarTotalChange event; it writes the given count into the seals
        /// label.
        /// </summary>
        private void UpdateStarsAvailable(string caseId, int currentSealsAvailable)
        {
            TotalSealsAvailableValue.text = currentSealsAvailable.ToString();
        }
    }
}
