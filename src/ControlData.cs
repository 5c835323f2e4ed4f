/*
 * Tracks one input's press cycle across updates: None, then Down on the first update the input
 * reads active, Stay while it stays active, Up on the first update it reads inactive, then back to
 * None. Subclasses supply the raw reading through GetButton or GetAxis, chosen by Init or SetAxis.
 * UpdateInput must run once per update; it clears any override, grows the held time, then
 * refreshes the state.
 */
using UnityEngine;

public abstract class ControlData
{

    public enum ButtonTypes
    {
        Button,
        DigitalAxis,
        SIZE
    }

    public enum ControlStates
    {
        None,
        Down,
        Stay,
        Up,
        SIZE
    }

    protected ControlStates _controlState;
    public ControlStates controlState
    {
        get
        {
            ControlStates result = _controlState;
            // SIZE marks no override; any other value replaces the real state for every reader
            // until the next UpdateInput.
            if (_overrideState != ControlStates.SIZE)
            {
                result = _overrideState;
            }
            return result;
        }
    }
    protected ControlStates _overrideState = ControlStates.SIZE;

    /// <summary>
    /// -1 means not held; a press sets it to 0 and each later update adds its delta time.
    /// </summary>
    private float _controlDuration = -1f;
    public float controlDuration
    {
        get { return _controlDuration; }
    }

    protected ButtonTypes _buttonType;
    protected int _axisDirection = 1;

    public bool isEventDown
    {
        get
        {
            return controlState == ControlStates.Down;
        }
    }
    public bool isEventStay
    {
        get
        {
            return controlState == ControlStates.Stay;
        }
    }
    public bool isEventUp
    {
        get
        {
            return controlState == ControlStates.Up;
        }
    }

    public void Init()
    {
        _buttonType = ControlData.ButtonTypes.Button;
    }

    public void SetAxis(int direction)
    {
        _buttonType = ControlData.ButtonTypes.DigitalAxis;
        _axisDirection = direction;
    }

    public virtual void UpdateInput(float deltaTime)
    {
        SetOverrideState(ControlStates.SIZE);
        // Checked before RefreshState, so time follows the previous state: the press update leaves
        // it at 0, and updates in Stay or Up still add time.
        if (IsDown())
        {
            _controlDuration += deltaTime;
        }

        RefreshState();
    }

    public void SetOverrideState(ControlStates state)
    {
        _overrideState = state;
    }

    public void NullOut()
    {
        _controlState = ControlStates.None;
        _controlDuration = -1f;
    }

    /// <summary>
    /// Up still counts as down on the release update. A non-negative minDuration also requires the
    /// held time to be at least that value.
    /// </summary>
    public bool IsDown(float minDuration = -1f)
    {
        bool result = controlState != ControlStates.None;
        if (result &&
            minDuration >= 0f)
        {
            result = _controlDuration >= minDuration;
        }
        return result;
    }

    public bool IsNewerThan(ControlData other)
    {
        bool result = false;
        // True when this is held and either held for less time than other or other is not held;
        // for example 0.2 against 0.5 gives true.
        if (controlDuration >= 0f)
        {
            if (controlDuration < other.controlDuration ||
                other.controlDuration < 0f)
            {
                result = true;
            }
        }
        return result;
    }

    protected abstract bool GetButton();
    protected abstract bool GetAxis();

    protected virtual void RefreshState()
    {
        bool isInput = false;

        switch (_buttonType)
        {
            case ButtonTypes.Button:
                isInput = GetButton();
                break;
            case ButtonTypes.DigitalAxis:
                isInput = GetAxis();
                break;
        }

        if (isInput)
        {
            // Only None becomes Down, so a press on the update right after Up goes straight to
            // Stay.
            if (_controlState == ControlStates.None)
            {
                _controlState = ControlStates.Down;
                _controlDuration = 0f;
            }
            else
            {
                _controlState = ControlStates.Stay;
            }
        }
        else
        {
            switch (_controlState)
            {
                case ControlStates.Down:
                case ControlStates.Stay:
                    _controlState = ControlStates.Up;
                    break;
                // Up and None both land here, returning to None with the held time reset.
                default:
                    NullOut();
                    break;
            }
        }
    }
}
