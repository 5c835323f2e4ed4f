/*
 * Gamepad implementation of IController: the constructor fixes which Unity input names feed each
 * control type, Init builds one ControlDataGamepad per control from those names, and UpdateInput
 * advances all of them each frame. GetAxis reads a stick through GetAxisValue, which shapes the
 * raw value with joystickSmoothingCurve and applies a dead zone, and it can let the d-pad win when
 * the d-pad is pushed harder. Init must run before UpdateInput, Disable or the getters, since
 * _controlDatas is null until then.
 */
using UnityEngine;
using System.Collections.Generic;

public class ControllerGamepad : MonoBehaviour, IController
{
	#region Variables (Private)
	private ControlDataGamepad[] _controlDatas = null;
	/// <summary>
	/// Indexed by the integer value of ControllerManager.ControlTypes; each entry lists the input
	/// names that drive that control.
	/// </summary>
	private List<string>[] _controlTypesToKeyCodes = null;
	/// <summary>
	/// Indexed by the integer value of JoystickTypes, paired with the element at the same index of
	/// the Y array.
	/// </summary>
	private string[] _xJoystickTypesToKeyCodes = null;
	private string[] _yJoystickTypesToKeyCodes = null;
	#endregion

	#region Variables (Public)
	public AnimationCurve joystickSmoothingCurve = null;
	public float minimumInputStrength = 0;
	#endregion

	public ControllerGamepad()
	{
		_controlTypesToKeyCodes = new List<string>[ControllerManager.CONTROL_COUNT];
		_controlTypesToKeyCodes[((int)ControllerManager.ControlTypes.Left)] = new List<string>() { "7th Axis" };
		_controlTypesToKeyCodes[((int)ControllerManager.ControlTypes.Right)] = new List<string>() { "7th Axis" };
		_controlTypesToKeyCodes[((int)ControllerManager.ControlTypes.Up)] = new List<string>() { "8th Axis" };
		_controlTypesToKeyCodes[((int)ControllerManager.ControlTypes.Down)] = new List<string>() { "8th Axis" };
		_controlTypesToKeyCodes[((int)ControllerManager.ControlTypes.Digital0)] = new List<string>() { "joystick button 2" };
		_controlTypesToKeyCodes[((int)ControllerManager.ControlTypes.Digital1)] = new List<string>() { "joystick button 1" };
		_controlTypesToKeyCodes[((int)ControllerManager.ControlTypes.Digital2)] = new List<string>() { "joystick button 3" };
		_controlTypesToKeyCodes[((int)ControllerManager.ControlTypes.Digital3)] = new List<string>() { "joystick button 0" };
		_controlTypesToKeyCodes[((int)ControllerManager.ControlTypes.Shoulder0)] = new List<string>() { "joystick button 4", "joystick button 6" };
		_controlTypesToKeyCodes[((int)ControllerManager.ControlTypes.Shoulder1)] = new List<string>() { "joystick button 5", "joystick button 7" };
		_xJoystickTypesToKeyCodes = new string[] { "X-Axis", "3rd Axis" };
		_yJoystickTypesToKeyCodes = new string[] { "Y-Axis", "4th Axis" };

		minimumInputStrength = 0.01f;
	}

	public void Init()
	{
		_controlDatas = new ControlDataGamepad[ControllerManager.CONTROL_COUNT];
		for (int i = 0; i < _controlDatas.Length; i++)
		{
			_controlDatas[i] = new ControlDataGamepad();
			_controlDatas[i].Init(_controlTypesToKeyCodes[i]);
		}
		// Left/Right and Up/Down each share one axis name, so they are given opposite signs here
		// to tell the two directions of that axis apart.
		_controlDatas[((int)ControllerManager.ControlTypes.Left)].SetAxis(-1);
		_controlDatas[((int)ControllerManager.ControlTypes.Right)].SetAxis(1);
		_controlDatas[((int)ControllerManager.ControlTypes.Up)].SetAxis(-1);
		_controlDatas[((int)ControllerManager.ControlTypes.Down)].SetAxis(1);
	}

	public void UpdateInput(float deltaTime)
	{
		for (int i = 0; i < _controlDatas.Length; i++)
		{
			_controlDatas[i].UpdateInput(deltaTime);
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
		Vector2 result = Vector2.zero;
		result.x = GetAxisValue(joystickType, true);
		result.y = -GetAxisValue(joystickType, false);

		if (isJoystickDpad)
		{
			Vector2 dPadValue = ControllerManager.DpadToDirection(GetControlData(ControllerManager.ControlTypes.Left),
				GetControlData(ControllerManager.ControlTypes.Right),
				GetControlData(ControllerManager.ControlTypes.Up),
				GetControlData(ControllerManager.ControlTypes.Down),
				true);
			// The stronger input wins: a stick at (0.3, 0) has squared length 0.09, so a d-pad
			// direction of (0, 1), with squared length 1, replaces it.
			if (dPadValue.sqrMagnitude > result.sqrMagnitude)
			{
				result = dPadValue;
			}
		}

		return result;
	}

	#region Internal
	private float GetAxisValue(ControllerManager.JoystickTypes joystickType, bool isHorizontal)
	{
		string axisName = _xJoystickTypesToKeyCodes[((int)joystickType)];
		if (!isHorizontal)
			axisName = _yJoystickTypesToKeyCodes[((int)joystickType)];

		float result = Input.GetAxisRaw(axisName);
		// The curve is applied to the unsigned size and the sign is restored afterwards, so both
		// directions share one response shape.
		float magnitude = UtilsMath.EvaluateCurve(Mathf.Abs(result), joystickSmoothingCurve);
		magnitude *= Mathf.Sign(result);

		// Dead zone: if the shaped value is, say, 0.005 against the default minimum of 0.01, the
		// axis reads 0.
		if (Mathf.Abs(magnitude) <= minimumInputStrength)
		{
			magnitude = 0;
		}

		return magnitude;
	}
	#endregion
}
