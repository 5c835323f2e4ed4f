/*
 * On Awake, keeps the text component's authored content as a format string.
 */
using Photon.Realtime;
using TMPro;
using UnityEngine;

public class PassiveTextUi : MonoBehaviour
{
	[SerializeField]
	private TextMeshProUGUI _textUi = null;

	private string _passiveFormatString = string.Empty;

	private void Awake()
	{
		_passiveFormatString = _textUi.text;
	}

	private void PlayerCountChanged(Player[] players)
    {
		
    }
}
