/*
 * Pooled plain text label for a word that cannot be toggled.
 */
using TMPro;
using UnityEngine;

public class CategoryLabelUi : PoolableUI
{
	[SerializeField]
	private TextMeshProUGUI _buttonUi;

	public void SetText(string text) 
    {
		_buttonUi.text = text;
	}
}
