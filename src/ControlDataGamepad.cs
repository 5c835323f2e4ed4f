using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The strings are Unity input names: key names for buttons and axis names for digital axes. Any
/// one of them being active turns the control on.
/// </summary>
public class ControlDataGamepad : ControlData
{
    //Initialize our control from a give set of desired keycodes
    //All listed keycodes will behave each in combination with each other
    //  For instance, the gamepad buttons will be "OR'd" as well as keyboard
    private string[] _keys;

    public void Init(List<string> keycodes)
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
        bool result = false;
        for (int i = 0; i < _keys.Length; i++)
        {
            float val = Input.GetAxisRaw(_keys[i]);
            // Mathf.Sign returns 1 for zero, so zero is excluded first. Only input in the
            // direction set by SetAxis counts.
            if( val != 0f &&
                Mathf.Sign( val ) == Mathf.Sign(_axisDirection ) )
            {
                result = true;
                break;
            }
        }

        return result;
    }
}
