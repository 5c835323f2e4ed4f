/*
 * Shows one game as a pressable button with its icon, name and a status line, and reports the
 * chosen game through OnPressed. OnFirstInit wires the inner button once and ApplyData stores the
 * game data. Refresh reads that stored data, so it must come after ApplyData.
 */
using GameDatas;
using TMPro;
using UnityEngine;

public class GameButtonUi : PoolableUI
{
    [SerializeField]
    private CustomButtonUI _buttonUi = null;
	[SerializeField]
	private TextMeshProUGUI _nameTextUi = null;
    [SerializeField]
	private TextMeshProUGUI _descriptionTextUi = null;

	public delegate void PressHandler(GameType game);
	public event PressHandler OnPressed = (game) => { };

	private GameData _data = null;

	public override void OnFirstInit()
    {
        base.OnFirstInit();

		_buttonUi.OnPressed += OnButtonPressed;
    }

    public void ApplyData(GameData data)
    {
		_data = data;
		_buttonUi.SetSprite(data.icon);
		_nameTextUi.text = data.name;
	}

	public void Refresh(bool isOnline)
    {
		// Coming soon is checked before the online rule, so a game that is both coming soon and
		// online-only shows "Coming soon!". Otherwise the data's subheader is shown and the button
		// stays enabled.
		bool interactable = true;
		string subtext = _data.subheader;

		if (_data.isComingSoon)
        {
			interactable = false;
			subtext = "Coming soon!";
		}
		else if (_data.onlineOnly && !isOnline)
        {
			interactable = false;
			subtext = "Only playable online";
		}

		_buttonUi.interactable = interactable;
		_descriptionTextUi.text = subtext;
    }

	private void OnButtonPressed(string buttonName)
    {
		// The inner button's name is ignored; the game comes from the stored data.
		OnPressed(_data.game);
    }
}
