/*
 * The tests run ControllerManager over the keyboard and gamepad controllers. They set keys and
 * axes with Input.SetKey and Input.SetAxis, advance frames with Run, and compare the manager's
 * combined answers with each controller's own ControlData. In these tests Digital0 follows Space
 * on the keyboard and JoystickButton2 on the gamepad. The arrows and the 7th and 8th axes feed the
 * dpad direction.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using static ControllerManager.ControlTypes;
using static ComponentsMotionTests;

/// <summary>Input: the controller manager over the keyboard and gamepad controllers.</summary>
public class ComponentsInputTests
{
	/// <summary>
	/// Controllers become children of an inactive root, and the root is activated only once all of
	/// them are attached. One frame then runs so the manager is ready before the first key changes.
	/// </summary>
	static ControllerManager NewManager(params System.Type[] controllers)
	{
		var root = new GameObject("input");
		root.SetActive(false);
		var manager = root.AddComponent<ControllerManager>();
		foreach (System.Type type in controllers)
		{
			new GameObject(type.Name).AddComponent(type).transform.SetParent(root.transform);
		}
		root.SetActive(true);
		Run(0.02f);
		return manager;
	}

	[Fact]
	public void KeysGoDownStayAndUpWithTheirHeldTime()
	{
		PlayerLoop.Reset();
		ControllerManager manager = NewManager(typeof(ControllerKeyboard));
		// The ControlData reference is taken once and read again after later frames, so the same
		// object is updated from frame to frame.
		ControlData jump = manager.controllers[0].GetControlData(Digital0);
		Input.SetKey(KeyCode.Space, true);
		Run(0.02f);
		Assert.True(manager.GetControlDown(Digital0));
		// The duration is 0 on the frame the key goes down, about 1 after a second held, and -1
		// once the key is up.
		Assert.Equal(0f, jump.controlDuration);
		Run(1f);
		Assert.True(!manager.GetControlDown(Digital0) && jump.isEventStay);
		Assert.Equal(1f, jump.controlDuration, 3);
		// The second argument is a minimum held time: 0.99 s is passed after 1 s of holding, and
		// 1.1 s is not.
		Assert.True(manager.GetControl(Digital0, 0.99f) && !manager.GetControl(Digital0, 1.1f));
		Input.SetKey(KeyCode.Space, false);
		Run(0.02f);
		Assert.True(manager.GetControlUp(Digital0));
		Run(0.02f);
		Assert.False(manager.GetControl(Digital0));
		Assert.Equal(-1f, jump.controlDuration);
	}

	[Fact]
	public void DpadFollowsTheArrowsAndTheNewerOppositeKey()
	{
		PlayerLoop.Reset();
		ControllerManager manager = NewManager(typeof(ControllerKeyboard));
		List<Vector2> changes = new List<Vector2>();
		manager.OnDirectionChanged += changes.Add;
		Input.SetKey(KeyCode.RightArrow, true);
		Input.SetKey(KeyCode.UpArrow, true);
		Run(0.04f);
		Input.SetKey(KeyCode.UpArrow, false);
		Input.SetKey(KeyCode.RightArrow, false);
		Run(0.04f);
		// Pressing right and up together gives one change to (1, 1), and releasing both gives one
		// change to zero. The event fires only when the direction changes, not on every frame.
		Assert.Equal(new[] { new Vector2(1f, 1f), Vector2.zero }, changes);

		Input.SetKey(KeyCode.LeftArrow, true);
		Run(1.5f);
		Input.SetKey(KeyCode.RightArrow, true);
		Run(0.02f);
		// With left held and right pressed later, the newer key wins and keeps winning. Releasing
		// right brings back left, (-1, 0).
		Assert.Equal(new Vector2(1f, 0f), manager.GetDpadDirection());
		Run(1.5f);
		Assert.Equal(new Vector2(1f, 0f), manager.GetDpadDirection());
		// The keyboard gives no joystick axis unless reportJoystickAsDpad is set. Then GetAxis
		// reports the dpad direction.
		Assert.Equal(Vector2.zero, manager.GetAxis());
		manager.reportJoystickAsDpad = true;
		Assert.Equal(new Vector2(1f, 0f), manager.GetAxis());
		Input.SetKey(KeyCode.RightArrow, false);
		Run(0.04f);
		Assert.Equal(new Vector2(-1f, 0f), manager.GetDpadDirection());
	}

	[Fact]
	public void GamepadButtonsAndAxesAndTwoDevicesAtOnce()
	{
		PlayerLoop.Reset();
		// The gamepad is added first, so it is controllers[0].
		ControllerManager manager = NewManager(typeof(ControllerGamepad), typeof(ControllerKeyboard));
		Input.SetKey(KeyCode.Space, true);
		Run(0.04f);
		Input.SetKey(KeyCode.JoystickButton2, true);
		Run(0.02f);
		Assert.True(manager.controllers[0].GetControlData(Digital0).isEventDown);
		// The gamepad sees its own button go down, but the manager reports no down because Space
		// already holds the control. In the same way, releasing Space while the button is held
		// reports no up, and the up comes only when the last source is released.
		Assert.False(manager.GetControlDown(Digital0));
		Input.SetKey(KeyCode.Space, false);
		Run(0.04f);
		Assert.False(manager.GetControlUp(Digital0));
		Input.SetKey(KeyCode.JoystickButton2, false);
		Run(0.02f);
		Assert.True(manager.GetControlUp(Digital0));

		Input.SetAxis("7th Axis", -1f);
		Input.SetAxis("8th Axis", 1f);
		Run(0.02f);
		// A 7th axis of -1 and an 8th axis of 1 give (-1, -1), so the 8th axis is read with its
		// sign flipped.
		Assert.Equal(new Vector2(-1f, -1f), manager.GetDpadDirection());
		Input.SetAxis("7th Axis", 0f);
		Input.SetAxis("8th Axis", 0f);
		Input.SetAxis("X-Axis", 0.9f);
		Input.SetAxis("Y-Axis", -0.3f);
		Input.SetAxis("3rd Axis", 0.005f);
		Input.SetAxis("4th Axis", 0.4f);
		Run(0.04f);
		// Y is flipped, so -0.3 becomes 0.3. On the right stick (3rd and 4th axes), 0.005 reads as
		// 0 and 0.4 becomes -0.4.
		Assert.Equal(new Vector2(0.9f, 0.3f), manager.GetAxis());
		Assert.Equal(new Vector2(0f, -0.4f), manager.GetAxis(ControllerManager.JoystickTypes.Right));
		Assert.Equal(Vector2.zero, manager.GetDpadDirection());
		manager.reportJoystickAsDpad = true;
		// With the flag set, the stick at (0.9, 0.3) is reported as the dpad direction (1, 0).
		Assert.Equal(new Vector2(1f, 0f), manager.GetDpadDirection());

		Input.SetKey(KeyCode.JoystickButton0, true);
		Run(0.02f);
		// Once the manager is disabled, a button still held down no longer reads as pressed.
		manager.SetEnabled(false);
		Run(0.02f);
		Assert.False(manager.GetControl(Digital3));
	}
}
