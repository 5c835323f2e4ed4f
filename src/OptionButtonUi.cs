/*
 * A pooled option button with a selection marker and an optional tint on the inner button's
 * symbol.
 */
using UnityEngine;

public class OptionButtonUi : PoolableUI
{
	[SerializeField]
	private CustomButtonUI _buttonUi = null;
	public CustomButtonUI buttonUi => _buttonUi;
	[SerializeField]
	private GameObject _selectHandle = null;

	public void Select(bool isSelected)
    {
		_selectHandle.SetActive(isSelected);
    }

	public void SetColor(Color color)
    {
		_buttonUi.alternateSymbolColor = color;
		_buttonUi.useAlternateColor = true;
    }

    public override void OnPooled()
    {
        base.OnPooled();

		// The tint is turned off when the button is pooled, so a reused button starts untinted
		// unless SetColor is called again.
		_buttonUi.useAlternateColor = false;
	}
}
