/*
 * Edits one integer setting in a text field, showing it shifted by a display offset and removing
 * that offset when the value is read back. Example with an offset of 1: Set with a value of 3
 * shows "4". GetValue then turns "4" into 3, "0" into 0 rather than -1, and unparsable text into
 * the last set value, 3.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class ValueSetterUi : PoolableUI
{
#pragma warning disable 0649 // Field is never assigned

    [SerializeField] private TextMeshProUGUI _labelTextUi = null;
    [SerializeField] private TMP_InputField _inputFieldUi = null;

#pragma warning restore 0649 // Field assigned to null

    private int _defaultValue = 1;
    private string _key = string.Empty;
    private int _displayOffset;

    public string key
    {
        get { return _key; }
    }

    public void Set(string key, string label, int value, int valueOffset)
    {
        _key = key;
        _labelTextUi.text = label;
        _displayOffset = valueOffset;
        SetValue(value + _displayOffset);
    }

    public void SetValue(int value)
    {
        // SetValue takes the displayed number with the offset included, and GetValue's fallback
        // subtracts the offset from it.
        _defaultValue = value;
        _inputFieldUi.text = value.ToString();
    }

    public int GetValue()
    {
        var returnValue = _defaultValue - _displayOffset;
        var parsedValue = -1;
        if (int.TryParse(_inputFieldUi.text, out parsedValue))
        { returnValue = Mathf.Max(0, (parsedValue - _displayOffset)); }
        return returnValue;
    }
}
