/*
 * Keyboard implementation of IController: the constructor maps each control type to one or more
 * KeyCodes, Init wraps each list in a ControlDataKeyboard, and UpdateInput advances them all.
 * After that update, opposing arrow keys are resolved so that only one direction of each pair is
 * reported when both are held. Init must run before the other methods, since _controlDatas is null
 * until then.
 */
using UnityEngine;
using System.Collections.Generic;

public class ControllerKeyboard : MonoBehaviour, IController
{
	#region Variables (Private)
	private ControlDataKeyboard[] _controlDatas = null;
	/// <summary>
	/// Indexed by the integer value of ControllerManager.ControlTypes; Digital0 is the only control
	/// given two keys.
	/// </summary>
	private List<KeyCode>[] _controlTypesToKeyCodes = null;
	#endregion

	#region Variables (Public)
	#endregion

	public ControllerKeyboard()
	{
		_controlTypesToKeyCodes = new List<KeyCode>[ControllerManager.CONTROL_COUNT];

		_controlTypesToKeyCodes[((int)ControllerManager.ControlTypes.Left)] = new List<KeyCode>() { KeyCode.LeftArrow };
		_controlTypesToKeyCodes[((int)ControllerManager.ControlTypes.Right)] = new List<KeyCode>() { KeyCode.RightArrow };
		_controlTypesToKeyCodes[((int)ControllerManager.ControlTypes.Up)] = new List<KeyCode>() { KeyCode.UpArrow };
		_controlTypesToKeyCodes[((int)ControllerManager.ControlTypes.Down)] = new List<KeyCode>() { KeyCode.DownArrow };
		_controlTypesToKeyCodes[((int)ControllerManager.ControlTypes.Digital0)] = new List<KeyCode>() { KeyCode.S, KeyCode.Space };
		_controlTypesToKeyCodes[((int)ControllerManager.ControlTypes.Digital1)] = new List<KeyCode>() { KeyCode.Z };
		_controlTypesToKeyCodes[((int)ControllerManager.ControlTypes.Digital2)] = new List<KeyCode>() { KeyCode.W };
		_controlTypesToKeyCodes[((int)ControllerManager.ControlTypes.Digital3)] = new List<KeyCode>() { KeyCode.A };
		_controlTypesToKeyCodes[((int)ControllerManager.ControlTypes.Shoulder0)] = new List<KeyCode>() { KeyCode.Alpha1 };
		_controlTypesToKeyCodes[((int)ControllerManager.ControlTypes.Shoulder1)] = new List<KeyCode>() { KeyCode.Alpha2 };
	}

	public void Init()
	{
		_controlDatas = new ControlDataKeyboard[ControllerManager.CONTROL_COUNT];
		for (int i = 0; i < _controlDatas.Length; i++)
		{
			_controlDatas[i] = new ControlDataKeyboard();
			_controlDatas[i].Init(_controlTypesToKeyCodes[i]);
		}
	}

	public void UpdateInput(float deltaTime)
	{
		for (int i = 0; i < _controlDatas.Length; i++)
		{
			_controlDatas[i].UpdateInput(deltaTime);
		}

		// Fake d-pad's 'current' press and direction:
		UpdateInputDPad(ControllerManager.ControlTypes.Left, ControllerManager.ControlTypes.Right);
		UpdateInputDPad(ControllerManager.ControlTypes.Up, ControllerManager.ControlTypes.Down);
	}

	/// <summary>
	/// Takes the two opposite controls of one d-pad axis; it runs after every control has been
	/// updated, so it sees this frame's presses.
	/// </summary>
	private void UpdateInputDPad(ControllerManager.ControlTypes type0, ControllerManager.ControlTypes type1)
	{
		ControlData control0 = GetControlData(type0);
		ControlData control1 = GetControlData(type1);
		// When both keys of a pair are held, the one that is not newer is overridden to None, so
		// holding Left and then pressing Right reports only Right.
		if (control0.IsDown() && control1.IsDown())
		{
			if (control0.IsNewerThan(control1))
			{
				control1.SetOverrideState(ControlData.ControlStates.None);
			}
			else
			{
				// If neither reports being newer, control0 is the one suppressed.
				control0.SetOverrideState(ControlData.ControlStates.None);
			}
		}
	}

	public void Disable()
	{
		for (int i = 0; i < _controlDatas.Length; i++)
		{
			_controlDatas[i].NullOut();
		}
	}

	public ControlData GetControlData(ControllerManager.ControlTypes controlType)
	{
		return _controlDatas[((int)controlType)];
	}

	public ControlData[] GetControlDatas()
	{
		return _controlDatas;
	}

	public Vector2 GetAxis(ControllerManager.JoystickTypes joystickType, bool isJoystickDpad)
	{
		// Keyboard has no analog stick: joystickType is ignored, and the result stays zero unless
		// the d-pad is asked for.
		Vector2 result = Vector2.zero;

		if (isJoystickDpad)
		{
			result = ControllerManager.DpadToDirection(GetControlData(ControllerManager.ControlTypes.Left),
				GetControlData(ControllerManager.ControlTypes.Right),
				GetControlData(ControllerManager.ControlTypes.Up),
				GetControlData(ControllerManager.ControlTypes.Down),
				true);
		}

		return result;
	}
}
