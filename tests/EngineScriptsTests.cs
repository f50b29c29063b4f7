/*
 * Drives the small engine-side components through real frames and checks the positions, rotations,
 * colours and material values they produce. Each fact builds its objects inactive where that
 * matters, sets serialized fields by reflection, then activates them so the components wake with
 * their settings in place. Time advances through TestSupport.Run or a single EngineLoop.Step, and
 * touch input goes through EngineLoop. The springs and the retry delay are plain calculations,
 * stepped or sampled directly with no scene objects.
 */
using System;
using System.Reflection;
using Rennelor.Tools.ContentPipeline;
using Unicorn.Graphics;
using Unicorn.Maths;
using Unicorn.Net;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// The small engine-side scripts: glow, dissolve, button glow, page marker, connecting line, spell line, template
	/// markers, springs and the retry delay.
	/// </summary>
	public class EngineScriptsTests
	{
		/// <summary>
		/// xUnit builds a new instance for every fact, so this constructor gives each fact a fresh
		/// game through TestSupport.NewGame before any object is added.
		/// </summary>
		public EngineScriptsTests()
		{
			TestSupport.NewGame();
		}

		/// <summary>Sets a serialized field, as the prefab does before the object wakes.</summary>
		static void Set(object target, string field, object value) =>
			target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);

		/// <summary>
		/// Compares within an absolute tolerance, 0.001 by default. The vector and colour overloads
		/// below apply it to each component separately, so one axis or channel out of range fails
		/// the assertion.
		/// </summary>
		static void Near(float expected, float actual, float tolerance = 1e-3f) => Assert.InRange(actual, expected - tolerance, expected + tolerance);
		static void Near(Vector3 expected, Vector3 actual) { Near(expected.x, actual.x); Near(expected.y, actual.y); Near(expected.z, actual.z); }
		static void Near(Color expected, Color actual) { Near(expected.r, actual.r); Near(expected.g, actual.g); Near(expected.b, actual.b); Near(expected.a, actual.a); }

		/// <summary>
		/// Objects start inactive so components can be added and fields set with Set before the
		/// engine wakes them. Callers activate the object last.
		/// </summary>
		static GameObject Inactive(string name)
		{
			var go = new GameObject(name);
			go.SetActive(false);
			return go;
		}

		/// <summary>
		/// Gives the unit vector in the XY plane at the given angle from +x, with counter-clockwise
		/// positive, so negative angles are clockwise turns. For example, Direction(-20) is (cos
		/// 20°, -sin 20°, 0).
		/// </summary>
		static Vector3 Direction(float degrees) =>
			new Vector3((float)Math.Cos(degrees * Math.PI / 180), (float)Math.Sin(degrees * Math.PI / 180), 0f);

		/// <summary>
		/// After one second at 20 degrees per second, Vector3.right turns to -20 degrees. A single
		/// extra step of 0.5 s adds 10 more, giving -30, so the turn follows each frame's delta
		/// time.
		/// </summary>
		[Fact]
		public void GlowRotation_TurnsClockwiseAboutZBy20DegreesPerSecondOfFrameTime()
		{
			var glow = new GameObject("Glow").AddComponent<GlowRotation>();
			TestSupport.Run(1f);
			Near(Direction(-20f), glow.transform.rotation * Vector3.right);

			EngineLoop.Step(0.5f);
			Near(Direction(-30f), glow.transform.rotation * Vector3.right);
		}

		/// <summary>
		/// The renderer and its dissolve material exist before the effect is added and the object
		/// is activated, so the effect finds the material when it wakes. A null mask leaves
		/// _MaskTex unset.
		/// </summary>
		static (DissolveEffect, Material original) Dissolve(Texture mask)
		{
			GameObject go = Inactive("Veil");
			var original = new Material(Shader.Find("Unicorn/Dissolve"));
			if (mask != null) {
				original.SetTexture("_MaskTex", mask);
			}
			go.AddComponent<MeshRenderer>().sharedMaterial = original;
			var effect = go.AddComponent<DissolveEffect>();
			go.SetActive(true);
			return (effect, original);
		}

		/// <summary>
		/// The effect renders with a copy of the shared material. After one second, the copy holds
		/// the scrolled and tiled _MaskTransform, while the original never gains the property.
		/// Destroying the effect destroys the copy within a frame and leaves the original alive.
		/// Both checks rely on Unity's == null being true for destroyed objects.
		/// </summary>
		[Fact]
		public void Dissolve_ScrollsATiledMaskOnItsOwnMaterialCopyAndDestroysIt()
		{
			var (effect, original) = Dissolve(new Texture2D(256, 256));
			Material copy = effect.GetComponent<Renderer>().sharedMaterial;
			Assert.NotSame(original, copy);

			TestSupport.Run(1f);
			Matrix4x4 mask = copy.GetMatrix("_MaskTransform");
			Near(7.5f, mask.m00);
			Near(4.21875f, mask.m11);
			Near(-0.1f, mask.m03);
			Near(-0.15f, mask.m13);
			Assert.False(original.HasProperty("_MaskTransform"));

			UnityEngine.Object.Destroy(effect);
			TestSupport.Run(TestSupport.kFrame);
			Assert.True(copy == null);
			Assert.False(original == null);
		}

		/// <summary>
		/// With no mask texture, both scale terms of _MaskTransform are exactly zero.
		/// </summary>
		[Fact]
		public void Dissolve_WithoutAMaskCollapsesTheMaskTransform()
		{
			var (effect, _) = Dissolve(null);
			TestSupport.Run(0.1f);
			Matrix4x4 mask = effect.GetComponent<Renderer>().sharedMaterial.GetMatrix("_MaskTransform");
			Assert.Equal(0f, mask.m00);
			Assert.Equal(0f, mask.m11);
		}

		/// <summary>A tk2d button 2 x 1 at (1, 2) with a tween item, as the button prefabs are.</summary>
		static GameObject GlowButton(Action<GameObject, InkButtonGlowFX> wire = null)
		{
			// The position, the sprite scale and the collider size fix where the glow should sit
			// and how large it should be. wire runs before activation, so any pre-built glow child
			// or override fields are in place when the effect wakes.
			GameObject button = Inactive("PlayButton");
			button.transform.position = new Vector3(1f, 2f, 0f);
			button.AddComponent<tk2dSprite>().scale = new Vector3(2f, 1f, 1f);
			button.AddComponent<BoxCollider>().size = new Vector3(2f, 1f, 0.2f);
			var item = button.AddComponent<tk2dUIItem>();
			button.AddComponent<tk2dUITweenItem>().uiItem = item;
			var fx = button.AddComponent<InkButtonGlowFX>();
			wire?.Invoke(button, fx);
			button.SetActive(true);
			return button;
		}

		/// <summary>
		/// The effect adds one child named InkButtonFX, 0.1 in front of the button on z and scaled
		/// like the sprite (2, 1, 1). A touch on the button raises its alpha by 0.2 for each 0.1 s
		/// (0.2, then 0.4). Releasing lowers it at the same rate back to 0.
		/// </summary>
		[Fact]
		public void ButtonGlow_SitsInFrontScaledToTheButtonAndFadesWithThePress()
		{
			GameObject button = GlowButton();
			Assert.Equal(1, button.transform.childCount);
			Transform glow = button.transform.GetChild(0);
			Assert.Equal("InkButtonFX", glow.name);
			Near(new Vector3(1f, 2f, -0.1f), glow.position);
			Near(new Vector3(2f, 1f, 1f), glow.localScale);
			var sprite = glow.GetComponent<SpriteRenderer>();

			Vector2 onButton = Camera.WorldToScreen(new Vector3(1f, 2f, 0f));
			EngineLoop.TouchDown(onButton);
			TestSupport.Run(0.1f);
			Near(0.2f, sprite.color.a);
			TestSupport.Run(0.1f);
			Near(0.4f, sprite.color.a);

			EngineLoop.TouchUp(onButton);
			TestSupport.Run(0.1f);
			Near(0.2f, sprite.color.a);
			TestSupport.Run(0.1f);
			Near(0f, sprite.color.a);
		}

		/// <summary>
		/// An existing InkButtonFX child is reused rather than duplicated, so the child count stays
		/// 1. With OverrideScale set, the glow takes ManualScale (3, 0.5) and keeps z at 1.
		/// </summary>
		[Fact]
		public void ButtonGlow_ReusesAnExistingGlowAndTakesTheManualScale()
		{
			GameObject button = GlowButton((go, fx) => {
				var existing = new GameObject("InkButtonFX");
				existing.AddComponent<SpriteRenderer>();
				existing.transform.SetParent(go.transform, false);
				Set(fx, "OverrideScale", true);
				Set(fx, "ManualScale", new Vector2(3f, 0.5f));
			});
			Assert.Equal(1, button.transform.childCount);
			Near(new Vector3(3f, 0.5f, 1f), button.transform.GetChild(0).localScale);
		}

		/// <summary>
		/// Alpha is 0 right after SetActivePage(true), 1/3 after 0.1 s and 1 after 0.3 s.
		/// SetActivePage(false) zeroes it at once.
		/// </summary>
		[Fact]
		public void PageMarker_FadesInOverAThirdOfASecondAndHidesAtOnce()
		{
			GameObject marker = Inactive("Marker");
			var icon = new GameObject("Icon").AddComponent<tk2dSprite>();
			icon.transform.SetParent(marker.transform, false);
			var page = marker.AddComponent<PageMarker>();
			Set(page, "ActivePageIcon", icon);
			marker.SetActive(true);

			page.SetActivePage(true);
			Assert.Equal(0f, icon.color.a);
			TestSupport.Run(0.1f);
			Near(1f / 3f, icon.color.a);
			TestSupport.Run(0.2f);
			Near(1f, icon.color.a);

			page.SetActivePage(false);
			Assert.Equal(0f, icon.color.a);

			// Left before the fade ends, it stays hidden.
			page.SetActivePage(true);
			TestSupport.Run(0.1f);
			page.SetActivePage(false);
			// This extra 0.3 s would have finished the interrupted fade, so alpha staying at 0
			// shows that hiding stops the fade, not just its current value.
			TestSupport.Run(0.3f);
			Assert.Equal(0f, icon.color.a);
		}

		static Transform Node(string name, Vector3 position)
		{
			Transform node = new GameObject(name).transform;
			node.position = position;
			return node;
		}

		/// <summary>
		/// The line sits midway between its nodes, with its right axis pointing from left to right.
		/// Nodes at (0,0) and (2,2) give (1,1) and direction (1,1) normalised. Moving the right
		/// node to (4,0) is picked up on the next frame, giving (2,0) and +x.
		/// </summary>
		[Fact]
		public void ConnectingLine_SitsMidwayAndPointsFromLeftToRightAsNodesMove()
		{
			Transform left = Node("Left", Vector3.zero), right = Node("Right", new Vector3(2f, 2f, 0f));
			var line = new GameObject("Line").AddComponent<SkillTreeConnectingLines>();
			line.Init(left, right);
			TestSupport.Run(TestSupport.kFrame);
			Near(new Vector3(1f, 1f, 0f), line.transform.position);
			Near(new Vector3(1f, 1f, 0f).normalized, line.transform.right);

			right.position = new Vector3(4f, 0f, 0f);
			TestSupport.Run(TestSupport.kFrame);
			Near(new Vector3(2f, 0f, 0f), line.transform.position);
			Near(Vector3.right, line.transform.right);
		}

		[Fact]
		public void ConnectingLine_StandsInForAMissingNodeAtTheFirstHeight()
		{
			Transform left = Node("Left", new Vector3(1f, 3f, 0f));
			var line = new GameObject("Line").AddComponent<SkillTreeConnectingLines>();
			line.Init(left, null);
			TestSupport.Run(TestSupport.kFrame);
			Near(new Vector3(2.325f, 3f, 0f), line.transform.position);

			left.position = new Vector3(1f, 4f, 0f);
			TestSupport.Run(TestSupport.kFrame);
			Near(new Vector3(2.325f, 3.5f, 0f), line.transform.position);
			Near(new Vector3(2.65f, -1f, 0f).normalized, line.transform.right);

			Transform right = Node("Right", new Vector3(5f, 1f, 0f));
			var other = new GameObject("Other").AddComponent<SkillTreeConnectingLines>();
			other.Init(null, right);
			right.position = new Vector3(5f, 2f, 0f);
			TestSupport.Run(TestSupport.kFrame);
			Near(new Vector3(3.675f, 1.5f, 0f), other.transform.position);
		}

		/// <summary>
		/// Hands back the shared material so a fact can check that the line's tint changes never
		/// reach it.
		/// </summary>
		static SpellLine Line(out Material shared)
		{
			GameObject go = Inactive("SpellLine");
			shared = new Material(Shader.Find("Unicorn/SpellLine"));
			go.AddComponent<MeshRenderer>().sharedMaterial = shared;
			var line = go.AddComponent<SpellLine>();
			go.SetActive(true);
			return line;
		}

		/// <summary>
		/// Renderer.material returns the renderer's own material instance, so this reads the tint
		/// the line sets rather than the shared material.
		/// </summary>
		static Color Tint(SpellLine line) => line.GetComponent<Renderer>().material.GetColor("_TintColor");

		/// <summary>
		/// Retracting lowers the fraction by 2 per second: from 0.8 to 0.6 after 0.1 s, then on
		/// below zero to -0.4 after another 0.5 s. The tint moves from white toward red at alpha
		/// 0.6 and sits fully on it by then. Ending retraction leaves the fraction where it is and
		/// returns the tint to white within a frame.
		/// </summary>
		[Fact]
		public void SpellLine_RetractsAtTwoPerSecondAndBlendsToTheRetractColour()
		{
			SpellLine line = Line(out Material shared);
			line.SetSpellCompleteFraction(0.8f);
			line.SetIsRetracting(true);
			TestSupport.Run(0.1f);
			Near(0.6f, line.GetSpellFraction());
			Near(Color.Lerp(Color.white, new Color(1f, 0f, 0f, 0.6f), 0.4f), Tint(line));

			TestSupport.Run(0.5f);
			Near(-0.4f, line.GetSpellFraction());
			Near(new Color(1f, 0f, 0f, 0.6f), Tint(line));
			Assert.False(shared.HasProperty("_Cutoff"));

			line.SetIsRetracting(false);
			TestSupport.Run(TestSupport.kFrame);
			Near(-0.4f, line.GetSpellFraction());
			Near(Color.white, Tint(line));
		}

		/// <summary>
		/// The complete sequence overrides a retraction in progress: the fraction jumps to 1 and
		/// stays there. The tint is (0.5, 1, 1, 0.5) at 0.2 s, white again by 0.4 s and still white
		/// at 0.6 s, so the flash plays once.
		/// </summary>
		[Fact]
		public void SpellLine_CompleteSequenceHidesTheLineAndFlashesOnce()
		{
			SpellLine line = Line(out _);
			line.SetIsRetracting(true);
			line.PlayCompleteSequence();
			Assert.Equal(1f, line.GetSpellFraction());
			TestSupport.Run(0.2f);
			Near(new Color(0.5f, 1f, 1f, 0.5f), Tint(line));
			TestSupport.Run(0.2f);
			Near(Color.white, Tint(line));
			TestSupport.Run(0.2f);
			Near(Color.white, Tint(line));
			Assert.Equal(1f, line.GetSpellFraction());
		}

		/// <summary>
		/// Adding both template components to an inactive hierarchy logs nothing. Activating it
		/// logs the template warning twice, and the log names the child object as (Layer).
		/// </summary>
		[Fact]
		public void TemplateMarkers_LogTheirErrorWhenTheirObjectBecomesActive()
		{
			GameObject template = null;
			Assert.Empty(TestSupport.Logged(() => {
				template = Inactive("Template");
				template.AddComponent<MT_UITemplateRoot>();
				var layer = new GameObject("Layer");
				layer.transform.SetParent(template.transform, false);
				layer.AddComponent<MT_UITemplateMarkup>();
			}));

			string log = TestSupport.Logged(() => template.SetActive(true));
			// Splitting on the message yields one more piece than there are occurrences, hence the
			// -1.
			Assert.Equal(2, log.Split("Looks like you are using a UI Template in your game scene!").Length - 1);
			Assert.Contains("(Layer)", log);
		}

		/// <summary>
		/// Stepped one frame at a time with a smooth time of 0.2, the value never falls back and
		/// never passes 1. After 60 frames it is within 0.001 of the target.
		/// </summary>
		[Fact]
		public void SpringFloat_ReachesAFixedTargetWithoutPassingIt()
		{
			var spring = new CriticallyDampedSpringFloat { SmoothTime = 0.2f, Target = 1f };
			float previous = spring.Current;
			for (int i = 0; i < 60; i++) {
				spring.Update(TestSupport.kFrame);
				Assert.InRange(spring.Current, previous, 1f);
				previous = spring.Current;
			}
			Near(1f, spring.Current);
		}

		/// <summary>
		/// Over 200 steps of 16, x only rises from 1 toward 4 and y only falls from 1 toward -2,
		/// neither overshooting. z already starts at its target of 1 and stays exactly 1.
		/// </summary>
		[Fact]
		public void SpringVector_ReachesAFixedTargetOnEveryAxisWithoutPassingIt()
		{
			var target = new Vector3(4f, -2f, 1f);
			var spring = new CriticallyDampedSpringVector { Current = new Vector3(1f, 1f, 1f), Target = target };
			for (int i = 0; i < 200; i++) {
				Vector3 before = spring.Current;
				spring.Update(16f);
				Assert.InRange(spring.Current.x, before.x, target.x);
				Assert.InRange(spring.Current.y, target.y, before.y);
				Assert.Equal(1f, spring.Current.z);
			}
			Near(target, spring.Current);
		}

		/// <summary>
		/// With a base of 500 and 3 retries, the cap is 3² × 500 = 4500, which is 4.5 in seconds,
		/// so all 200 random draws must fall in 0..4.499. Zero retries gives exactly 0, and a
		/// negative base throws ArgumentOutOfRangeException.
		/// </summary>
		[Fact]
		public void RetryDelay_IsJitteredBelowRetriesSquaredTimesBase()
		{
			for (int i = 0; i < 200; i++) {
				Assert.InRange(NetUtils.CalculateRetryDelaySecs(500, 3), 0f, 4.499f);
			}
			Assert.Equal(0f, NetUtils.CalculateRetryDelaySecs(500, 0));
			Assert.Throws<ArgumentOutOfRangeException>(() => NetUtils.CalculateRetryDelaySecs(-500, 3));
		}
	}
}
