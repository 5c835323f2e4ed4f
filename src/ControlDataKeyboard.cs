using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Any one of the key codes held turns the control on. Only button mode works, so an
/// axis-configured keyboard control never fires.
/// </summary>
public class ControlDataKeyboard : ControlData
{
    private KeyCode[] _keys;

    public void Init( List<KeyCode> keycodes)
    {
        Init();
        _keys = keycodes.ToArray();
    }

    protected override bool GetButton()
    {
        bool result = false;
        for (int i = 0; i < _keys.Length; i++)
        {
            if (Input.GetKey(_keys[i]))
            {
                result = true;
                break;
            }
        }

        return result;
    }

    protected override bool GetAxis()
    {
        //If the keyboard wants to support axis, it'd
        //  need to use GetKey, then determine their own axis values...
        return false;
    }
}
