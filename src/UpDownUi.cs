/*
 * A stepper holding an integer clamped to a range, shown either as text or as a die face. Every
 * set or press clamps the value, updates the up and down buttons so neither can step past the
 * range, and raises OnValueChanged even when the clamped value is unchanged.
 */
using TMPro;
using UnityEngine;
using Faraway;

public class UpDownUi : MonoBehaviour
{
	public delegate void ValueChangeHandler(int newValue);

	public event ValueChangeHandler OnValueChanged = (int a) => { };

	[SerializeField]
	private TextMeshProUGUI _amountTextUi;
    [SerializeField]
    private DiceUi _diceUi;
	[SerializeField]
	private bool _useDice = false;
	[SerializeField]
	private CustomButtonUI _upButtonUi;
	[SerializeField]
	private CustomButtonUI _downButtonUi;
	private int _value;
	private Vector2Int _range = new Vector2Int(0, 1);

	public int value
	{
		get
		{
            return _value;
		}
	}

	private void Awake()
	{
		_amountTextUi.enabled = !_useDice;
		_diceUi.gameObject.SetActive(_useDice);
	}

	public void Set(int val, Vector2Int range)
	{
		_range = range;
		SetValue(val);
	}

	private void SetValue(int value) 
    {
		_value = Mathf.Clamp(value, _range.x, _range.y);
		if (_useDice)
		{
			_diceUi.SetFace(_value);
		} 
        else 
        {
			_amountTextUi.text = _value.ToString();
		}
		_upButtonUi.interactable = _value < _range.y;
		_downButtonUi.interactable = _value > _range.x;
		OnValueChanged(_value);
	}

	public void Press(int direction) 
    {
		// Any positive direction steps up by 1; zero or a negative direction steps down by 1.
		int change = direction > 0 ? 1 : -1;
		SetValue(_value + change);
	}
}
