/*
 * Drives the game through TestSupport and EngineLoop to check spell tracing, the profile screen
 * for the own user and for a friend, the mailbox and the friends leaderboard. Each test begins
 * from the fresh game the constructor makes. It then either loads a scene directly or starts the
 * systems with a JSON-serialised anonymous user, optionally after a set-up callback that signs in
 * to Facebook and seeds friends' game data. The helpers find live components by the tail of their
 * hierarchy path, simulate clicks, touches and drags, and advance time in frame steps so the UI
 * has reacted before assertions read texts, sprites and colliders. Sounds and spoken lines are
 * checked by capturing the log around a step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Facebook.Unity;
using Newtonsoft.Json;
using Server;
using TMPro;
using Unicorn;
using Unicorn.Mailbox;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// Spell tracing, the own and the friend's profile, the mailbox and the leaderboard.
	/// </summary>
	public class ProfileTests
	{
		/// <summary>
		/// xUnit creates a new instance for every test, so calling NewGame here gives each test its
		/// own game state before any scene or user is set up.
		/// </summary>
		public ProfileTests()
		{
			TestSupport.NewGame();
		}

		#region Helpers
		/// <summary>
		/// Joins the names from the root down with slashes, so Text under Count under MailButton
		/// under Root gives Root/MailButton/Count/Text; the recursion stops at the object with no
		/// parent.
		/// </summary>
		static string PathOf(Transform t) => t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;

		/// <summary>
		/// Returns the first active component whose path ends with pathEnd, or null when none does.
		/// Inactive objects are skipped, which is how tests assert that something is hidden. A
		/// leading slash such as /BackButton forces a whole-name match, and an empty pathEnd
		/// matches any active instance.
		/// </summary>
		static T Find<T>(string pathEnd) where T : Component =>
			UnityEngine.Object.FindObjectsOfType<T>().FirstOrDefault(c => c.gameObject.activeInHierarchy && PathOf(c.transform).EndsWith(pathEnd));

		/// <summary>
		/// Dereferences the result of Find directly, so a missing or inactive text throws instead
		/// of returning null; use it only for texts that must be showing.
		/// </summary>
		static string Text(string pathEnd) => Find<TextMeshPro>(pathEnd).text;

		static void Click(string pathEnd)
		{
			Find<tk2dUIItem>(pathEnd).SimulateClick();
			// One frame after the click lets handlers that react on the next update run before the
			// caller asserts.
			TestSupport.Run(TestSupport.kFrame);
		}

		static List<Vector3> Waypoints()
		{
			// The positions come from the Waypoints children of the veraverto template prefab in
			// Resources, taken in child order.
			Transform waypoints = Resources.Load<GameObject>("SpellTemplates/veraverto").transform.Find("Waypoints");
			return Enumerable.Range(0, waypoints.childCount).Select(i => waypoints.GetChild(i).position).ToList();
		}

		static void Drag(Vector3 from, Vector3 to, int steps = 8)
		{
			// The loop starts at i = 1 because the touch is taken to be at from already, and it
			// ends exactly on to. With 8 steps from x = 0 to x = 8, the touch visits x = 1, 2, ...
			// 8, one frame each.
			for (int i = 1; i <= steps; i++) {
				EngineLoop.TouchMove(Camera.WorldToScreen(from + (to - from) * (i / (float)steps)));
				EngineLoop.Step(TestSupport.kFrame);
			}
		}

		/// <summary>
		/// Single throws unless exactly one source has the tracing loop clip, so every call also
		/// checks that there is exactly one.
		/// </summary>
		static AudioSource TracingSound() => UnityEngine.Object.FindObjectsOfType<AudioSource>().Single(s => s.clip != null && s.clip.name == "sfx_projectunicorn_tracing_spell_loop");

		/// <summary>
		/// The tests read the spell line material's _Cutoff as drawn progress: it rises while
		/// tracing and falls to zero or below after the path is left.
		/// </summary>
		static float LineCutoff() => UnityEngine.Object.FindObjectOfType<SpellLine>().GetComponent<Renderer>().material.GetFloat("_Cutoff");

		/// <summary>Starts the game with this saved user; setUp runs just before.</summary>
		static void Start(object user, Action setUp = null)
		{
			// Json.NET turns the anonymous object's property names, such as _level, into the saved
			// user's JSON keys.
			TestSupport.StartSystems(JsonConvert.SerializeObject(user), setUp);
			// Running 0.2 seconds lets start-up, including any fetch of friends, finish before the
			// test continues.
			TestSupport.Run(0.2f);
		}

		/// <summary>
		/// daysOld is subtracted from the current UTC time, so 0.5 means twelve hours ago. Gift
		/// stays null unless energy is positive; energy 5 gives an ENERGY gift of 5.
		/// </summary>
		static object Message(string template, string sender, double daysOld, int energy = 0) => new {
			Id = Guid.NewGuid().ToString(), TemplateId = template, SenderUserId = sender, Timestamp = DateTime.UtcNow.AddDays(-daysOld),
			Gift = energy > 0 ? new { Type = "ENERGY", Amount = energy } : null
		};

		/// <summary>
		/// The friend has two scores on hippogriff_01, with 61000 on the bonus scene as the best.
		/// Its four quest ids are expected to count as 2 bronze, 0 silver and 1 gold, so
		/// no_such_quest is not counted.
		/// </summary>
		static FriendGameData Oren() => new FriendGameData {
			UserId = "u_oren", FacebookId = "fb_oren", Level = 12, BeastsIdentified = 2, TotalSceneObjectsFound = 4321,
			SceneScores = { { "hippogriff_01_scene_1", 50000 }, { "hippogriff_01_bonus_1", 61000 } },
			BeastQuestsCompleted = new List<string> { "hippogriff_01_quest_bronze", "glintmole_02_quest_bronze", "hippogriff_01_quest_gold", "no_such_quest" }
		};

		/// <summary>Signs in with Oren and Ilsa as friends who play, and lets the game fetch them.</summary>
		static void SignInWithFriends(params FriendGameData[] more)
		{
			// Three Facebook friends are listed, but only those passed to SetFriendsData have game
			// data: the Oren() friend first, then any extras in the order given.
			FB.TestLogIn("fb_me", "Me", new Dictionary<string, string> { { "fb_oren", "Oren Pellwick" }, { "fb_ilsa", "Ilsa Venmore" }, { "fb_teo", "Teo Marsh" } });
			FriendsService.SetFriendsData(new[] { Oren() }.Concat(more).ToArray());
		}

		static void ClickRow(int row, string button)
		{
			// Only active rows count, ordered from top to bottom by world y, so row 0 is the
			// topmost message shown. Once that row is removed, the next one down becomes row 0.
			UnityEngine.Object.FindObjectsOfType<MailboxUI>().Single().transform.Find("Rows").Cast<Transform>().Where(t => t.gameObject.activeSelf)
				.OrderByDescending(t => t.position.y).ElementAt(row).Find(button).GetComponent<tk2dUIItem>().SimulateClick();
			TestSupport.Run(TestSupport.kFrame);
		}
		#endregion

		#region Spell tracing
		[Fact]
		public void TracingTheSpellAlongItsWaypointsCompletesIt()
		{
			TestSupport.LoadScene("SpellCasting");
			var points = Waypoints();
			var spline = UnityEngine.Object.FindObjectOfType<SpellTemplate>().GetSplinePositions();
			// The spline has 8 samples per segment plus the end point. With 5 waypoints that is 4
			// × 8 + 1 = 33 positions, and sample i × 8 must equal waypoint i exactly.
			Assert.Equal((points.Count - 1) * 8 + 1, spline.Length);
			Assert.Equal(points, Enumerable.Range(0, points.Count).Select(i => spline[i * 8]));
			// The shadow mesh has two vertices per spline sample, so 33 samples would give 66
			// vertices.
			Assert.Equal(2 * spline.Length, UnityEngine.Object.FindObjectsOfType<MeshFilter>().First(f => f.name == "Shadow").mesh.vertexCount);
			Assert.False(TracingSound().isPlaying);

			EngineLoop.TouchDown(Camera.WorldToScreen(points[0]));
			TestSupport.Run(TestSupport.kFrame);
			Assert.True(TracingSound().isPlaying);
			Assert.Equal(1f, TracingSound().volume);

			// Tracing only the first half of the segments leaves the line part-drawn, so
			// completion can be shown to wait for the last waypoint.
			for (int i = 0; i < points.Count / 2; i++) {
				Drag(points[i], points[i + 1]);
			}
			Assert.InRange(LineCutoff(), 0.2f, 0.8f);
			Assert.Null(Find<TextMeshPro>("SpellCompleteText"));

			// The log is captured only around the remaining drags. This shows that the cast sounds
			// fire on finishing, while the spoken completion line comes only after 2.1 more
			// seconds.
			string log = TestSupport.Logged(() => {
				for (int i = points.Count / 2; i < points.Count - 1; i++) {
					Drag(points[i], points[i + 1]);
				}
			});
			Assert.Equal("Veraverto", Text("SpellCompleteText"));
			Assert.Contains("sfx_projectunicorn_casting_spell", log);
			Assert.Contains("sfx_projectunicorn_spell_transition_to_minigame", log);
			Assert.DoesNotContain("The spell is complete great", log);
			Assert.Contains("The spell is complete great", TestSupport.Logged(() => TestSupport.Run(2.1f)));
		}

		[Fact]
		public void LeavingThePathCancelsTheCastAndShowsTryAgain()
		{
			TestSupport.LoadScene("SpellCasting");
			var points = Waypoints();
			TextMeshPro tryAgain = Find<TextMeshPro>("TryAgain");

			// 2.5 units from the first point is outside 1.5 x the 1.5 threshold: nothing starts.
			EngineLoop.TouchDown(Camera.WorldToScreen(points[0] + new Vector3(2.5f, 0f, 0f)));
			TestSupport.Run(TestSupport.kFrame);
			Assert.False(TracingSound().isPlaying);

			// A 2-unit offset is inside 1.5 × 1.5 = 2.25, so this touch is accepted as a start,
			// unlike the 2.5-unit one above.
			EngineLoop.TouchDown(Camera.WorldToScreen(points[0] + new Vector3(2f, 0f, 0f)));
			TestSupport.Run(TestSupport.kFrame);
			Assert.True(TracingSound().isPlaying);
			Drag(points[0], points[1]);
			Drag(points[1], points[2]);
			float drawn = LineCutoff();
			Assert.True(drawn > 0.1f);
			Assert.Equal(0f, tryAgain.color.a);

			// Moving 3 units below the third waypoint leaves the path. Half a second is enough for
			// the off-path sound to fire, the loop to stop and the line to start shrinking back.
			EngineLoop.TouchMove(Camera.WorldToScreen(points[2] + new Vector3(0f, -3f, 0f)));
			Assert.Contains("sfx_projectunicorn_spell_tracing_off_path", TestSupport.Logged(() => TestSupport.Run(0.5f)));
			Assert.False(TracingSound().isPlaying);
			Assert.True(LineCutoff() < drawn);
			Assert.True(tryAgain.color.a > 0.9f);

			// Further drags do nothing until a new touch on the start.
			Drag(points[2], points[3]);
			Assert.True(LineCutoff() <= 0f);
			// 2.5 seconds is long enough for the Try Again text to fade back out.
			TestSupport.Run(2.5f);
			Assert.True(tryAgain.color.a < 0.05f);
			Assert.Null(Find<TextMeshPro>("SpellCompleteText"));
		}

		[Fact]
		public void OnALowEndDeviceTheTrailIsDestroyedAndTheSpellStillCompletes()
		{
			TestSupport.StartSystems();
			// LowEndMaxProcessorCount is set to int.MaxValue through reflection on the loaded CMS
			// data before the scene loads, so the scene already sees it when it sets up the Trail.
			typeof(CMS.MiscSettings).GetProperty("LowEndMaxProcessorCount").SetValue(MainController.Instance.CMSData.MiscSettings, int.MaxValue);
			TestSupport.LoadScene("SpellCasting");
			TestSupport.Run(TestSupport.kFrame);
			Assert.Null(UnityEngine.Object.FindObjectOfType<SpellCastController>().transform.Find("Trail"));

			var points = Waypoints();
			EngineLoop.TouchDown(Camera.WorldToScreen(points[0]));
			for (int i = 0; i < points.Count - 1; i++) {
				Drag(points[i], points[i + 1]);
			}
			// The trail is gone, yet tracing every segment and lifting the finger must still end
			// in the spoken completion line.
			EngineLoop.TouchUp(Camera.WorldToScreen(points[points.Count - 1]));
			Assert.Contains("The spell is complete great", TestSupport.Logged(() => TestSupport.Run(2.1f)));
		}
		#endregion

		#region Profile
		/// <summary>
		/// Formats with digit grouping in the locale's culture, so 12345 becomes 12,345 under an
		/// English culture. Expected numbers go through the same formatting, which keeps the tests
		/// independent of the separator.
		/// </summary>
		static string N(int value) => value.ToString("N0", Localisation.Locale.Culture);

		/// <summary>The profile shows these stats and bronze, silver and gold quest counts.</summary>
		static void ShowsStats(string name, int level, int beasts, int objects, int bestScore, string bestScene, params string[] quests)
		{
			// The texts are read by path tail in a fixed order. Objects found and best score are
			// grouped with N, while level and beast count use plain ToString.
			Assert.Equal(new[] { name, level.ToString(), beasts.ToString(), N(objects), N(bestScore), bestScene },
				new[] { "PlayerName", "Level/Value", "BeastsEncountered/Value", "ObjectsFound/Value", "HighScore/Value", "HighScore/Scene" }.Select(Text));
			Assert.Equal(quests, new[] { "Quests/Bronze", "Quests/Silver", "Quests/Gold" }.Select(Text));
		}

		/// <summary>
		/// The underscore names are the saved user's JSON fields. The best score, 48200 on scene_2,
		/// beats 30000 and the bonus's 28000, and that is the score the profile shows. The quests
		/// give 2 bronze, 1 silver and 0 gold.
		/// </summary>
		static object OwnUser(params object[] messages) => new {
			_identity = new { FirstName = "Mira", LastName = "Halloway", IdentityType = "Witch" },
			_level = 7, _energy = 96, _totalSceneObjectsFound = 12345,
			_highScores = new Dictionary<string, Dictionary<string, int>> { { "hippogriff_01", new Dictionary<string, int> { { "hippogriff_01_bonus_1", 28000 }, { "hippogriff_01_scene_2", 48200 }, { "hippogriff_01_scene_1", 30000 } } } },
			_completedQuests = new Dictionary<string, string[]> { { "hippogriff_01", new[] { "hippogriff_01_quest_bronze", "hippogriff_01_quest_silver" } }, { "glintmole_02", new[] { "glintmole_02_quest_bronze" } } },
			_completedCaseElements = new Dictionary<string, string[]> { { "hippogriff_01", new[] { "hippogriff_01_scene_1", "hippogriff_01_scene_2", "hippogriff_01_identify" } } },
			_mailboxMessages = messages
		};

		[Fact]
		public void OwnProfileShowsTheUsersStatsAndBackGoesWhereItCameFromOnce()
		{
			Start(OwnUser(Message("admin_message", null, 1), Message("daily_bonus", null, 0.5), Message("energy_gift", "u_stranger", 1), Message("admin_message", null, 8)));
			// Marks the profile as opened from the profile button, which makes the first Back go
			// to CaseSelect.
			SessionState.Instance.WasProfileSetupFromProfileButton = true;
			TestSupport.LoadScene("ProfileDisplay");

			ShowsStats("Mira Halloway", 7, 1, 12345, 48200, "The Hayloft", "2", "1", "0");
			// The stranger's gift and the 8-day-old message expire; the daily bonus is not counted.
			Assert.Equal("1", Text("MailButton/Count/Text"));
			Assert.Equal(2, MainController.Instance.User.GetMailboxMessages().Count);
			Assert.NotNull(Find<tk2dUIItem>("FacebookLoginButton"));
			Assert.Null(Find<Renderer>("Facebook/Picture"));

			Click("TrophyButton");
			Assert.NotNull(UnityEngine.Object.FindObjectsOfType<TextMeshPro>().FirstOrDefault(t => t.text == "Device Only"));

			// This login runs before FB.TestLogIn, so it fails: the button stays and no event is
			// sent.
			Click("FacebookLoginButton");
			TestSupport.Run(0.2f);
			Assert.NotNull(Find<tk2dUIItem>("FacebookLoginButton"));
			Assert.Empty(FriendsService.Events);
			// Once signed in, a login succeeds: the sign-up event goes to the server and the picture shows.
			FB.TestLogIn("fb_me", "Me", new Dictionary<string, string>());
			Click("FacebookLoginButton");
			TestSupport.Run(0.2f);
			Assert.Equal("fb_signup(source=profile_display, facebook_id=fb_me)", FriendsService.Events.Single());
			Assert.Null(Find<tk2dUIItem>("FacebookLoginButton"));
			Assert.NotNull(Find<Renderer>("Facebook/Picture"));

			// Back plays the cancel sound and, because of the profile-button flag, lands on
			// CaseSelect.
			Assert.Contains("Sound: Cancel", TestSupport.Logged(() => Click("/BackButton")));
			Assert.Equal("CaseSelect", TestSupport.ActiveScene);

			// Reaching the profile again through CaseHub, without setting the flag, sends Back to
			// CaseHub instead, so the earlier destination is not reused.
			Unicorn.SceneManager.LoadScene(Unicorn.SceneManager.SceneName.CaseHub);
			TestSupport.Run(TestSupport.kFrame);
			Unicorn.SceneManager.LoadScene(Unicorn.SceneManager.SceneName.ProfileDisplay);
			TestSupport.Run(TestSupport.kFrame);
			Click("/BackButton");
			Assert.Equal("CaseHub", TestSupport.ActiveScene);
		}

		[Fact]
		public void FriendProfileShowsTheFriendsStatsWithMailAndTrophiesDisabled()
		{
			Start(OwnUser(Message("admin_message", null, 1)));
			// Setting FacebookFriendForProfile makes the profile show this friend in place of the
			// own user.
			SessionState.Instance.FacebookFriendForProfile = new FacebookFriend("Oren Pellwick", Oren());
			TestSupport.LoadScene("ProfileDisplay");

			ShowsStats("Oren Pellwick", 12, 2, 4321, 61000, "The Stable Yard", "2", "0", "1");
			Assert.Equal("Oren Pellwick", Text("Facebook/Name"));
			// Each button is disabled in three ways: the UI item, its collider, and an icon at
			// half alpha.
			foreach (string button in new[] { "MailButton", "TrophyButton" }) {
				Assert.False(Find<tk2dUIItem>(button).enabled);
				Assert.False(Find<tk2dUIItem>(button).GetComponent<BoxCollider>().enabled);
				Assert.Equal(0.5f, Find<tk2dSprite>(button + "/Icon").color.a);
			}
			Assert.Null(Find<Transform>("MailButton/Count"));

			// Back from a friend's profile goes to CaseHub. The friend choice is not kept, so
			// reopening the profile shows the own user again.
			Click("/BackButton");
			Assert.Equal("CaseHub", TestSupport.ActiveScene);
			Unicorn.SceneManager.LoadScene(Unicorn.SceneManager.SceneName.ProfileDisplay);
			TestSupport.Run(TestSupport.kFrame);
			Assert.Equal("Mira Halloway", Text("PlayerName"));
		}
		#endregion

		#region Mailbox
		[Fact]
		public void MailboxListsAcceptsAndDeclinesMessages()
		{
			// Every message carries an energy gift: 5 from the system, and 3 and 1 from the Oren()
			// friend. Friends are signed in during set-up, so that sender is a known friend.
			Start(OwnUser(Message("admin_message", null, 1, 5), Message("friend_request", "u_oren", 2, 3), Message("energy_gift", "u_oren", 1, 1)), () => SignInWithFriends());
			SessionState.Instance.WasProfileSetupFromProfileButton = true;
			TestSupport.LoadScene("ProfileDisplay");
			Assert.Equal("3", Text("MailButton/Count/Text"));
			// An empty path tail matches any active MailboxUI, so this asserts that no mailbox is
			// open yet.
			Assert.Null(Find<MailboxUI>(""));

			Click("MailButton");
			Assert.NotNull(Find<MailboxUI>(""));
			// Reads the row texts from top to bottom and drops empty strings and the Accept and
			// Decline labels, which leaves the sender names.
			Func<string[]> names = () => UnityEngine.Object.FindObjectsOfType<TextMeshPro>().Where(t => t.gameObject.activeInHierarchy && PathOf(t.transform).Contains("Rows/"))
				.OrderByDescending(t => t.transform.position.y).Select(t => t.text).Where(t => t.Length > 0 && t != "Accept" && t != "Decline").ToArray();
			Assert.Equal(new[] { "The Ministry", "Oren Pellwick", "Oren Pellwick" }, names());
			Assert.Equal(3, UnityEngine.Object.FindObjectsOfType<tk2dUIItem>().Count(b => b.gameObject.activeInHierarchy && b.name == "Accept"));

			// The system message's 5 energy is capped at 99, after which the friend's energy request cannot be accepted.
			ClickRow(0, "Accept");
			// The user starts at 96 energy, so 96 + 5 = 101 is capped at 99.
			TestSupport.Run(TestSupport.kFrame);
			Assert.Equal(99, MainController.Instance.User.CurrentEnergy);
			Assert.Equal(new[] { "Oren Pellwick", "Oren Pellwick" }, names());
			Assert.Equal(1, UnityEngine.Object.FindObjectsOfType<tk2dUIItem>().Count(b => b.gameObject.activeInHierarchy && b.name == "Accept"));
			Assert.Equal("2", Text("MailButton/Count/Text"));

			ClickRow(0, "Decline");
			TestSupport.Run(TestSupport.kFrame);
			Assert.Single(names());
			Assert.Equal("1", Text("MailButton/Count/Text"));

			// The first back press closes the mailbox. The second leaves the profile for
			// CaseSelect because of the profile-button flag.
			EngineLoop.PressBack();
			TestSupport.Run(0.1f);
			Assert.Null(Find<MailboxUI>(""));
			EngineLoop.PressBack();
			TestSupport.Run(0.1f);
			Assert.Equal("CaseSelect", TestSupport.ActiveScene);
		}

		[Fact]
		public void ExpiryDeclinesOldMessagesStrangersAndAllButTheNewestGiftPerSender()
		{
			// Messages 0 and 1 are 7.9 and 8.1 days old; only 0 is kept. Messages 2, 3 and 8 come
			// from a stranger, yet admin message 3 is kept. Of the three gifts from the friend,
			// aged 3, 1 and 2 days, only index 5, the newest, survives. Retired template 7 from
			// the friend is kept.
			Start(OwnUser(Message("admin_message", null, 7.9), Message("admin_message", null, 8.1), Message("invitation", "u_stranger", 1),
				Message("admin_message", "u_stranger", 1), Message("energy_gift", "u_oren", 3), Message("energy_gift", "u_oren", 1), Message("energy_gift", "u_oren", 2),
				Message("retired_template", "u_oren", 1), Message("retired_template", "u_stranger", 1)),
				() => SignInWithFriends());
			var messages = MainController.Instance.User.GetMailboxMessages();
			// The survivors are taken from the live list before expiry, and the same list is
			// compared afterwards. Expiry must therefore remove entries from it in place while
			// keeping their order.
			var kept = new[] { messages[0], messages[3], messages[5], messages[7] };

			MailboxUtils.HandleMailboxExpiration();
			Assert.Equal(kept, messages);
		}
		#endregion

		#region Leaderboard
		static LeaderboardUI NewLeaderboard(string layout = "UI_Leaderboard") =>
			TestSupport.Spawn<LeaderboardUI>("UI/Leaderboard/" + layout);

		/// <summary>
		/// Reads one column for the five place slots P1 to P5. The null-conditional gives null for
		/// a slot with no active text there, so an unused text shows as null while an empty slot
		/// shows as an empty string.
		/// </summary>
		static string[] Rows(string column) => Enumerable.Range(1, 5).Select(i => Find<TextMeshPro>("P" + i + "/Row(Clone)/" + column)?.text).ToArray();

		[Fact]
		public void LeaderboardRanksThePlayerAmongFriendsAndOpensAFriendsProfile()
		{
			// Two more friends score 20000 and 10000 on scene_1. With the Oren() friend's 50000
			// and the own best of 30000, that makes four ranked rows, and the fifth stays empty.
			Start(OwnUser(), () => SignInWithFriends(new FriendGameData { UserId = "u_ilsa", FacebookId = "fb_ilsa", SceneScores = { { "hippogriff_01_scene_1", 20000 } } },
				new FriendGameData { UserId = "u_teo", FacebookId = "fb_teo", SceneScores = { { "hippogriff_01_scene_1", 10000 } } }));
			var cms = MainController.Instance.CMSData;
			var board = NewLeaderboard();
			TestSupport.Run(TestSupport.kFrame);

			// 25,000 this round is below the stored best of 30,000, which is shown; friends show their score for this scene.
			board.SetLeaderboards(cms.CasesData["hippogriff_01"], cms.HiddenObjectSceneDefinitionsData["hippogriff_01_scene_1"], null, 25000);
			Assert.Equal(new[] { "Oren Pellwick", "Mira Halloway", "Ilsa Venmore", "Teo Marsh", "" }, Rows("Name"));
			Assert.Equal(new[] { N(50000), N(30000), N(20000), N(10000), "" }, Rows("Score"));
			Assert.Equal(N(30000), Text("PlayerPlace/Row(Clone)/Score"));
			Assert.Equal(new[] { "medal_silver", "medal_gold", "medal_bronze" },
				new[] { "PlayerPlace/Row(Clone)/Silver", "P1/Row(Clone)/Gold", "P3/Row(Clone)/Bronze" }.Select(m => Find<tk2dSprite>(m).CurrentSprite.name));
			// Places 1 to 3 show medals, so their Place text is inactive and reads null; only
			// place 4 shows a number.
			Assert.Equal(new[] { null, null, null, "4", "" }, Rows("Place"));
			// The own row, second here, is not clickable.
			Assert.False(Find<tk2dUIItem>("P2/Row(Clone)").enabled);

			// 55,000 beats the best and takes first place.
			board.SetLeaderboards(cms.CasesData["hippogriff_01"], cms.HiddenObjectSceneDefinitionsData["hippogriff_01_scene_1"], null, 55000);
			Assert.Equal(new[] { N(55000), N(50000) }, Rows("Score").Take(2));
			Assert.False(Find<tk2dUIItem>("P1/Row(Clone)").enabled);
			// The tutorial case is done, so a friend's row opens that friend's profile.
			Click("P2/Row(Clone)");
			TestSupport.Run(TestSupport.kFrame);
			Assert.Equal("ProfileDisplay", TestSupport.ActiveScene);
			Assert.Equal("Oren Pellwick", Text("PlayerName"));
		}

		[Fact]
		public void LeaderboardFriendRowsAreNotClickableBeforeTheTutorialCase()
		{
			// The saved user only has level 1 and no completed case elements, so even the top
			// friend's row stays disabled.
			Start(new { _level = 1 }, () => SignInWithFriends());
			var cms = MainController.Instance.CMSData;
			var board = NewLeaderboard();
			TestSupport.Run(TestSupport.kFrame);
			board.SetLeaderboards(cms.CasesData["hippogriff_01"], cms.HiddenObjectSceneDefinitionsData["hippogriff_01_scene_1"], null, 100);
			Assert.Equal("Oren Pellwick", Text("P1/Row(Clone)/Name"));
			Assert.False(Find<tk2dUIItem>("P1/Row(Clone)").enabled);
		}

		/// <summary>
		/// Each identity is checked against the layout given for it. None uses the same dark layout
		/// as Witch and expects the ministry icon.
		/// </summary>
		[Theory]
		[InlineData("Wizard", "UI_Leaderboard", "wizard_png")]
		[InlineData("Witch", "UI_Leaderboard_Dark", "witch_png_dark")]
		[InlineData("None", "UI_Leaderboard_Dark", "ministry_png_dark")]
		public void LeaderboardWithoutFacebookShowsThePlayerWithTheIdentityIcon(string identity, string layout, string icon)
		{
			// With empty names and no Facebook sign-in, the own row falls back to the localised
			// default player name.
			Start(new { _identity = new { FirstName = "", LastName = "", IdentityType = identity } });
			var cms = MainController.Instance.CMSData;
			var board = NewLeaderboard(layout);
			TestSupport.Run(TestSupport.kFrame);
			// No score is passed and no friends are signed in, so the own row is first.
			board.SetLeaderboards(cms.CasesData["hippogriff_01"], cms.HiddenObjectSceneBonusDefinitionData["hippogriff_01_bonus_1"], null);
			Assert.Equal(Localisation.Localiser.Localise("leaderboards_name_player_default"), Text("P1/Row(Clone)/Name"));
			Assert.Equal(icon, Find<tk2dSprite>("P1/Row(Clone)/Icon").CurrentSprite.name);
			Assert.False(Find<tk2dUIItem>("P1/Row(Clone)").enabled);
		}
		#endregion
	}
}
