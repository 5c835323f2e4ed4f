/*
 * Shows a setting's description and a button whose caption switches between two texts given to
 * Init. Init must run before SetEnabled, because the captions start empty.
 */
using UnityEngine;
using TMPro;

public class SettingsToggleUi : MonoBehaviour
{
#pragma warning disable 0649 // Field is never assigned

    [SerializeField] private CustomButtonUI _buttonUi = null;
    [SerializeField] private TextMeshProUGUI _descritionTextUi = null;

#pragma warning restore 0649 // Field assigned to null

    private string _enabledText = string.Empty;
    private string _disabledText = string.Empty;

    public void Init(string description, string enabledText, string disabledText)
    {
        _descritionTextUi.text = description;
        _enabledText = enabledText;
        _disabledText = disabledText;
    }

    public void SetEnabled(bool isEnabled, bool includeButton = false)
    {
        _buttonUi.SetText((isEnabled) ? _enabledText : _disabledText);

        // Interactability changes only when asked. Otherwise the button stays clickable whatever
        // state it shows.
        if (includeButton)
        { _buttonUi.interactable = isEnabled; }
    }
}
