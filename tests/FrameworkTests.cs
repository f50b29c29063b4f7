/*
 * Runs start-up, scene changes, the saved user, energy recharge, prompts, the back key and several
 * stand-alone popups through the engine loop. Most facts start from TestSupport.StartSystems,
 * optionally with saved user JSON, and reach into MainController for the user, the popup
 * controller and the back button. Prefab-based UI is spawned from its resource path, found by
 * child name and driven with simulated clicks and touches. State is checked after TestSupport.Run
 * advances time, which is when scene loads, fades and destruction take effect.
 */
using System;
using System.IO;
using System.Linq;
using Popups;
using TMPro;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// Start-up, scenes, prompts, the back key, the user's core rules and the stand-alone UI pieces.
	/// </summary>
	public class FrameworkTests
	{
		/// <summary>
		/// Searches the whole hierarchy, inactive objects included, and returns the first component
		/// whose object has the given name. First throws InvalidOperationException when nothing
		/// matches, which fails the fact.
		/// </summary>
		static T Child<T>(Component root, string name) where T : Component =>
			root.GetComponentsInChildren<T>(true).First(c => c.name == name);

		static string Text(Component root, string name) => Child<TextMeshPro>(root, name).text;

		/// <summary>
		/// Unity's overloaded == reports destroyed components as null, so this is true once the
		/// object has been destroyed.
		/// </summary>
		static bool Gone(Component c) => c == null;

		/// <summary>
		/// The bootstrap scene waits before loading the logo: it is still on Bootstrap after 1.5 s
		/// and on Logo by 1.7 s.
		/// </summary>
		[Fact]
		public void Boot_LoadsLogoAfterScaledDelay()
		{
			TestSupport.NewGame();
			TestSupport.LoadScene("Bootstrap");
			TestSupport.Run(1.5f);
			Assert.Equal("Bootstrap", TestSupport.ActiveScene);
			TestSupport.Run(0.2f);
			Assert.Equal("Logo", TestSupport.ActiveScene);
		}

		/// <summary>
		/// Within 0.1 s, start-up builds a user from CMS initial settings, writes user.json to
		/// persistentDataPath and moves to Intro.
		/// </summary>
		[Fact]
		public void Startup_CreatesAndSavesUserThenLoadsIntro()
		{
			TestSupport.NewGame();
			TestSupport.LoadScene("Startup");
			TestSupport.Run(0.1f);
			Assert.Equal("Intro", TestSupport.ActiveScene);

			MainController main = MainController.Instance;
			CMS.UserInitialSettings initial = main.CMSData.UserInitialSettings;
			Assert.Equal(initial.HardCurrency, main.User.GetHardCurrency());
			Assert.Equal(initial.SoftCurrency, main.User.GetSoftCurrency());
			Assert.Equal(initial.Energy, main.User.CurrentEnergy);
			Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "user.json")));
		}

		/// <summary>
		/// A separate LoadOrCreate sees the currency changes and the viewed tutorial, so each
		/// change is written to storage, not only kept in memory.
		/// </summary>
		[Fact]
		public void User_ChangesAreSavedAndReloaded()
		{
			MainController main = TestSupport.StartSystems();
			main.User.AddHardCurrency(-5);
			main.User.AddSoftCurrency(20);
			main.User.TutorialSequenceViewed("potions");

			var reloaded = Unicorn.User.LoadOrCreate(main.CMSData.UserInitialSettings);
			Assert.Equal(main.CMSData.UserInitialSettings.HardCurrency - 5, reloaded.GetHardCurrency());
			Assert.Equal(main.CMSData.UserInitialSettings.SoftCurrency + 20, reloaded.GetSoftCurrency());
			Assert.True(reloaded.IsTutorialSequenceViewed("potions"));
		}

		[Fact]
		public void Energy_RechargesOnePointPerIntervalUpToMaximum()
		{
			MainController probe = TestSupport.StartSystems();
			CMS.EnergySettings settings = probe.CMSData.EnergySettings;
			int max = settings.MaximumEnergy, interval = settings.RechargeSeconds;
			// A recharge begun 2.5 intervals ago at max-3 has earned 2 points, giving max-1, with
			// half an interval left on the third. The ranges allow a couple of seconds for
			// rounding and elapsed time.
			string started = DateTime.UtcNow.AddSeconds(-2.5 * interval).ToString("o");

			MainController main = TestSupport.StartSystems("{ \"_energy\": " + (max - 3) + ", \"_rechargeStart\": \"" + started + "\" }");
			Assert.Equal(max - 1, main.User.CurrentEnergy);
			Assert.InRange(main.User.CalculateSecondsUntilNextRecharge(), interval / 2 - 2, interval / 2 + 1);
			// Spending below the maximum keeps the running recharge; a grant up to the maximum ends it.
			main.User.AddEnergy(-2);
			Assert.InRange(main.User.CalculateSecondsUntilNextRecharge(), interval / 2 - 2, interval / 2 + 1);
			main.User.AddEnergy(3);
			Assert.Equal(0, main.User.CalculateSecondsUntilNextRecharge());

			// Ten intervals from max-1 would earn 10 points, but recharging stops at the maximum
			// and the timer reads 0.
			main = TestSupport.StartSystems("{ \"_energy\": " + (max - 1) + ", \"_rechargeStart\": \"" + DateTime.UtcNow.AddSeconds(-10 * interval).ToString("o") + "\" }");
			Assert.Equal(max, main.User.CurrentEnergy);
			Assert.Equal(0, main.User.CalculateSecondsUntilNextRecharge());

			// Grants go above the maximum; spending from full starts a new recharge.
			main.User.AddEnergy(5);
			Assert.Equal(max + 5, main.User.CurrentEnergy);
			// Spending 6 from max+5 leaves max-1 and starts a fresh full interval.
			main.User.AddEnergy(-6);
			Assert.Equal(max - 1, main.User.CurrentEnergy);
			Assert.InRange(main.User.CalculateSecondsUntilNextRecharge(), interval - 2, interval);
		}

		/// <summary>
		/// Loading the outro hides the stat bar and plays BrowsingMenus. Its button plays Click and
		/// loads Intro within 0.1 s.
		/// </summary>
		[Fact]
		public void Outro_HidesStatBarPlaysMusicAndFinishesToIntro()
		{
			MainController main = TestSupport.StartSystems();
			TestSupport.LoadScene("Outro");
			Assert.False(main.GetUserStatUI().gameObject.activeSelf);
			Assert.True(TestSupport.Playing(MusicPlayer.Instance, "BrowsingMenus"));

			UnityEngine.Object.FindObjectOfType<OutroScene>().GetComponentInChildren<tk2dUIItem>().SimulateClick();
			Assert.True(TestSupport.Playing(GlobalAudio.Instance, "Click"));
			TestSupport.Run(0.1f);
			Assert.Equal("Intro", TestSupport.ActiveScene);
		}

		/// <summary>
		/// Each prompt variant is shown, then checked for its texts and visible buttons.
		/// Confirming, cancelling or HidePrompt runs the matching action and destroys the popup
		/// within 0.1 s.
		/// </summary>
		[Fact]
		public void Prompts_ShowRunActionsAndHide()
		{
			MainController main = TestSupport.StartSystems();
			int confirmed = 0, cancelled = 0;
			main.PopupController.Game.ShowPrompt("Title", "Body", "Yes", () => confirmed++, "No", () => cancelled++);
			TestSupport.Run(0.1f);
			PopupUI popup = UnityEngine.Object.FindObjectOfType<PopupUI>();
			// Title and body go to the Title and Text labels. The confirm and cancel captions go
			// to the Label under each button.
			Assert.Equal(new[] { "Title", "Body", "Yes", "No" }, new[] { Text(popup, "Title"), Text(popup, "Text"), Text(Child<Transform>(popup, "Confirm"), "Label"), Text(Child<Transform>(popup, "Cancel"), "Label") });
			Assert.False(Child<Transform>(popup, "Close").gameObject.activeSelf);
			Child<tk2dUIItem>(popup, "Confirm").SimulateClick();
			TestSupport.Run(0.1f);
			Assert.Equal(1, confirmed);
			Assert.True(Gone(popup));

			main.PopupController.Game.ShowPrompt("Title", "Body", "Yes", () => confirmed++, "No", () => cancelled++);
			popup = UnityEngine.Object.FindObjectOfType<PopupUI>();
			Child<tk2dUIItem>(popup, "Cancel").SimulateClick();
			TestSupport.Run(0.1f);
			Assert.Equal(new[] { 1, 1 }, new[] { confirmed, cancelled });
			Assert.True(Gone(popup));

			// A notice without labels shows only its close button; HidePrompt removes it.
			main.PopupController.Game.ShowPrompt("Device Only", "Notice");
			popup = UnityEngine.Object.FindObjectOfType<PopupUI>();
			Assert.True(Child<Transform>(popup, "Close").gameObject.activeSelf);
			Assert.False(Child<Transform>(popup, "Confirm").gameObject.activeSelf);
			main.PopupController.Game.HidePrompt();
			TestSupport.Run(0.1f);
			Assert.True(Gone(popup));

			// A notice's close button cancels; its back action holds the back key until it closes.
			int backs = 0;
			main.AndroidBackButton.SetBackButton(() => backs += 10);
			// The prompt's back action replaces the held one, so the first press adds 1. The close
			// button cancels (cancelled 1 to 2) and restores the earlier action, so the next press
			// adds 10, ending at [2, 11].
			main.PopupController.Game.ShowPrompt("Notice", "Body", null, null, null, () => cancelled++, () => backs++);
			EngineLoop.PressBack();
			TestSupport.Run(0.1f);
			Child<tk2dUIItem>(UnityEngine.Object.FindObjectOfType<PopupUI>(), "Close").SimulateClick();
			TestSupport.Run(0.1f);
			EngineLoop.PressBack();
			TestSupport.Run(0.1f);
			Assert.Equal(new[] { 2, 11 }, new[] { cancelled, backs });

			PopupUI handed = null;
			// This overload hands the loaded popup over still inactive. ShowPrompt(p) then shows
			// it, and the confirm click runs its handler at once with no frame needed, taking
			// confirmed to 2.
			main.PopupController.Game.ShowPrompt(p => {
				handed = p;
				Assert.False(p.gameObject.activeSelf);
				p.Init("Error", "Retry?", "Retry", "Cancel", false);
				p.OnConfirm += () => confirmed++;
				main.PopupController.Game.ShowPrompt(p);
			}, "UI/GenericPopup/UI_1920x1080");
			Assert.True(handed.gameObject.activeSelf);
			Assert.Equal("Retry?", Text(handed, "Text"));
			Child<tk2dUIItem>(handed, "Confirm").SimulateClick();
			Assert.Equal(2, confirmed);
		}

		/// <summary>
		/// A held back action runs on a press only while the back button is neither blocked nor
		/// flagged for an active tutorial controller.
		/// </summary>
		[Fact]
		public void BackKey_RunsHeldActionUnlessBlocked()
		{
			MainController main = TestSupport.StartSystems();
			int backs = 0;
			main.AndroidBackButton.SetBackButton(() => backs++);
			EngineLoop.PressBack();
			TestSupport.Run(0.1f);
			Assert.Equal(1, backs);

			main.AndroidBackButton.SetBackButtonBlocked(true);
			EngineLoop.PressBack();
			TestSupport.Run(0.1f);
			main.AndroidBackButton.SetBackButtonBlocked(false);
			main.AndroidBackButton.FlagTutorialControllerActive(true);
			EngineLoop.PressBack();
			TestSupport.Run(0.1f);
			Assert.Equal(1, backs);
		}

		/// <summary>
		/// A scene loaded through TestSupport rather than Unicorn.SceneManager leaves the current
		/// scene as CaseHub. After moving to Intro, CaseHub is the previous scene, and a new game
		/// resets it to Logo.
		/// </summary>
		[Fact]
		public void Scenes_RememberThePreviousOneUntilTheGameEnds()
		{
			TestSupport.NewGame();
			Unicorn.SceneManager.LoadScene(Unicorn.SceneManager.SceneName.CaseHub);
			TestSupport.Run(0.1f);
			TestSupport.LoadScene("RubGame");
			Assert.Equal(Unicorn.SceneManager.SceneName.CaseHub, Unicorn.SceneManager.DetermineCurrentScene());
			Unicorn.SceneManager.LoadScene(Unicorn.SceneManager.SceneName.Intro);
			TestSupport.Run(0.1f);
			Assert.Equal(Unicorn.SceneManager.SceneName.CaseHub, Unicorn.SceneManager.GetPreviousScene());

			TestSupport.NewGame();
			Assert.Equal(Unicorn.SceneManager.SceneName.Logo, Unicorn.SceneManager.GetPreviousScene());
		}

		/// <summary>
		/// At the trigger level, the level-up popup fades its level text in from alpha 0 to 1
		/// within 0.5 s and plays LevelUpSound. Continue runs its callback only after a delay and
		/// then destroys the popup.
		/// </summary>
		[Fact]
		public void LevelUp_ShowsFadesContinuesAndAsksForRatingOnce()
		{
			int level = TestSupport.StartSystems().CMSData.RateAppSettings.TriggerLevel;
			MainController main = TestSupport.StartSystems("{ \"_level\": " + level + " }");
			int continued = 0;
			for (int round = 0; round < 2; round++) {
				var popup = TestSupport.Spawn<LevelUpPopupUi>("UI/LevelUpPopup/UI_1920x1080");
				popup.Init(() => continued++);
				Assert.Equal(0f, Child<TextMeshPro>(popup, "Level").color.a);
				TestSupport.Run(0.5f);
				Assert.Equal(main.User.GetLevel().ToString(), Text(popup, "Level"));
				Assert.Equal(main.CMSData.EnergySettings.EnergyRewardedPerLevelUp.ToString("N0", Localisation.Locale.Culture), Text(popup, "Energy"));
				Assert.Equal(1f, Child<TextMeshPro>(popup, "Level").color.a);
				Assert.True(TestSupport.Playing(GlobalAudio.Instance, "LevelUpSound"));

				Child<tk2dUIItem>(popup, "Continue").SimulateClick();
				// Right after the click the callback has not run yet, so the count still equals
				// the round.
				Assert.Equal(round, continued);
				TestSupport.Run(0.5f);
				Assert.Equal(round + 1, continued);
				Assert.True(Gone(popup));
				// The rating prompt appears after the first level-up only and is not asked again
				// in the second round.
				Assert.Equal(round == 0 ? 1 : 0, UnityEngine.Object.FindObjectsOfType<PopupUI>().Length);
				main.PopupController.Game.HidePrompt();
				TestSupport.Run(0.1f);
			}

			// Asked exactly at the trigger level, or at or above it when so set; never when level-ups do not trigger.
			foreach (var (offset, orAbove, afterLevelUp, asks) in new[] { (-1, true, true, false), (0, false, true, true), (1, true, true, true), (1, false, true, false), (0, true, false, false) }) {
				// Each case restarts at a level relative to the trigger and swaps in rate-app
				// settings loaded from JSON through the property's setter, with store URL u.
				main = TestSupport.StartSystems("{ \"_level\": " + (level + offset) + " }");
				typeof(CMS.CMSData).GetProperty("RateAppSettings").SetValue(main.CMSData, CMS.CMSData.Load("{ 'rate_app_settings': { 'x': { 'trigger_level': " + level +
					", 'trigger_after_level_up': " + afterLevelUp.ToString().ToLower() + ", 'trigger_for_greater_than_or_equal_level': " + orAbove.ToString().ToLower() + ", 'store_url': 'u' } } }").RateAppSettings);
				var popup = TestSupport.Spawn<LevelUpPopupUi>("UI/LevelUpPopup/UI_1920x1080");
				popup.Init(null);
				TestSupport.Run(0.5f);
				Child<tk2dUIItem>(popup, "Continue").SimulateClick();
				TestSupport.Run(0.5f);
				Assert.Equal(asks ? 1 : 0, UnityEngine.Object.FindObjectsOfType<PopupUI>().Length);
				// Confirming the rating prompt logs the store URL.
				if (asks) Assert.Contains("[url] u", TestSupport.Logged(() => Child<tk2dUIItem>(UnityEngine.Object.FindObjectOfType<PopupUI>(), "Confirm").SimulateClick()));
			}
		}

		/// <summary>
		/// During a one-second energy trail, tk2d input is off and the back key is blocked. The
		/// counters move 30 points, and the callback and unblocking come later, once the particles
		/// have finished.
		/// </summary>
		[Fact]
		public void RewardTrail_FliesCountsBlocksInputAndBackKeyThenCallsBack()
		{
			MainController main = TestSupport.StartSystems();
			TextMeshPro fromText = new GameObject("From").AddComponent<TextMeshPro>(), toText = new GameObject("To").AddComponent<TextMeshPro>();
			fromText.text = "100";
			toText.text = "20";
			Transform trail = main.GlobalFXController.transform.Cast<Transform>().First(t => t.name.StartsWith("EnergyTrail"));
			bool done = false;
			main.GlobalFXController.PlayTrailEffect(GlobalFXController.FXTrails.Energy, new Vector3(-4, 0, 0), new Vector3(4, 0, 0), 1f, () => done = true, 30, fromText, toText, blockTutorialPause: true);
			Assert.False(tk2dUIManager.Instance.enabled);
			Assert.True(main.AndroidBackButton.IsBackButtonBlocked);

			TestSupport.Run(0.5f);
			// The trail is more than 0.5 off the straight line y = 0 between its ends, so it flies
			// a curve.
			Assert.True(Math.Abs(trail.position.y) > 0.5f);
			// Halfway, both counts lie strictly between their ends: 100 toward 70 and 20 toward
			// 50.
			Assert.InRange(int.Parse(fromText.text), 71, 99);
			Assert.InRange(int.Parse(toText.text), 21, 49);
			TestSupport.Run(0.6f);
			// By 1.1 s the trail sits exactly on the end point at EffectZDepth and the counts are
			// final, yet the callback has not run.
			Assert.Equal(new Vector3(4, 0, main.GlobalFXController.EffectZDepth), trail.position);
			Assert.Equal(new[] { "70", "50" }, new[] { fromText.text, toText.text });
			Assert.False(done);
			Assert.False(tk2dUIManager.Instance.enabled);

			TestSupport.Run(0.9f);
			Assert.True(done);
			Assert.True(tk2dUIManager.Instance.enabled);
			Assert.All(trail.GetComponentsInChildren<ParticleSystem>(true), p => Assert.False(p.IsAlive()));
			Assert.False(main.AndroidBackButton.IsBackButtonBlocked);
		}

		/// <summary>
		/// Init leaves the results hidden until ShowScoreAnimation brings in the shaded background
		/// and rank. The score counts up while the stat bar shows and input is off. Input returns
		/// and the stat bar hides before Continue is clickable, and the shade fades out after it.
		/// </summary>
		[Fact]
		public void MinigameResults_CountsUpFliesEnergyAndContinues()
		{
			MainController main = TestSupport.StartSystems();
			var results = TestSupport.Spawn<MinigameResultsUI>("UI/MinigameResults/UI_1920x1080");
			int continued = 0;
			results.Init(() => continued++);
			Assert.False(results.gameObject.activeSelf);
			results.ShowScoreAnimation(1234, "Gold");
			AbstractBackground background = UnityEngine.Object.FindObjectOfType<AbstractBackground>();
			TestSupport.Run(0.6f);
			Assert.True(results.gameObject.activeSelf);
			Assert.Equal(1f, Child<tk2dSprite>(background, "Shade").color.a);
			Assert.Equal("Gold", Text(results, "Rank"));
			TestSupport.Run(1.7f);
			Assert.Equal(1234.ToString("N0", Localisation.Locale.Culture), Text(results, "Score"));
			Assert.True(main.GetUserStatUI().gameObject.activeSelf);
			Assert.False(tk2dUIManager.Instance.enabled);

			TestSupport.Run(2f);
			Assert.True(tk2dUIManager.Instance.enabled);
			Assert.False(main.GetUserStatUI().gameObject.activeSelf);
			Child<tk2dUIItem>(results, "Continue").SimulateClick();
			Assert.Equal(1, continued);
			Assert.True(TestSupport.Playing(GlobalAudio.Instance, "Click"));
			TestSupport.Run(2.6f);
			Assert.Equal(0f, Child<tk2dSprite>(background, "Shade").color.a);
		}

		/// <summary>
		/// In both passes the popup opens with the spinner shown and confirm and error hidden, and
		/// SetIcon(true, true) switches to the error icon. After confirming, the popup and its
		/// background are destroyed only when SetDestroyOnConfirm was true.
		/// </summary>
		[Fact]
		public void DownloadingPopup_ShowsIconsConfirmsAndTearsDown()
		{
			TestSupport.StartSystems();
			foreach (bool destroy in new[] { true, false }) {
				var popup = TestSupport.Spawn<DownloadingPopup>("UI/DownloadingPopup/UI_1920x1080");
				int confirmed = 0;
				popup.Init("Downloading", "Please wait", "OK", () => confirmed++);
				Assert.Equal(new[] { "Downloading", "Please wait", "OK" }, new[] { Text(popup, "Title"), Text(popup, "Message"), Text(popup, "Label") });
				Assert.True(Child<Transform>(popup, "Spinner").gameObject.activeSelf && Child<Transform>(popup, "SpinnerIcon").gameObject.activeSelf);
				Assert.False(Child<Transform>(popup, "Confirm").gameObject.activeSelf || Child<Transform>(popup, "ErrorIcon").gameObject.activeSelf);

				popup.SetIcon(true, true);
				Assert.Equal(new[] { false, false, true }, new[] { "SpinnerIcon", "Spinner", "ErrorIcon" }.Select(n => Child<Transform>(popup, n).gameObject.activeSelf));
				popup.SetSingleConfirmButtonActive(true);
				popup.SetDestroyOnConfirm(destroy);
				AbstractBackground background = UnityEngine.Object.FindObjectOfType<AbstractBackground>();
				Child<tk2dUIItem>(popup, "Confirm").SimulateClick();
				Assert.Equal(1, confirmed);
				TestSupport.Run(1f);
				Assert.Equal(destroy, Gone(popup));
				Assert.Equal(destroy, Gone(background));
			}
		}

		[Fact]
		public void NameWheel_DragsSettlesSpinsAndRandomizes()
		{
			TestSupport.StartSystems();
			var wheel = TestSupport.Spawn<ContainerScroll>("UI/NameWheel/UI_1920x1080");
			Transform content = wheel.transform.Find("Content"), glow = wheel.transform.Find("NameGlow");
			wheel.Init(1f);
			Assert.Equal(6, wheel.GetIndexChosenName());

			float before = content.GetChild(0).position.y;
			// Drags down 300 pixels from the screen centre in ten 30-pixel moves, one frame each,
			// then releases so the wheel coasts.
			EngineLoop.TouchDown(new Vector2(960, 540));
			for (int i = 1; i <= 10; i++) {
				EngineLoop.TouchMove(new Vector2(960, 540 - 30 * i));
				TestSupport.Run(1 / 30f);
			}
			EngineLoop.TouchUp(new Vector2(960, 240));
			TestSupport.Run(1 / 30f);
			Assert.NotEqual(before, content.GetChild(0).position.y);
			TestSupport.Run(6f);
			int chosen = wheel.GetIndexChosenName();
			Assert.NotEqual(6, chosen);
			// Once settled, the chosen entry lies between 0.5 below and 0.1 above the glow, and no
			// entry strays past ±6.01.
			Assert.InRange(content.GetChild(chosen).position.y, glow.position.y - 0.5f, glow.position.y + 0.1f);
			Assert.All(content.Cast<Transform>(), t => Assert.InRange(t.position.y, -6.01f, 6.01f));

			wheel.OnArrowDownPressed();
			TestSupport.Run(0.3f);
			// Holding the down arrow for 0.3 s moves the wheel, and it settles on a new chosen
			// name.
			wheel.OnArrowDownReleased();
			TestSupport.Run(6f);
			Assert.NotEqual(chosen, wheel.GetIndexChosenName());
			Assert.True(wheel.IsNameChosen());

			// 12 names: the target is 3 entries on; the wheel speeds up until it reaches the glow.
			Transform target = content.GetChild((wheel.GetIndexChosenName() + 3) % 12);
			// Sampled every frame for 2 s, the target has to pass within 0.5 of the glow at some
			// point. After settling, whatever entry is chosen lies in the glow band.
			wheel.RandomizeName(true);
			float closest = float.MaxValue;
			for (int i = 0; i < 60; i++) {
				TestSupport.Run(1 / 30f);
				closest = Math.Min(closest, Math.Abs(target.position.y - glow.position.y));
			}
			Assert.True(closest < 0.5f);
			TestSupport.Run(6f);
			Assert.True(wheel.IsNameChosen());
			Assert.InRange(content.GetChild(wheel.GetIndexChosenName()).position.y, glow.position.y - 0.5f, glow.position.y + 0.1f);
		}

		/// <summary>
		/// Init puts the given sprite collection and sprite on the Icon, the display name on the
		/// Name text, and keeps the index for GetButtonIndex.
		/// </summary>
		[Fact]
		public void BeastIcon_ShowsSpriteAndNameAndKeepsIndex()
		{
			TestSupport.StartSystems();
			var beast = TestSupport.Spawn<BeastUI>("UI/BeastIcon/UI_1920x1080");
			tk2dSpriteCollectionData beasts = beast.GetComponentInChildren<tk2dSpriteCollectionData>(true);
			beast.Init(beasts, "kelpie", "Kelpie", 2);
			tk2dSprite icon = Child<tk2dSprite>(beast, "Icon");
			Assert.Equal(beasts, icon.Collection);
			Assert.Equal("kelpie", icon.CurrentSprite.name);
			Assert.Equal("Kelpie", Text(beast, "Name"));
			Assert.Equal(2, beast.GetButtonIndex());
		}
	}
}
