/*
 * Tests that drive the case select scene, the potion brewing popup, the potions tutorial, the
 * hidden-object scene grid and the user's case and potion rules through the running game. Each
 * test calls Start to boot the game systems from a saved-user JSON, usually loads the CaseSelect
 * scene, then finds objects by hierarchy path, simulates clicks and advances time with Run so that
 * delays and tweens finish before it asserts. The helpers read the singleton MainController's user
 * and content, so every test must call Start before using them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CMS;
using Localisation;
using Popups;
using Scenes.CaseSelect;
using TMPro;
using Tutorial;
using Unicorn;
using Unicorn.Scenes.CaseHub;
using Unicorn.Store;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
	/// <summary>
	/// Case select, its buttons, brewing, the potions tutorial, the scene grid, case and potion rules.
	/// </summary>
	public class CaseTests
	{
		/// <summary>
		/// Tutorial id used both to mark the tutorial seen in the saved user and to check
		/// afterwards whether it was viewed.
		/// </summary>
		const string kTutorial = "potions_tutorial";
		/// <summary>
		/// Read on every access rather than cached, so after Start rebuilds the systems it returns
		/// the new user.
		/// </summary>
		static User U => MainController.Instance.User;
		static Case C(string id) => Data.CasesData[id];

		/// <summary>
		/// Saved-user JSON member that marks both hippogriff_01 scenes and its identify element as
		/// completed; with it the user test finds glintmole_02 to be the current open case.
		/// </summary>
		const string kHippogriffDone = "\"_completedCaseElements\": { \"hippogriff_01\": [\"hippogriff_01_scene_1\", \"hippogriff_01_scene_2\", \"hippogriff_01_identify\"] }";

		/// <summary>Starts with a saved user holding these fields (and the potions tutorial seen, if so).</summary>
		static void Start(bool tutorialSeen, string userFields = null)
		{
			// Collects the optional JSON members and drops the nulls so no stray comma is written;
			// for example tutorialSeen true with no userFields gives { "_tutorialsViewed":
			// ["potions_tutorial"] }, while false with no fields gives an empty object.
			var fields = new[] { tutorialSeen ? "\"_tutorialsViewed\": [\"" + kTutorial + "\"]" : null, userFields }.Where(f => f != null);
			TestSupport.StartSystems("{ " + string.Join(", ", fields) + " }");
		}

		/// <summary>
		/// Transform.Find returns null for a path that is not there, so a bad path fails the test
		/// with a NullReferenceException rather than an assertion message.
		/// </summary>
		static T Get<T>(Component root, string path) where T : Component => root.transform.Find(path).GetComponent<T>();
		static string Text(Component root, string path) => Get<TextMeshPro>(root, path).text;
		/// <summary>
		/// Tests use this alpha to tell a ghosted sprite (0.5) from a lit one (1).
		/// </summary>
		static float Alpha(Component root, string path) => Get<tk2dSprite>(root, path).color.a;
		static bool Active(Component root, string path) => root.transform.Find(path).gameObject.activeInHierarchy;
		static void Click(Component root, string path) => Get<tk2dUIItem>(root, path).SimulateClick();
		/// <summary>
		/// A Transform enumerates its children, so this yields the popup's potion rows in sibling
		/// order; the brewing test asserts one row per allowed potion.
		/// </summary>
		static Transform[] Rows() => Find<PotionBrewingPopupUi>().transform.Find("Potions").Cast<Transform>().ToArray();
		static T Find<T>() where T : Object => Object.FindObjectOfType<T>();
		static CMSData Data => MainController.Instance.CMSData;
		static CaseSelectScene Scene => Object.FindObjectOfType<CaseSelectScene>();
		/// <summary>
		/// Gives the label of each quantity widget in a row, for example "x1" for each ingredient
		/// before a brew.
		/// </summary>
		static string[] Quantities(Transform row) => row.GetComponentsInChildren<PotionBrewingQuantity>().Select(q => q.GetComponentInChildren<TextMeshPro>().text).ToArray();

		/// <summary>
		/// The waits in the tests are chosen to land just before or just after a delay or animation
		/// ends, so changing a timing in the game can move these checks.
		/// </summary>
		static void Run(float seconds) => TestSupport.Run(seconds);
		static void Load() => TestSupport.LoadScene("CaseSelect");

		/// <summary>
		/// Loads the scene, opens the brewing popup and waits half a second for it to show.
		/// </summary>
		static void OpenPotions()
		{
			Load();
			Click(Scene, "PotionsButton");
			Run(0.5f);
		}

		[Fact]
		public void PotionsTutorial_ShowsElementsInTurnThenReleasesBackKey()
		{
			// The tutorial is left unseen, so loading CaseSelect starts it.
			Start(false);
			Load();
			TutorialView view = TutorialView.Instance;
			// The first message only appears after a delay, hence the 1.6 second wait.
			Run(1.6f);
			Assert.Equal("tutorial_potions_open".Localise(), Text(view, "Message/Text"));
			Assert.True(Active(view, "Highlight"));

			// Clicking the highlighted button hides the message until the next step is shown.
			Click(Scene, "PotionsButton");
			Assert.False(Active(view, "Message"));
			Run(1.6f);
			Assert.Equal("tutorial_potions_brew".Localise(), Text(view, "Message/Text"));

			// The tutorial already counts as viewed once the first row is brewed, before its
			// remaining popups are shown.
			Click(Rows()[0], "BrewButton");
			Assert.True(U.IsTutorialSequenceViewed(kTutorial));
			Assert.False(Active(view, "Message"));
			// The next popup appears between 3.3 and 3.6 seconds after the brew starts.
			Run(3.3f);
			Assert.False(Active(view, "Popup"));
			Run(0.3f);
			Assert.True(Active(view, "Popup"));
			Assert.Equal("tutorial_potions_brewed".Localise(), Text(view, "Popup/Text"));

			// The tutorial holds the back key until its end.
			EngineLoop.PressBack();
			Run(0.1f);
			// The popup still exists because the tutorial is holding the back key; comparing with
			// == uses Unity's null check, which also treats destroyed objects as null.
			Assert.True(Find<PotionBrewingPopupUi>() != null);
			Click(view, "Popup/Continue");
			Assert.False(Active(view, "Popup"));
			Run(1.1f);
			Assert.Equal("tutorial_potions_more".Localise(), Text(view, "Popup/Text"));
			Click(view, "Popup/Continue");
			Run(1.1f);
			Assert.False(Active(view, "Popup") || Active(view, "Message"));
			// After the last step back closes the popup again.
			EngineLoop.PressBack();
			Run(0.1f);
			Assert.True(Find<PotionBrewingPopupUi>() == null);

			// Reloading the scene shows no tutorial, since it is recorded as viewed.
			Load();
			Run(2f);
			Assert.True(TutorialView.Instance == null);
		}

		[Fact]
		public void PotionsTutorial_LeftMidwayReleasesBackKey()
		{
			Start(false);
			Load();
			Run(1.6f);
			// Opening a case mid-tutorial leaves the scene before the tutorial has finished.
			Click(Object.FindObjectsOfType<CaseSelectButton>().First(b => b.name == "hippogriff_01"), "Button");
			Run(0.1f);
			bool back = false;
			// A fresh back handler that fires proves the tutorial no longer holds the key after
			// its scene was left.
			MainController.Instance.AndroidBackButton.SetBackButton(() => back = true);
			EngineLoop.PressBack();
			Run(0.1f);
			Assert.True(back);
		}

		[Fact]
		public void PotionBrewing_BrewsKnownPotionWithEveryIngredient()
		{
			Start(true);
			OpenPotions();
			Transform[] rows = Rows();
			Assert.Equal(Potion.kAllowedPotionIds.Length, rows.Length);
			Assert.Equal("Chronos Draught", Text(rows[0], "Name"));
			// The starting user owns none of this potion, and each of its two ingredients shows
			// x1.
			Assert.Equal("0", Text(rows[0], "Owned/Wit"));
			Assert.Equal(new[] { "x1", "x1" }, Quantities(rows[0]));
			// An unknown potion's ingredients are ghosted, a known one's lit.
			Assert.All(rows[1].Find("Ingredients").GetComponentsInChildren<PotionBrewingIngredientUi>(), i => Assert.Equal(0.5f, Alpha(i, "Sprite")));
			Assert.Equal(1f, Alpha(rows[0].Find("Ingredients").GetChild(0), "Sprite"));

			Click(rows[0], "BrewButton");
			// UI input stays disabled for the whole brew animation.
			Assert.False(tk2dUIManager.Instance.enabled);
			// While the brew runs, row 2's potion is dimmed to 0.3; after the brew it returns to
			// 0.5, checked below as alpha times two equal to 1.
			Assert.Equal(0.3f, Alpha(rows[2], "PotionParent/Potion"), 3);
			Run(1.2f);
			// After 1.2 seconds an ingredient animation sprite is shown on the brewing row.
			Assert.Contains(rows[0].GetComponentsInChildren<tk2dSprite>(true), s => s.name == "AnimationIngredient" && s.gameObject.activeSelf);
			// By 5.2 seconds in total the animation has ended and input is enabled again.
			Run(4f);
			Assert.True(tk2dUIManager.Instance.enabled);
			// The fill animation must have reached at least 0.95 by the end.
			Assert.True(Get<Renderer>(rows[0], "PotionParent/AnimationPotion").sharedMaterial.GetFloat("_FillAmount") >= 0.95f);
			Assert.Equal("1", Text(rows[0], "Owned/Wit"));
			Assert.Equal(new[] { "x0", "x0" }, Quantities(rows[0]));
			Assert.Equal(1f, Alpha(rows[2], "PotionParent/Potion") * 2f);
			// Loading the saved user shows the brew was written out: one potion made, both recipe
			// ingredients spent, and the phoenix feather, which is not in this recipe, left at 1.
			User saved = User.LoadOrCreate(Data.UserInitialSettings);
			Assert.Equal(1, saved.GetPotionCount("potion_freeze_time"));
			Assert.Equal(0, saved.GetIngredientCount("ingredient_frost_flower"));
			Assert.Equal(0, saved.GetIngredientCount("ingredient_moonstone"));
			Assert.Equal(1, saved.GetIngredientCount("ingredient_phoenix_feather"));

			// Back hides the popup; the potions button shows it again.
			var popup = Find<PotionBrewingPopupUi>();
			Click(popup, "Back");
			Assert.False(popup.gameObject.activeSelf);
			Click(Scene, "PotionsButton");
			Assert.True(popup.gameObject.activeSelf);
		}

		[Fact]
		public void PotionBrewing_CallbacksRunOnceAndShortBrewGoesToStore()
		{
			Start(true);
			Load();
			int started = 0, displayed = 0, setUp = 0;
			// The first callback runs as soon as the tutorial is set up; the other two are counted
			// across two brews below.
			Scene.SetupPotionsTutorial(() => setUp++, () => displayed++, () => started++);
			Assert.Equal(1, setUp);
			// Potions with no effects sprite brew all the same.
			Resources.Load<GameObject>("UI/PotionBrewing/UI_1920x1080").GetComponentsInChildren<tk2dSpriteCollectionData>(true).Single(c => c.name == "PotionFX").spriteNames = new string[0];
			// One extra of each ingredient, on top of the starting stock, is enough for exactly
			// two brews.
			U.AddIngredient("ingredient_frost_flower", 1);
			U.AddIngredient("ingredient_moonstone", 1);
			Click(Scene, "PotionsButton");
			Transform[] rows = Rows();
			Click(rows[0], "BrewButton");
			// Six seconds covers the whole brew animation, which the brewing test shows ending by
			// about 5.2 seconds.
			Run(6f);
			Click(Find<PotionBrewingPopupUi>(), "Back");
			Click(Scene, "PotionsButton");
			Click(rows[0], "BrewButton");
			Run(6f);
			// Two brews make two potions but raise the displayed and started callbacks only once
			// each.
			Assert.Equal(new[] { 1, 1, 2 }, new[] { displayed, started, U.GetPotionCount("potion_freeze_time") });

			// Short of an ingredient: go-to-store opens the store.
			Click(rows[0], "BrewButton");
			// With no ingredients left, brewing raises a prompt in place of a brew.
			PopupUI prompt = Find<PopupUI>();
			Assert.Equal("potion_brewing_cannot_brew_potion".Localise(), Text(prompt, "Title"));
			Assert.Equal("potion_brewing_go_to_store".Localise(), Text(prompt, "Confirm/Label"));
			Click(prompt, "Confirm");
			// Confirming opens the store scrolled to the offers panel, so both sit at the same x
			// position, and the brewing popup is destroyed.
			Assert.Equal(Find<StoreUI>().transform.position.x, Find<OffersPanel>().transform.position.x, 3);
			Assert.True(Find<PotionBrewingPopupUi>() == null);
		}

		[Fact]
		public void PotionBrewing_UnknownPotionGetsAtItsLevelElseNamesIt()
		{
			Start(true);
			Load();
			var popup = PotionBrewingPopupUi.Instantiate(-5f);
			popup.gameObject.SetActive(true);
			// One PotionInfo per allowed potion, with whether the user knows it, an owned count of
			// 0 and each ingredient at quantity 1.
			var infos = Potion.kAllowedPotionIds.Select(id => Data.PotionsData[id]).Select(p => new PotionBrewingPopupUi.PotionInfo(
				U.KnowsPotion(p), p, 0, p.Ingredients.Select(i => new PotionBrewingPopupUi.IngredientInfo(i, 1)).ToArray())).ToArray();
			var got = new List<int>();
			bool back = false;
			// got.Add receives the int that the popup passes when a row's get button is used;
			// clicking row 1 below records 1.
			popup.Init(infos, () => back = true, null, null, got.Add, true);
			Transform[] rows = Rows();
			// Row 1 is an unknown potion the user's level already unlocks, so it offers a get
			// button; row 2 needs level 2, matching the unlock levels 0, 1, 2 in the user test.
			Assert.Equal("potion_brewing_get_button".Localise(), Text(rows[1], "BrewButton/Label"));
			Assert.Equal("potion_brewing_upgrade_available".Localise(), Text(rows[1], "Description"));
			Assert.Equal("potion_brewing_upgrade_available_at_level".Localise("2"), Text(rows[2], "Description"));
			Click(rows[1], "BrewButton");
			// Row 2, still above the user's level, has its button disabled.
			Assert.False(Get<tk2dUIItem>(rows[2], "BrewButton").enabled);
			Assert.Equal(new[] { 1 }, got);

			// The info button fades the description in, then back out.
			Click(rows[0], "InfoButton");
			// The description has fully faded in after 0.6 seconds and has faded back out by 3.2
			// seconds in total.
			Run(0.6f);
			Assert.Equal(1f, Get<TextMeshPro>(rows[0], "Description").color.a);
			Run(2.6f);
			Assert.Equal(0f, Get<TextMeshPro>(rows[0], "Description").color.a);
			Click(popup, "Back");
			Assert.True(back);
		}

		[Fact]
		public void CaseSelect_InitsButtonsAndCallsBackWithCase()
		{
			Start(true, kHippogriffDone);
			Case hippogriff = C("hippogriff_01");
			// Eight friends F0 to F7 whose identified beast counts are max(0, i - 5): F0 to F5
			// have 0, F6 has 1 and F7 has 2.
			FacebookManager.Instance.ListFriends.AddRange(Enumerable.Range(0, 8).Select(i => new FacebookFriend("F" + i, new Server.FriendGameData { FacebookId = "fb" + i, BeastsIdentified = Math.Max(0, i - 5) })));
			Load();
			var buttons = Object.FindObjectsOfType<CaseSelectButton>().ToDictionary(b => b.name);
			CaseSelectButton first = buttons["hippogriff_01"], open = buttons["glintmole_02"], locked = buttons["thunderbird_03"];
			// glintmole_02 is the second case, so its name template is filled with "2".
			Assert.Equal("case_select_name_template".Localise("2"), Text(open, "Button/Tween/Name"));
			var display = open.GetComponentInChildren<CaseCompletionDisplay>();
			// None of its three quests are done, and only the first of its beast icons is lit.
			Assert.Equal("quests_completed_out_of".Localise("0", "3"), display.CaseCompletionText.text);
			Assert.Equal(new[] { 1f, 0.3f, 0.3f }, display.BeastIcons.GetComponentsInChildren<tk2dSprite>().Select(s => s.color.a));
			// The percentage text is set after a short animation, so it is read after 0.6 seconds.
			Run(0.6f);
			Assert.Equal("0%", display.BeastQuestCompletionText.text);
			Assert.Equal("task_list_in_progress".Localise(), Text(open, "Player/PlayerName(Clone)/Name"));
			Assert.False(display.ClosedNode.activeSelf);

			// A locked case shows a lock icon in place of its name, and its sprite is dimmed to
			// 0.5.
			Assert.True(Active(locked, "LockedIcon(Clone)"));
			Assert.False(Active(locked, "Button/Tween/Name"));
			Assert.Equal(0.5f, Alpha(locked, "Button/Tween/Sprite"));

			// A first visit discovering the beast pins five friends with as many beasts as the case index.
			var markers = first.GetComponentsInChildren<FacebookFriendMarker>();
			// Of the six friends with zero beasts, five are pinned on the first case.
			Assert.Equal(5, markers.Length);
			// Clicking a marker spreads the markers, moving marker 2 more than 0.4 to the right; a
			// second click returns it to its closed position.
			Vector3 closed = markers[2].transform.localPosition;
			markers[0].Button.SimulateClick();
			Run(0.6f);
			Assert.True(markers[2].transform.localPosition.x > closed.x + 0.4f);
			markers[0].Button.SimulateClick();
			Run(0.6f);
			Assert.Equal(closed.x, markers[2].transform.localPosition.x, 3);
			// A first visit with nothing to discover, open or locked, pins its friend too.
			Assert.Single(open.GetComponentsInChildren<FacebookFriendMarker>());
			Assert.Single(locked.GetComponentsInChildren<FacebookFriendMarker>());
			// As the second case, only the friend with one beast.
			PlayerPrefs.SetInt("IDedhippogriff_01", 0);
			CaseSelectButton second = NewButton();
			// Given case index 1, the button pins only F6, the one friend with one beast.
			second.Init(hippogriff, 1, c => true, null, true, true, Scene.transform.Find("Cases/FriendMarker").GetComponent<FacebookFriendMarker>(), 0f, false, false, false, null, null);
			Assert.Single(second.GetComponentsInChildren<FacebookFriendMarker>());

			// Clicking the case opens the CaseHub scene with that case set as current.
			Click(first, "Button");
			Run(0.1f);
			Assert.Equal("CaseHub", TestSupport.ActiveScene);
			Assert.Same(hippogriff, MainController.Instance.CaseManager.GetCurrentCase());
		}

		/// <summary>
		/// Clones the scene's hidden button template and activates it, so each Init runs on a fresh
		/// instance.
		/// </summary>
		static CaseSelectButton NewButton()
		{
			var template = Scene.transform.Find("Cases/CaseButton").GetComponent<CaseSelectButton>();
			CaseSelectButton button = Object.Instantiate(template);
			button.gameObject.SetActive(true);
			return button;
		}

		/// <summary>
		/// Wraps Init with index 0 and a download check that always answers downloaded; once and
		/// active go to their own positions. The bool it returns is true only when a downloaded,
		/// active button plays the discovery for the first time.
		/// </summary>
		static bool Init(CaseSelectButton button, Case caseDef, bool downloaded, bool once, bool active = true) =>
			button.Init(caseDef, 0, c => downloaded, null, true, active, null, 0f, once, false, false, null, null);

		/// <summary>
		/// Hash of the Beast animator's current state on layer 0, compared against
		/// Animator.StringToHash of a state name.
		/// </summary>
		static int BeastState(CaseSelectButton b) => Get<Animator>(b, "Beast").GetCurrentAnimatorStateInfo(0).shortNameHash;

		[Fact]
		public void CaseButton_NotDownloadedCompletedAndDiscovered()
		{
			// The saved first name is shown on the current open case's player marker.
			Start(true, "\"_identity\": { \"FirstName\": \"Ada\" }, " + kHippogriffDone);
			Load();
			Case hippogriff = C("hippogriff_01");
			Assert.Equal("Ada", Text(Object.FindObjectsOfType<CaseSelectButton>().First(b => b.name == "glintmole_02"), "Player/PlayerName(Clone)/Name"));
			CaseSelectButton button = NewButton();
			// A case that is not downloaded shows the download icon and a dimmed sprite, does not
			// set BeastFound and shows no beast icons.
			Assert.False(Init(button, hippogriff, false, false));
			Run(0.1f);
			Assert.True(Active(button, "Download"));
			Assert.Equal(0.5f, Alpha(button, "Button/Tween/Sprite"));
			Assert.False(Get<Animator>(button, "Beast").GetBool(Animator.StringToHash("BeastFound")));
			Assert.Empty(button.GetComponentInChildren<CaseCompletionDisplay>(true).BeastIcons.GetComponentsInChildren<tk2dSprite>());

			// The scene's own button has played the discovery: forget it.
			PlayerPrefs.SetInt("IDedhippogriff_01", 0);
			// An inactive button returns false; the first active one returns true and sets the key
			// to 1, after which the next returns false.
			Assert.False(Init(NewButton(), hippogriff, true, false, false));
			Assert.True(Init(NewButton(), hippogriff, true, false));
			Assert.Equal(1, PlayerPrefs.GetInt("IDedhippogriff_01", 0));
			Assert.False(Init(NewButton(), hippogriff, true, false));
			button = NewButton();
			Init(button, hippogriff, true, true);
			Run(0.1f);
			// Closed needs the quests too, so the elements alone leave the stars showing.
			Assert.False(button.GetComponentInChildren<CaseCompletionDisplay>().ClosedNode.activeSelf);
			Assert.Equal(Animator.StringToHash("CaseBeastLoop"), BeastState(button));

			// Completing every quest as well as every element closes the case, hides the stars and
			// turns the beast gold.
			foreach (Quest quest in hippogriff.Quests) {
				U.CompleteQuest(hippogriff, quest);
			}
			button = NewButton();
			Init(button, hippogriff, true, true);
			Run(0.1f);
			var display = button.GetComponentInChildren<CaseCompletionDisplay>();
			Assert.True(display.ClosedNode.activeSelf && !display.StarNode.activeSelf);
			Assert.Equal("case_select_case_completed".Localise(), display.ClosedText.text);
			Assert.Equal(Animator.StringToHash("CaseBeastGold"), BeastState(button));
		}

		/// <summary>
		/// Builds a scene grid from a bonus entry repeated three times plus the given number of new
		/// scene entries. Both selection callbacks feed the same picked list and popups collects
		/// each popup request. The case number is 1 plus the case's position among the content's
		/// case keys, so hippogriff_01 shows #01.
		/// </summary>
		static HiddenObjectSelectionUI Grid(Case caseDef, int scenes, out List<object> picked, out List<HiddenObjectScenePopup.Params> popups)
		{
			var ui = TestSupport.Spawn<HiddenObjectSelectionUI>("UI/CaseHub/SceneSelection_1920x1080");
			var bonus = new HiddenObjectSceneEntry(null, HiddenObjectSceneEntry.Flag.IsBonus, 0f, -1, new HiddenObjectSceneEntry.BonusSceneInfo(Data.HiddenObjectSceneBonusDefinitionData[caseDef.Id + "_bonus_1"]));
			var entries = Enumerable.Range(1, scenes).Select(i => new HiddenObjectSceneEntry(Data.HiddenObjectSceneDefinitionsData[caseDef.Id + "_scene_" + i], HiddenObjectSceneEntry.Flag.IsNew, 0.5f, 1200, null)).ToArray();
			var p = picked = new List<object>();
			var q = popups = new List<HiddenObjectScenePopup.Params>();
			ui.Init(entries, new[] { bonus, bonus, bonus }, p.Add, p.Add, q.Add, null, ui.transform.Find("Thumbnails").GetComponent<tk2dSpriteCollectionData>(), 1 + Array.IndexOf(Data.CasesData.Keys.ToArray(), caseDef.Id), 9);
			return ui;
		}

		[Fact]
		public void SceneGrid_LaysOutPanelsAndHandsBackEntries()
		{
			Start(true);
			Case glintmole = C("glintmole_02");
			MainController.Instance.CaseManager.SetCurrentCase(glintmole);
			HiddenObjectSelectionUI ui = Grid(glintmole, 2, out var picked, out var popups);
			var panels = ui.transform.Find("Grid").GetComponentsInChildren<HiddenObjectSelectionPanelUI>();
			// Glintmole with two scenes fills all nine panels.
			Assert.Equal(9, panels.Length);
			Vector3 origin = ui.transform.Find("Grid/Panel").position;
			// Panel 3 sits 3.6 right of and 2.4 below the first panel; panel 6 is 7.2 plus a
			// further 0.8 to the right, and panel 8 is 4.8 below.
			Assert.Equal(new Vector3(origin.x + 3.6f, origin.y - 2.4f, origin.z), panels[3].transform.position);
			Assert.Equal(origin.x + 7.2f + 0.8f, panels[6].transform.position.x, 3);
			Assert.Equal(origin.y - 4.8f, panels[8].transform.position.y, 3);
			// Panel 1 is new and shows scene 2, panel 2 is locked with no thumbnail, and panel 6
			// shows scene 1.
			Assert.True(Active(panels[1], "New") && !Active(panels[1], "Locked"));
			Assert.True(Active(panels[2], "Locked") && !Active(panels[2], "Thumbnail"));
			Assert.Equal("glintmole_02_scene_2", Get<tk2dSprite>(panels[1], "Thumbnail").CurrentSprite.name);
			Assert.Equal("glintmole_02_scene_1", Get<tk2dSprite>(panels[6], "Thumbnail").CurrentSprite.name);
			Assert.Equal(3, ui.transform.Find("Grid").Cast<Transform>().Count(t => t.name.StartsWith("RowBackground")));
			Assert.Equal("The Glintmole", Text(ui, "Title"));
			Assert.Equal("#02", Text(ui, "Header/CaseNumber"));
			Assert.Equal("9", Text(ui, "Header/StarCount"));
			Assert.Equal("0", Text(ui, "Header/Seals"));
			// The seal count updates at once when a quest is completed, without building the grid
			// again.
			U.CompleteQuest(glintmole, glintmole.Quests[0]);
			Assert.Equal("1", Text(ui, "Header/Seals"));

			panels[6].GetComponent<tk2dUIItem>().SimulateClick();
			panels[0].GetComponent<tk2dUIItem>().SimulateClick();
			// The first popup raised is for a bonus entry.
			Assert.True(popups[0].Entry.IsSet(HiddenObjectSceneEntry.Flag.IsBonus));
			// Playing each popup hands its definition back through the selection callbacks, so
			// picked holds the bonus definition and then the scene definition.
			popups[0].OnPlay(popups[0].Entry);
			popups[1].OnPlay(popups[1].Entry);
			Assert.Equal(new object[] { popups[0].Entry.BonusScene.BonusSceneDefinition, popups[1].Entry.Definition }, picked);
		}

		[Fact]
		public void SceneGrid_HippogriffGetsTwoScenesAndOneBonus()
		{
			Start(true);
			HiddenObjectSelectionUI ui = Grid(C("hippogriff_01"), 2, out var picked, out var popups);
			// With the same two scenes, the hippogriff grid builds only three panels.
			Assert.Equal(3, ui.transform.Find("Grid").GetComponentsInChildren<HiddenObjectSelectionPanelUI>().Length);
			Assert.Equal("#01", Text(ui, "Header/CaseNumber"));
		}

		[Fact]
		public void User_CaseProgressQuestTiersAndStars()
		{
			Start(false, kHippogriffDone);
			Case hippogriff = C("hippogriff_01");
			// With the hippogriff done, glintmole_02 is the current open case and its beast is not
			// yet identified.
			Assert.Same(C("glintmole_02"), U.GetCurrentOpenCase());
			Assert.True(U.IsBeastIdentified(hippogriff) && U.AllCaseElementsComplete(hippogriff) && !U.IsBeastIdentified(C("glintmole_02")));
			Assert.Equal(Quest.QuestTier.Bronze, U.GetActiveQuestTier(hippogriff));
			var stars = new List<string>();
			// Each event records the case id joined with the new star total, so one star on
			// hippogriff_01 reads "hippogriff_011".
			U.OnStarTotalChange += (id, n) => stars.Add(id + n);
			U.CompleteQuest(hippogriff, hippogriff.Quests[0]);
			// Completing the same quest twice raises the event once and leaves the total at one
			// star.
			U.CompleteQuest(hippogriff, hippogriff.Quests[0]);
			Assert.Equal(new[] { "hippogriff_011" }, stars);
			Assert.Equal(Quest.QuestTier.Silver, U.GetActiveQuestTier(hippogriff));
			// With one quest done, the Bronze tier reads 100 percent and the Complete tier 33, one
			// of three; the None tier reads 0.
			Assert.Equal(100, U.GetQuestCompletionPercentageByTier(hippogriff, Quest.QuestTier.Bronze));
			Assert.Equal(33, U.GetQuestCompletionPercentageByTier(hippogriff, Quest.QuestTier.Complete));
			Assert.Equal(0, U.GetQuestCompletionPercentageByTier(hippogriff, Quest.QuestTier.None));
			// The star is saved, so a freshly loaded user sees it too.
			Assert.Equal(1, User.LoadOrCreate(Data.UserInitialSettings).GetStarsForCase("hippogriff_01"));
			Assert.Equal(0, U.GetStarsForCase("glintmole_02"));
		}

		[Fact]
		public void User_PotionRecipesLevelsAndBrewing()
		{
			Start(false);
			// The allowed potions unlock at levels 0, 1 and 2, and a new user is at the level for
			// the first two only.
			Assert.Equal(new[] { 0, 1, 2 }, Potion.kAllowedPotionIds.Select(U.GetLevelRequiredForPotionUnlock));
			Assert.Equal(new[] { true, true, false }, Potion.kAllowedPotionIds.Select(U.AtLevelRequiredForPotionUnlock));
			Assert.True(U.KnowsPotion(Data.PotionsData["potion_freeze_time"]));
			Assert.False(U.KnowsPotion(Data.PotionsData["potion_max_out_multiplier"]));
			// Holding phoenix feathers does not make an unknown potion brewable.
			U.AddIngredient("ingredient_phoenix_feather", 3);
			Assert.False(U.CanUserBrewThisPotion("potion_max_out_multiplier"));
			Assert.False(U.BrewPotion("potion_max_out_multiplier"));

			// A new user can brew freeze time once from the starting stock.
			Assert.True(U.BrewPotion("potion_freeze_time"));
			// A moonstone alone is not enough; the frost flower is needed too.
			U.AddIngredient("ingredient_moonstone", 1);
			Assert.False(U.CanUserBrewThisPotion("potion_freeze_time"));
			U.AddIngredient("ingredient_frost_flower", 1);
			// Adding -5 to the one potion held leaves the count at 0, not -4.
			U.AddPotion("potion_freeze_time", -5);
			Assert.True(U.CanUserBrewThisPotion("potion_freeze_time"));
			Assert.Equal(0, U.GetPotionCount("potion_freeze_time"));
		}
	}
}
