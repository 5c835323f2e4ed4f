/*
 * The tests advance the player loop in fixed 0.02 s steps and assert on the values that interpers,
 * shakes, rotation, UV scrolling, fades, flashes and colour blends reach at known times.
 * Components are added to an inactive object from Asleep and configured before it is activated, so
 * their activation callbacks see the final settings. Run and Set are shared with the other
 * component test classes.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Interpolation, shake, rotation and scrolling, and the fades, flashes and colour blends.</summary>
public class ComponentsMotionTests
{
	public static void Run(float seconds)
	{
		// The step count is seconds / 0.02 rounded to an integer, so Run(0.26f) runs 13 steps and
		// Run(0.12f) runs 6.
		for (int i = Mathf.RoundToInt(seconds / 0.02f); i > 0; i--)
		{
			PlayerLoop.Step(0.02f);
		}
	}

	internal static void Set(object target, string field, object value) =>
		target.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(target, value);

	static GameObject Asleep()
	{
		var go = new GameObject("asleep");
		go.SetActive(false);
		return go;
	}

	/// <summary>
	/// The component goes on a new child object, so tests can check what a parent component does to
	/// a child.
	/// </summary>
	static T Child<T>(GameObject parent) where T : Component
	{
		var child = new GameObject(typeof(T).Name).AddComponent<T>();
		child.transform.SetParent(parent.transform);
		return child;
	}

	[Fact]
	public void InterpersMoveToTheirGoalAndReportIt()
	{
		PlayerLoop.Reset();
		var go = new GameObject("interp");
		var curve = go.AddComponent<CurveInterper>();
		curve.curveAscend = new CurveInterper.CurveInfo { duration = 0.5f, startDelay = 0.1f };
		curve.curveDescend = new CurveInterper.CurveInfo { curve = new AnimationCurve(new Keyframe(0f, 2f)) };
		var spring = go.AddComponent<SpringInterper>();
		List<float> reported = new List<float>();
		curve.OnInterpUpdated += reported.Add;
		curve.SetGoal(1f);
		Run(0.1f);
		// The 0.1 s start delay holds the value at 0. About 0.26 s into the 0.5 s ascent it is
		// near halfway.
		Assert.Equal(0f, curve.value);
		Run(0.26f);
		Assert.InRange(curve.value, 0.45f, 0.55f);
		Run(0.3f);
		// More than 20 reports arrived, and the last one is the goal itself, 1.
		Assert.True(curve.value == 1f && reported.Count > 20 && reported[reported.Count - 1] == 1f);
		curve.SetGoal(0.5f);
		// With this descend curve, lowering the goal puts the value back to 0 at once. Passing
		// true to SetGoal snaps to the goal and reports it.
		Assert.Equal(0f, curve.value);
		curve.SetGoal(0.25f, true);
		Assert.True(curve.value == 0.25f && reported[reported.Count - 1] == 0.25f);

		spring.SetGoal(2f);
		float peak = 0f;
		// Run sits in the loop's increment, so each pass samples first and then steps: 50 samples
		// over 1 s.
		for (int i = 0; i < 50; i++, Run(0.02f))
		{
			peak = Mathf.Max(peak, spring.value);
		}
		// The spring overshoots its goal of 2 but stays below 3. After 3 s it rests exactly on the
		// goal with zero velocity.
		Assert.InRange(peak, 2.01f, 3f);
		Run(3f);
		Assert.True(spring.value == 2f && spring.springVelocity == 0f);
	}

	[Fact]
	public void InterpersSnapWhenInactiveAndRestartAfterwards()
	{
		PlayerLoop.Reset();
		GameObject go = Asleep();
		var spring = go.AddComponent<SpringInterper>();
		spring.SetGoal(3f);
		// While the object is inactive, SetGoal jumps straight to the value.
		Assert.Equal(3f, spring.value);
		go.SetActive(true);
		spring.SetGoal(4f);
		Run(0.1f);
		go.SetActive(false);
		go.SetActive(true);
		spring.SetGoal(5f);
		Run(4f);
		Assert.Equal(5f, spring.value);
	}

	[Fact]
	public void InterpScaleFollowsTheSpringAndTheCurvesLead()
	{
		PlayerLoop.Reset();
		GameObject go = Asleep();
		Transform child = Child<Light>(go).transform;
		var spring = go.AddComponent<SpringInterper>();
		var scale = go.AddComponent<InterpScale>();
		scale.scaleTransform = go.transform;
		scale.scaleInterper = spring;
		scale.scaleRadius = 2f;
		go.SetActive(true);
		// With scaleRadius 2, activation moves the object to x = -2 and its child to x = 2.
		Assert.True(go.transform.localPosition.x == -2f && child.localPosition.x == 2f);
		spring.SetGoal(0.5f);
		Run(0.06f);
		// Velocity up to 1 counts in full and the part above 1 counts at 0.33. For example, a
		// velocity of 1.6 gives 1 + 0.6 * 0.33 = 1.198, so x scales to about 1.30 and y to about
		// 0.70.
		float stretch = Mathf.Min(spring.springVelocity, 1f) + Mathf.Max(0f, spring.springVelocity - 1f) * 0.33f;
		Assert.Equal(new Vector3(1f + stretch * 0.25f, 1f - stretch * 0.25f, 1f), go.transform.localScale);
		Run(4f);
		Assert.Equal(Vector3.one, go.transform.localScale);

		go = Asleep();
		var curve = go.AddComponent<CurveInterper>();
		curve.curveAscend = new CurveInterper.CurveInfo { duration = 0.5f };
		curve.guishSpring = go.AddComponent<SpringInterper>();
		scale = go.AddComponent<InterpScale>();
		scale.scaleTransform = go.transform;
		scale.scaleInterper = curve;
		go.SetActive(true);
		curve.SetGoal(1f);
		Run(0.2f);
		// With a guish spring attached, the curve's guishDelta squashes y by a quarter: scale.y =
		// 1 - guishDelta * 0.25.
		Assert.True(curve.guishDelta > 0f && Mathf.Abs(1f - curve.guishDelta * 0.25f - go.transform.localScale.y) < 1e-4f);
	}

	[Fact]
	public void ShakeRotaterAndScrollUvsMoveWithTime()
	{
		PlayerLoop.Reset();
		GameObject go = Asleep();
		var rest = go.transform.localPosition = new Vector3(1f, 1f, 0f);
		var shake = go.AddComponent<AnimateShake>();
		shake.shakeHandle = go.transform;
		var rotater = go.AddComponent<Rotater>();
		Set(rotater, "_rotateHandle", go.transform);
		Set(rotater, "_degreesPerSecond", 90f);
		var renderer = go.AddComponent<Renderer>();
		Material shared = renderer.material;
		var scroll = go.AddComponent<ScrollUvs>();
		Set(scroll, "_renderer", renderer);
		Set(scroll, "_scrollSpeed", new Vector2(0.5f, -0.25f));
		go.SetActive(true);
		shake.Shake(2f);
		Run(0.1f);
		Vector3 offset = go.transform.localPosition - rest;
		// The shake moves the object off its rest position, by at most 10 on x, and StopShake puts
		// it back exactly at rest.
		Assert.True(offset != Vector3.zero && Mathf.Abs(offset.x) <= 10f);
		shake.StopShake();
		Assert.Equal(rest, go.transform.localPosition);

		Run(2.9f);
		Quaternion turned = go.transform.localRotation;
		// After 3 s at 90 degrees per second the turn is 270 degrees. z * w = sin(θ/2)cos(θ/2) =
		// sin(θ)/2 = sin(270°)/2 = -0.5.
		Assert.Equal(-0.5f, turned.z * turned.w, 3);
		// 3 s at (0.5, -0.25) is (1.5, -0.75). Bringing each part into 0..1 gives the expected
		// (0.5, 0.25).
		Assert.True(new Vector2(0.5f, 0.25f) == renderer.material.mainTextureOffset && shared.mainTextureOffset == Vector2.zero);
	}

	[Fact]
	public void FadesFollowDurationAndCurveAndReportTheEnd()
	{
		PlayerLoop.Reset();
		GameObject go = Asleep();
		var group = Child<CanvasGroup>(go);
		group.interactable = false;
		var ui = go.AddComponent<AnimateFadeUI>();
		ui.fadeGroup = group;
		ui.fadeDuration = 0.5f;
		ui.hideOnStart = true;
		ui.fadeCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));
		var sprite = Child<SpriteRenderer>(go);
		var fader = go.AddComponent<AnimateFadeSprite>();
		fader.fadeHandle = sprite.transform;
		fader.fadeDuration = 0.5f;
		go.SetActive(true);
		Run(0.02f);
		// hideOnStart turns the group's object off after the first frame.
		Assert.False(group.gameObject.activeSelf);
		int done = 0;
		ui.OnTransitionComplete += () => done++;

		ui.SetVisible(true);
		fader.SetVisible(true);
		Run(0.12f);
		// The two keys have flat tangents, so the curve eases: t = 0.12 / 0.5 = 0.24 gives 3t² -
		// 2t³ = 0.1728 - 0.027648 = 0.145152. The sprite fades linearly to 0.24.
		Assert.Equal(0.145152f, group.alpha, 4);
		Assert.Equal(0.24f, sprite.color.a, 4);
		Run(0.4f);
		// The group keeps its own interactable setting, false, while blocksRaycasts comes on, and
		// the end is reported once.
		Assert.True(group.alpha == 1f && group.gameObject.activeSelf && !group.interactable && group.blocksRaycasts && done == 1);
		fader.SetVisible(false);
		Run(0.1f);
		fader.SetVisible(true);
		Run(0.04f);
		// Fading out for 0.1 s drops alpha to 0.8. Fading back in starts from there, so 0.04 s
		// later it is 0.88. Passing true hides the sprite at once.
		Assert.Equal(0.88f, sprite.color.a, 4);
		fader.SetVisible(false, true);
		Assert.False(sprite.enabled);
		ui.SetVisible(false);
		Run(0.2f);
		go.SetActive(false);
		// Deactivating the object during the 0.5 s fade out ends it: alpha reaches 0, no animation
		// remains, and a second end is reported.
		Assert.True(done == 2 && group.alpha == 0f && !ui.isAnimating);
	}

	[Fact]
	public void AFadeOfItsOwnGroupAnimatesAndEndsOnce()
	{
		PlayerLoop.Reset();
		GameObject go = Asleep();
		var ui = go.AddComponent<AnimateFadeUI>();
		ui.fadeGroup = go.AddComponent<CanvasGroup>();
		ui.fadeDuration = 0.5f;
		ui.hideOnStart = true;
		go.SetActive(true);
		Run(0.02f);
		int done = 0;
		ui.OnTransitionComplete += () => done++;
		ui.SetVisible(true);
		Run(0.1f);
		// A fade on the component's own CanvasGroup runs the same way: about 0.2 after 0.1 s of a
		// 0.5 s fade.
		Assert.InRange(ui.fadeGroup.alpha, 0.1f, 0.3f);
		Run(0.5f);
		ui.SetVisible(false);
		Run(0.6f);
		Assert.True(ui.fadeGroup.alpha == 0f && done == 2);
	}

	[Fact]
	public void FlashesRunOnceOrLoopAndColoursBlend()
	{
		PlayerLoop.Reset();
		GameObject go = Asleep();
		var image = go.AddComponent<Image>();
		image.color = Color.red;
		var ui = go.AddComponent<AnimateFlashUI>();
		ui.flashGraphicUI = image;
		ui.maximumFlashAlpha = 0.8f;
		var sprite = go.AddComponent<SpriteRenderer>();
		var flash = go.AddComponent<AnimateFlashSprite>();
		flash.flashSprite = sprite;
		flash.isLoop = true;
		flash.flashDuration = 0.2f;
		var blend = go.AddComponent<AnimateColorLight>();
		blend.mLight = go.AddComponent<Light>();
		var interper = go.AddComponent<SpringInterper>();
		var interpFade = go.AddComponent<InterpFadeSprite>();
		interpFade.fadeInterper = interper;
		interpFade.fadeColor = Color.blue;
		interpFade.fadeSprites = new[] { sprite };
		go.SetActive(true);
		// Activation hides the flash image until Flash is called.
		Assert.False(image.enabled);

		ui.Flash();
		Run(0.26f);
		Assert.True(image.enabled && image.color.r == 1f);
		// The image keeps its red. Alpha starts at maximumFlashAlpha and after 0.26 s stands at
		// 0.8 * 0.74.
		Assert.Equal(0.8f * 0.74f, image.color.a, 4);
		Run(0.76f);
		Assert.False(image.enabled);
		flash.Flash(Color.green);
		Run(0.5f);
		Assert.True(sprite.enabled && sprite.color.g == 1f);
		flash.Stop();
		Run(0.1f);
		// Stop lets a looping flash finish its current cycle, so the sprite is still shown 0.1 s
		// later and hidden after 0.12 s more. Stop(true) hides it at once.
		Assert.True(sprite.enabled);
		Run(0.12f);
		Assert.False(sprite.enabled);
		flash.Flash();
		Run(0.1f);
		flash.Stop(true);
		Assert.False(sprite.enabled);

		blend.SetColor(Color.black);
		Run(0.5f);
		// Blending from white to black, red is halfway at 0.5 s and the colour is black by 1.1 s.
		Assert.Equal(0.5f, blend.mLight.color.r, 4);
		Run(0.6f);
		Assert.Equal(Color.black, blend.mLight.color);
		interper.SetGoal(0.5f, true);
		// The interper value becomes the alpha of fadeColor on each listed sprite: blue at 0.5.
		Assert.Equal(new Color(0f, 0f, 1f, 0.5f), sprite.color);
	}
}
