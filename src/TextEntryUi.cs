/*
 * A text field with a confirm button that is enabled only while LocalGameConstants.NormalizeString
 * returns a non-null value for the typed text.
 */
using TMPro;
using UnityEngine;

public class TextEntryUi : MonoBehaviour
{
	[SerializeField]
	private TMP_InputField _inputFieldUi = null;
    [SerializeField]
	private CustomButtonUI _buttonUi = null;

    private void Awake()
	{
		_inputFieldUi.onValueChanged.AddListener(OnTextUpdated);
	}

	private void OnTextUpdated(string val)
    {
		string processed = LocalGameConstants.NormalizeString(val);
		_buttonUi.interactable = processed != null;
	}

	public void Setup(string defaultInput)
    {
		gameObject.SetActive(true);
		_inputFieldUi.text = defaultInput;
		// Called directly so the button state matches the default text even if assigning it raises
		// no change event.
		OnTextUpdated(defaultInput);
    }

	public string GetEntry()
    {
		// Returns the normalized text, which is null whenever the button would be disabled.
		return LocalGameConstants.NormalizeString(_inputFieldUi.text);
    }
}
