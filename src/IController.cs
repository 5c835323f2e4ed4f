/*
 * Contract for an input source: lifecycle calls, a per-frame UpdateInput, and queries for control
 * states and axes.
 */
using UnityEngine;

public interface IController
{
    void Init();
    void Disable();
    void UpdateInput(float deltaTime);
    ControlData GetControlData(ControllerManager.ControlTypes controlType);
    ControlData[] GetControlDatas();
    Vector2 GetAxis(ControllerManager.JoystickTypes joystickType, bool isJoystickDpad);
}
