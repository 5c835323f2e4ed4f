/*
 * One pooled entry row of the categories game, with a one-based number, the category text, and an
 * input field whose focus marks the row as selected. SetCategory clears any earlier text and
 * stores the index and callback that OnSelected reports back to the owner.
 */
using System;
using TMPro;
using UnityEngine;

public class CategoryUi : PoolableUI
{
	[SerializeField]
	private TextMeshProUGUI _categoryNumberTextUi;
	[SerializeField]
	private TextMeshProUGUI _categoryTextUi;
	[SerializeField]
	private TMP_InputField _inputTextUi;
	[SerializeField]
	private GameObject _oddEnableHandle;
	[SerializeField]
	private GameObject _selectedEnableHandle;
	private Action<int> _onSelect = null;
	private int _index;

	public void SetCategory(int index, string category, bool isOdd, Action<int> onSelect) 
    {
		_categoryNumberTextUi.text = (index + 1).ToString();
		_categoryTextUi.text = category;
		_inputTextUi.text = string.Empty;
		_oddEnableHandle.SetActive(isOdd);
		_index = index;
		_onSelect = onSelect;
	}

	public string GetEntry() 
    {
		return _inputTextUi.text;
	}

	public bool IsSelected() 
    {
		// Selection is read from keyboard focus, not from _selectedEnableHandle.
		return _inputTextUi.isFocused;
	}

	public void SetSelected(bool isSelected) 
    {
		if (isSelected) 
        {
			_inputTextUi.Select();
		}
		_selectedEnableHandle.SetActive(isSelected);
	}

	public void OnSelected() 
    {
		_onSelect(_index);
	}
}
