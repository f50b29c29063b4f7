/*
 * Drives one case button on the case select screen: it builds the button's child visuals, then
 * shows the case as locked, as not yet available to play (download node shown), or as playable
 * with its completion stats, player name and beast animation. A CaseSelectButtonSerializedFields
 * component on the same object holds the inspector references, and CaseSelectButton reads them
 * through lazily cached properties. Awake needs a CaseSelectSceneUI in the scene to supply the
 * prefabs it instantiates. Init must be called after Awake to bind case data and the selection
 * callback. Whether the one-time beast discovery animation has played is stored per case in
 * PlayerPrefs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Localisation;
using Rennelor;
using Rennelor.Tools.Extensions;
using Rennelor.NetFramework.Tools;
using Scenes.CaseSelect;
using UnityEngine;
using CMS;
using Unicorn;

namespace Scenes.CaseSelect
{
    /// <summary>
    /// Holds only inspector references, so designers can wire the button's nodes without touching
    /// CaseSelectButton's logic.
    /// </summary>
    [ExecuteInEditMode]
    public class CaseSelectButtonSerializedFields : MonoBehaviour
    {
        [SerializeField] public tk2dUIItem Button;
        /// <summary>
        /// FormerlySerializedAs keeps values saved under the old field name, so existing scenes and
        /// prefabs still fill this field.
        /// </summary>
        [SerializeField] [UnityEngine.Serialization.FormerlySerializedAs("Completion")] public GameObject CompletionNode;
        [SerializeField] public GameObject PlayerNode;
        [SerializeField] public GameObject DownloadNode;
        [SerializeField] public GameObject FacebookMarkerNode;
        [SerializeField] public TMPro.TextMeshPro NameText;
        [SerializeField] public tk2dSprite ButtonSprite;
        [SerializeField] public tk2dSprite[] SpritesForGreyingWhenLocked;
        [SerializeField] [UnityEngine.Serialization.FormerlySerializedAs("AnimatorComponent")] public Animator BeastAnimator;
        [SerializeField] public Animator FootsteepsAnimator;
        [SerializeField] public SpriteRenderer DottedLine;
    }

    /// <summary>
    /// RequireComponent guarantees that the SerializedFields getter below finds the fields
    /// component on the same GameObject.
    /// </summary>
    [RequireComponent(typeof(CaseSelectButtonSerializedFields))]
    public class CaseSelectButton : MonoBehaviour
    {
        private CaseSelectButtonSerializedFields _serializedFields;
        
        /// <summary>
        /// Fetches the fields component once on first access and reuses it; every shorthand
        /// property below goes through this getter.
        /// </summary>
        private CaseSelectButtonSerializedFields SerializedFields
        {
            get
            {
                if (_serializedFields == null)
                {
                    _serializedFields = gameObject.GetComponent<CaseSelectButtonSerializedFields>();
                }
                return _serializedFields;
            }
        }

        GameObject _completionNode { get { return SerializedFields.CompletionNode; } }
        GameObject _downloadNode { get { return SerializedFields.DownloadNode; } }
        GameObject PlayerNode { get { return SerializedFields.PlayerNode; } }
        /// <summary>
        /// Filled in Awake from the instantiated player name prefab, not from the inspector.
        /// </summary>
        TMPro.TextMeshPro _playerName;
        Vector3 _facebookMarkerPosition { get { return SerializedFields.FacebookMarkerNode.transform.localPosition; } }
        tk2dUIItem _button { get { return SerializedFields.Button; } }
        TMPro.TextMeshPro _nameText { get { return SerializedFields.NameText; } }
        tk2dSprite _buttonSprite { get { return SerializedFields.ButtonSprite; } }
        tk2dSprite[] _spritesForGreyingWhenLocked { get { return SerializedFields.SpritesForGreyingWhenLocked; } }
        Animator _beastAnimator { get { return SerializedFields.BeastAnimator; } }
        Material _outlinedMaterial;
        Material _outlinedInactiveMaterial;
        /// <summary>
        /// Set by Init and invoked by OnSelection with the bound case; while it is null, clicks do
        /// nothing.
        /// </summary>
        Action<Case> _onSelection;

        private Case _caseData= null;
        /// <summary>
        /// Toggled by each friend marker click; true means the markers are spread out.
        /// </summary>
        bool _accordion = false;
        /// <summary>
        /// Copy of Init's adjusted repeat-visit flag, read later by SetupBeastIcons and
        /// ApplyBeastState.
        /// </summary>
        bool _alreadyInitialisedOnce = false;
        /// <summary>
        /// Rebuilt on every Init, but filled only on a first visit.
        /// </summary>
        List<FacebookFriendMarker> _listMarkers = null;
        const float kClosedTextRotation = 2.30f * Mathf.Deg2Rad;


        /// <summary>
        /// Member names must match the Animator state names, because their hashes are built with
        /// ToString in SetupCachedAnimHashesIfNeeded.
        /// </summary>
        public enum BeastAnimationState
        {
            CaseBeastStart,
            CaseBeastEntering,
            CaseBeastLoop,
            CaseBeastGold
        }

        /// <summary>
        /// Stays CaseBeastStart unless Init finds a repeat visit with the beast identified.
        /// </summary>
        BeastAnimationState _beastState = BeastAnimationState.CaseBeastStart;

        public bool IsReady { get; private set; }
        public bool BeastIdentified { get; private set; }

        CaseCompletionDisplay _completionDisplay;
        GameObject _lockedIcon = null;

        /// <summary>
        /// Creates the completion display, player name, download button and locked icon from
        /// CaseSelectSceneUI's prefabs and parents each under its inspector node; FindObjectOfType
        /// means a CaseSelectSceneUI must be in the scene when this button wakes.
        /// </summary>
        void Awake()
        {

            //find the ui script so that we can load any prefabs needed now.
            var cs = GameObject.FindObjectOfType<CaseSelectSceneUI>();

            //instantiate the completion prefab
            GameObject comp = GameObject.Instantiate(cs.ButtonCompletionResource) as GameObject;
            // This access goes through SerializedFields, which fills _serializedFields, so the
            // direct field use further down finds it already set.
            comp.transform.parent = SerializedFields.CompletionNode.transform;
            comp.transform.localPosition = Vector3.zero;
            _completionDisplay = comp.GetComponent<CaseCompletionDisplay>();

            // instanciate the player name node
            GameObject playerNameHolder = GameObject.Instantiate(cs.PlayerNameResource) as GameObject;
            playerNameHolder.transform.parent = SerializedFields.PlayerNode.transform;
            playerNameHolder.transform.localPosition = Vector3.zero;
            _playerName = playerNameHolder.GetComponentInChildren<TMPro.TextMeshPro>();

            // instanciate the download node
            GameObject downloadButton = GameObject.Instantiate(cs.DownloadButtonResource) as GameObject;
            downloadButton.transform.parent = SerializedFields.DownloadNode.transform;
            // Pushed 0.1 back on z relative to its node.
            downloadButton.transform.localPosition = Vector3.back * 0.1f;

            // instanciate the locked icon
            _lockedIcon = GameObject.Instantiate(cs.LockedIconResource) as GameObject;
            _lockedIcon.transform.parent = transform;
            // Placed at the download node's world position, 0.1 less on z, and kept hidden until
            // Init finds the case inactive.
            _lockedIcon.transform.position = SerializedFields.DownloadNode.transform.position - Vector3.forward * 0.1f;
            _lockedIcon.SetActive(false);

            // Shrinks the button to 96% while pressed.
            _serializedFields.Button.GetComponentInChildren<tk2dUITweenItem>().onDownScale = new Vector3(0.96f, 0.96f, 1f);

            // Setup the tween for the download image
            tk2dUITweenItem tween = _downloadNode.AddComponent<tk2dUITweenItem>();
            tween.uiItem = _serializedFields.Button.GetComponent<tk2dUIItem>();


            // Clicks are routed through OnSelection, which forwards the case bound by Init.
            _button.OnClick += OnSelection;
        }

        // animations
        private static int _beastFoundHash = Animator.StringToHash("BeastFound");
        /// <summary>
        /// Static, so every button shares the hashes of the Animator parameters used in
        /// ShowCompletedNode and ApplyBeastState.
        /// </summary>
        private static int _goldCompleteHash = Animator.StringToHash("GoldComplete");
        /// <summary>
        /// Shared by all instances and filled once by the first button that calls
        /// SetupCachedAnimHashesIfNeeded; ApplyBeastState looks states up here.
        /// </summary>
        private static Dictionary<BeastAnimationState, int> _cachedAnimationHashes = new Dictionary<BeastAnimationState, int>();
        private void SetupCachedAnimHashesIfNeeded()
        {
            // The Count check makes later calls skip the work, since the enum's members are added
            // all together.
            if (_cachedAnimationHashes.Count == 0)
            {
                // convert my animation states to an animator hash, so its quicker.
                foreach(var state in Enum.GetValues(typeof(BeastAnimationState)))
                {
                    _cachedAnimationHashes[(BeastAnimationState)state] = Animator.StringToHash(((BeastAnimationState)state).ToString());
                }
            }
        }

        const float kDiscoverDelay = 0.5f;
        const string kDiscPrefix = "IDed";
        const float kNamePopinTime = 0.3f;
        const float kStartingScale = 0.02f;

        /// <summary>
        /// Binds a case to this button and sets up its whole look; returns false when the case is
        /// inactive (locked), and true only when this call starts the one-time beast discovery
        /// animation.
        /// </summary>
        public bool Init(CMS.Case caseData, int caseIndex, Func<Case, bool> validate, Action<Case> callback, bool showPercentageText, bool active, FacebookFriendMarker PrefabMarker, float autoScrollDelay, bool alreadyInitialisedOnce, bool playFootstepsAnimation, bool showDottedLine, Material outlinedMaterial, Material outlinedInactiveMaterial)
        {
            _caseData = caseData;
            _onSelection = callback;
            _outlinedMaterial = outlinedMaterial;
            _outlinedInactiveMaterial = outlinedInactiveMaterial;

            // Applies the active outline material first; the not-yet-available branch below swaps
            // in the inactive one.
            OverrideTheFontMaterials(true);

            // Set before HidePitchIfBeastPresent, which reads it.
            BeastIdentified = CaseManagerUtils.CalculateIsBeastIdentified(_caseData);
            // Discovery is pending only when the beast is identified and the PlayerPrefs flag for
            // this case is not yet set; with no case data HasAlreadyPlayedDiscoverAnim returns
            // true, so nothing is pending.
            bool discovered = BeastIdentified && !HasAlreadyPlayedDiscoverAnim();

            bool playingDiscoverAnim = false;
            bool firstVisit = !alreadyInitialisedOnce;
            // weird stuff is happening right here
            if (!alreadyInitialisedOnce && !discovered)
            {
                // This assignment only changes the local copy; it is read again below, so from
                // here on a first visit without a pending discovery is handled as a repeat visit,
                // except for the friend markers.
                alreadyInitialisedOnce = true;
            }

            else if (alreadyInitialisedOnce)
            {
                // On a repeat visit a pending discovery is dropped, so the animation and its saved
                // flag wait for a first visit.
                if (discovered)
                {
                    discovered = false;
                }
            }

            if (SerializedFields.DottedLine != null)
            {
                // Moved to the UI layer before being shown or hidden.
                SerializedFields.DottedLine.gameObject.layer = LayerMask.NameToLayer("UI");
                SerializedFields.DottedLine.gameObject.SetActive(showDottedLine);
            }

            if (SerializedFields.FootsteepsAnimator != null)
            {
                SerializedFields.FootsteepsAnimator.enabled = playFootstepsAnimation;
            }

            HidePitchIfBeastPresent();

            // Stores the adjusted flag, so a first visit without a pending discovery counts here
            // as a repeat visit too.
            _alreadyInitialisedOnce = alreadyInitialisedOnce;
            SetupCachedAnimHashesIfNeeded();

            // create friend markers that have identified this beast already
            _listMarkers = new List<FacebookFriendMarker>();

            // Grows by kClosedFriendButtonOffset per marker, so the n-th marker (from 0) sits at
            // the marker node plus n times (0.1, 0.1, 0.01), which matches the closed layout in
            // Accordion.
            var offset = new Vector3(0, 0, 0);

            // Uses the unadjusted first-visit value, so markers are only built on the first Init
            // of the screen.
            if (firstVisit)
            {
                if (FacebookManager.Instance.ListFriends != null)
                {
                    // Decremented before the check, so at most five markers are made: the fifth
                    // friend brings it to 1, the sixth to 0 and stops the loop.
                    int markersLeft = 6;

                    // Takes friends whose identified-beast count equals this case index and
                    // shuffles them by random keys from 0 to 9998, so a different subset can show
                    // each time.
                    foreach (FacebookFriend friend in new List<FacebookFriend>(FacebookManager.Instance.ListFriends.Where(friend => friend.BeastsIdentified == caseIndex).OrderBy(friend => UnityEngine.Random.Range(0, 9999))))
                    {
                        --markersLeft;

                        if (markersLeft <= 0)
                        {
                            break;
                        }

                        FacebookFriendMarker NewMarker = GameObject.Instantiate<FacebookFriendMarker>(PrefabMarker);
                        NewMarker.gameObject.SetActive(true);
                        NewMarker.transform.SetParent(transform);
                        NewMarker.transform.localPosition = _facebookMarkerPosition + offset;

                        // Offset advances after placement, so the first marker sits exactly at the
                        // marker node.
                        offset += kClosedFriendButtonOffset;

                        NewMarker.Init(friend.GetWebPortrait());

                        // Clicking any marker toggles the spread of all markers for this button.
                        NewMarker.Button.OnClick += Accordion;

                        _listMarkers.Add(NewMarker);
                    }
                }
            }

            if (!active) // case has not been unlocked for some reason (i.e. prev case not completed yet)
            {
                // Both the UI item and its collider are disabled so the locked button takes no
                // input.
                _button.enabled = false;
                BoxCollider boxCollider = _button.GetComponent<BoxCollider>();
                if (boxCollider != null)
                {
                    boxCollider.enabled = false;
                }

                if (_completionNode != null)
                {
                    _completionNode.SetActive(false);
                }

                SetSpritesGreyed(true);

                _downloadNode.SetActive(false);
                _nameText.gameObject.SetActive(false);
                _lockedIcon.SetActive(true); 
                // Returns before any stats, name text or animation setup, so a locked case keeps
                // its greyed, nameless look.
                return false;
            }
            else
            {
                // These defaults feed the percentage text and icons below when there is no case
                // data or the case fails validation, e.g. 0 of 0 quests at 0%.
                int completedQuests = 0;
                int numQuestsAvailable = 0;
                int percentageComplete = 0;
                Quest.QuestTier curTier = Quest.QuestTier.None;

                if (_caseData != null)
                {
                    _nameText.ReassignMeshMaterial();

                    // Shows the one-based case number, so caseIndex 0 is shown as case 1.
                    _nameText.text = "case_select_name_template".Localise((caseIndex + 1).ToString()); 
                    // Sets the name's z 0.05 less than the download node's z; the unavailable
                    // branch uses 0.1 instead.
                    _nameText.transform.position = _nameText.transform.position.WithZ(_downloadNode.transform.position.z - 0.05f);                  

                    // The user has permission to play on this case
                    if (validate(caseData))
                    {
                        SetSpritesGreyed(false);
                        _downloadNode.SetActive(false);

                        CaseManagerUtils.CaseStarStats starStats = CaseManagerUtils.CountEarnedStars(caseData);

                        completedQuests = starStats.EarnedStars;
                        numQuestsAvailable = starStats.TotalStars;

                        // Also true for a case with no stars at all, since 0 equals 0.
                        bool questsFullyComplete = (starStats.EarnedStars == starStats.TotalStars);

                        var user = MainController.Instance.User;

                        // get the quest tier that should be used to get the percentage and style the icons
                        curTier = user.GetActiveQuestTier(caseData);

                        // Find out what the overall case completion percentage is ie: count completed bugs/snippets and get a percentage
                        percentageComplete = user.GetQuestCompletionPercentageByTier(caseData, curTier);

                        // check to see if all elements are complete eg: does the beast have a dot on it.
                        bool allCaseElementsComplete = user.AllCaseElementsComplete(_caseData) && questsFullyComplete && percentageComplete == 100;

                        // should we display the completed text?
                        if (questsFullyComplete && allCaseElementsComplete)
                        {
                            // Because allCaseElementsComplete already requires
                            // questsFullyComplete, this first branch is taken whenever the case is
                            // fully complete and the second one is not reached.
                            Localiser.LocaliseMesh(_completionDisplay.ClosedText, "case_select_case_completed");
                        }
                        else if (allCaseElementsComplete)
                        {
                            Localiser.LocaliseMesh(_completionDisplay.ClosedText, "case_select_case_closed");
                        }


                        // Show the completed text if we have all the beasts.
                        ShowCompletedNode(allCaseElementsComplete);

                        // Only repeat visits (including first visits adjusted to count as repeats)
                        // skip the start state and go straight to the loop or gold clip.
                        if (alreadyInitialisedOnce && BeastIdentified)
                        {

                            // set the closed beast has default.
                            _beastState =  BeastAnimationState.CaseBeastLoop;

                            // if all beasts are identified switch the anim clip to the closed guy.
                            if (allCaseElementsComplete)
                            {
                                _beastState = BeastAnimationState.CaseBeastGold;
                            } 
                        }

                        // Show the player name node
                        if ( MainController.Instance.User.GetCurrentOpenCase().Id == caseData.Id )
                        {
                            _playerName.ReassignMeshMaterial();

                            if (!MainController.Instance.User.IsIdentitySet())
                            {
                                _playerName.text = "task_list_in_progress".Localise();
                            }
                            else
                            {
                                _playerName.text = MainController.Instance.User.GetProfileFirstName();
                            }
                            ShowPlayerNode(autoScrollDelay);
                        }
                        else
                        {
                            PlayerNode.SetActive(false);
                        }

                        // add a delay to the animation for fun times :)
                        float discoveredDelay = discovered ? kDiscoverDelay : 0f;

                        // don't bother with the delay if we've been through this case select screen already eg: if we've been to the beast info page
                        if (alreadyInitialisedOnce)
                        {
                            autoScrollDelay = 0;
                        }

                        StartCoroutine(ApplyBeastState(autoScrollDelay + discoveredDelay));

                        // The flag is saved as soon as the animation is scheduled, so the
                        // discovery plays once per case on this device.
                        if (discovered)
                        {
                            playingDiscoverAnim = true;
                            SaveDiscoveredAnimPlayed();
                        }

                    }
                    else
                    {                        
                        // Case exists but the validate callback rejected it: the download node is
                        // shown and the text switches to the inactive material.
                        _downloadNode.SetActive(true);

                        SetSpritesGreyed(true);
                        OverrideTheFontMaterials(false);

                        _nameText.transform.position = _nameText.transform.position.WithZ(_downloadNode.transform.position.z - 0.1f);

                        SetupBeastIcons(Quest.QuestTier.None, percentageComplete, false);

                        // Forces the beast to show as not found in the animation applied next.
                        BeastIdentified = false;
                        StartCoroutine(ApplyBeastState(0));
                    }
                }

                // This branch runs after the case setup above, so a false value hides the
                // completed node and clears GoldComplete even when the case is complete.
                if (showPercentageText)
                {
                    InitCompletionPercentText(completedQuests, numQuestsAvailable, percentageComplete);

                    // Fully complete means all stars are earned; with the 0 of 0 defaults this
                    // passes true.
                    SetupBeastIcons(curTier, percentageComplete, (completedQuests == numQuestsAvailable));
                }
                else
                {
                    ShowCompletedNode(false);
                    SetupBeastIcons(Quest.QuestTier.None, 0, false);
                }

                // if the case is not active hide the stars.
                if (_downloadNode.activeInHierarchy)
                {
                    _completionDisplay.StarNode.SetActive(false);
                }

                return playingDiscoverAnim;
            }
        }

        /// <summary>
        /// Hides the little red circle that indicates a case compltion percentage of 0
        /// </summary>
        void HidePitchIfBeastPresent()
        {
            // hide the pitch if beast is there!

            if (BeastIdentified)
            {
                // Walks Button, then Tween, then Pitch under this object and stops quietly if any
                // link is missing.
                var t = transform.FindChild("Button");
                
                if (t != null)
                {
                    t = t.FindChild("Tween");
                }
                
                if ( t != null)
                {
                    t = t.FindChild("Pitch");
                }

                if (t != null)
                {
                    t.gameObject.SetActive(false);
                }
            }
        }

        bool HasAlreadyPlayedDiscoverAnim()
        {
            if (_caseData != null)
            {
                // Key is kDiscPrefix followed by the case Id, so each case has its own flag; 1
                // means the discovery animation has played.
                string playerPrefKey = kDiscPrefix + _caseData.Id;
                return PlayerPrefs.GetInt(playerPrefKey, 0) == 1;
            }

            // No case data is treated as already played, which keeps Init from starting a
            // discovery.
            return true;
        }

        void SaveDiscoveredAnimPlayed()
        {
            if (_caseData != null)
            {
                string playerPrefKey = kDiscPrefix + _caseData.Id;
                PlayerPrefs.SetInt(playerPrefKey, 1);
            }
        }

        const float kAlphaGreyed = 0.5f;

        /// <summary>
        /// Display the player name node.
        /// </summary>
        /// <param name="autoScrollDelay"></param>
        void ShowPlayerNode(float autoScrollDelay)
        {
            // Shows the node and pops the name in from a tiny scale after the given delay.
            PlayerNode.SetActive(true);
            tk2dSprite nameBacking = PlayerNode.gameObject.GetComponentInChildren<tk2dSprite>();
            
            if (nameBacking != null)
            {
                nameBacking.transform.localScale = new Vector3(kStartingScale, kStartingScale);
            }

            _playerName.rectTransform.localScale = new Vector3(kStartingScale, kStartingScale);

            // Scales the backing from 0.02 to full size over 0.3 s with an overshooting ease; the
            // update callback copies the scale to the name text and uses its x as alpha, so
            // halfway at scale 0.5 both are at half opacity.
            var t = LeanTween.scale(nameBacking.gameObject, Vector3.one, kNamePopinTime);
            t.setEase(LeanTweenType.easeOutBack);
            t.setDelay(autoScrollDelay);
            t.setOnUpdate((Vector3 value) =>
            {
                _playerName.rectTransform.localScale = value;

                if (nameBacking != null)
                {
                    nameBacking.transform.localScale = value;
                    var col = nameBacking.color;
                    col.a = value.x;
                    nameBacking.color = col;
                }

                _playerName.alpha = value.x;
            });
        }

        /// <summary>
        /// Spacing between stacked friend markers when closed; kOpenFriendButtonOffset is the wider
        /// spacing when spread.
        /// </summary>
        static Vector3 kClosedFriendButtonOffset = new Vector3(0.1f, 0.1f, 0.01f);
        static Vector3 kOpenFriendButtonOffset = new Vector3(0.35f, 0.35f, 0.01f);

        /// <summary>
        /// Displaying the cute facebook friends listed on the lock screen when the case has not been opened.
        /// </summary>
        void Accordion()
        {
            // One shared state for all markers, so any marker click opens or closes the whole set.
            _accordion = !_accordion;

            Vector3 closedOffset = kClosedFriendButtonOffset;
            Vector3 openOffset = kOpenFriendButtonOffset;

            for (int i = 0; i < _listMarkers.Count; i++)
            {
                if (_accordion)
                {
                    // Marker i moves to the marker node plus i times the spacing, e.g. marker 2
                    // goes to (0.7, 0.7, 0.02) when open and (0.2, 0.2, 0.02) when closed, over
                    // 0.5 s.
                    LeanTween.moveLocal(_listMarkers[i].gameObject, _facebookMarkerPosition + openOffset * i, 0.5f).setEase(LeanTweenType.easeOutQuart);
                }
                else
                {
                    LeanTween.moveLocal(_listMarkers[i].gameObject, _facebookMarkerPosition + closedOffset * i, 0.5f).setEase(LeanTweenType.easeOutQuart);
                }
            }
        }


        /// <summary>
        /// Changes only alpha, to 0.5 when greyed or 1 otherwise, and keeps each sprite's RGB; null
        /// array entries are skipped.
        /// </summary>
        void SetSpritesGreyed(bool greyedOut)
        {
            if (_spritesForGreyingWhenLocked.Length > 0)
            {
                for (int i = 0; i < _spritesForGreyingWhenLocked.Length; ++i)
                {
                    tk2dSprite s = _spritesForGreyingWhenLocked[i];

                    if (s != null)
                    {
                       s.color = new UnityEngine.Color(s.color.r, s.color.g, s.color.b, greyedOut ? kAlphaGreyed : 1f);
                    }
                }
            }
        }

        void SetFontMat(TMPro.TextMeshPro text, UnityEngine.Material mat)
        {
            if ((mat != null) && (text != null))
            {
                // The material is assigned as the font's shared material, so the ZTest change
                // below applies to that material and to any text that shares it.
                text.fontSharedMaterial = mat;
                text.fontSharedMaterial.SetFloat("_ZTestMode", (float)UnityEngine.Rendering.CompareFunction.LessEqual);
            }
        }

        /// <summary>
        /// True selects the outlined material and false the inactive one; either way the mesh
        /// material is reassigned so the change shows.
        /// </summary>
        void OverrideTheFontMaterials(bool caseDownloaded)
        {
            if (caseDownloaded)
            {
                SetFontMat(_nameText, _outlinedMaterial);
             }
            else
            {
                SetFontMat(_nameText, _outlinedInactiveMaterial);
            }

           _nameText.ReassignMeshMaterial(); 
        }

        /// <summary>
        /// Shows either the closed node or the star node, never both, and mirrors the choice into
        /// the beast Animator's GoldComplete parameter.
        /// </summary>
        void ShowCompletedNode(bool show)
        {
            _completionDisplay.ClosedNode.gameObject.SetActive(show);
            _completionDisplay.StarNode.SetActive(!show);

            if (_beastAnimator != null)
            {
                _beastAnimator.SetBool(_goldCompleteHash, show);
            }
        }

        void SetupBeastIcons(Quest.QuestTier curTier, int percentage, bool fullyComplete)
        {
            // Passes the repeat-visit flag so the icons can tell a first showing from a return to
            // the screen.
            _completionDisplay.BeastIcons.Init(curTier, percentage, _alreadyInitialisedOnce, fullyComplete);
            // The quest completion text shows for any tier between None and Complete, or for
            // Complete when stars are still missing; with tier None it is hidden.
            _completionDisplay.BeastQuestCompletionText.gameObject.SetActive(((curTier != Quest.QuestTier.None && curTier != Quest.QuestTier.Complete) || (curTier == Quest.QuestTier.Complete && !fullyComplete)));
        }

        // when animating the case beast we need to wait a little bit to ensure things line up.
        IEnumerator ApplyBeastState(float delayTime)
        {
            if (delayTime > 0)
            {
                yield return new  WaitForSeconds(delayTime);
            }

            if (_caseData != null && _beastAnimator != null)
            {
                _beastAnimator.SetBool(_beastFoundHash, BeastIdentified);

                if (_alreadyInitialisedOnce && _beastState == BeastAnimationState.CaseBeastGold)
                {
                    // Playing the gold state at normalized time 1 jumps to its last frame, so a
                    // returning visit shows the gold beast without replaying the clip.
                    _beastAnimator.Play(_cachedAnimationHashes[_beastState], 0, 1f);
                }
                else
                {
                    _beastAnimator.Play(_cachedAnimationHashes[_beastState]);
                }
            }
        }

        void InitCompletionPercentText(int numStars, int totalStars, int beastsPercent)
        {
            // Shows earned and total stars through a localised template; the percentage argument
            // is not used here.
            _completionDisplay.CaseCompletionText.text = "quests_completed_out_of".Localise(numStars.ToString(), totalStars.ToString());
        }

        /// <summary>
        /// Hooked to the button in Awake; passes the case bound by the latest Init, so the callback
        /// receives null if Init has not bound a case.
        /// </summary>
        void OnSelection()
        {
            if (_onSelection != null)
            {
                _onSelection(_caseData);
            }
        }
    }
}
