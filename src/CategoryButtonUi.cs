/*
 * Shows one word of the player's entry as a toggle button: each press flips it between enabled and
 * disabled, and a disabled word is shown through _disabledFormatString with the button's alternate
 * color. SetText always resets the word to enabled.
 */
using UnityEngine;

public class CategoryButtonUi : PoolableUI
{
	[SerializeField]
	private CustomButtonUI _buttonUi;
	[SerializeField]
	private string _disabledFormatString = string.Empty;
	private bool _isEnabled = true;
	private string _text = string.Empty;
	public override void OnFirstInit()
	{
		base.OnFirstInit();
		_buttonUi.OnPressed += OnPress;
	}

	public bool isEnabled
	{
		get
		{
			return _isEnabled;
		}
	}

	public void SetText(string text) 
    {
		_text = text;
		SetEnabled(true);
	}

	private void SetEnabled(bool isEnabled) 
    {
		_isEnabled = isEnabled;
		_buttonUi.useAlternateColor = !_isEnabled;
		string text = _text;
		if (!_isEnabled) 
        {
			// The format string receives the plain text as argument {0}.
			text = string.Format(_disabledFormatString, _text);
		}
		_buttonUi.SetText(text);
	}

	private void OnPress(string buttonName) 
    {
		SetEnabled(!_isEnabled);
	}

	public void SetInteractable(bool isInteractable) 
    {
		_buttonUi.interactable = isInteractable;
	}
}
