/*
 * Pooled button for choosing a player; it shows the player's icon and sets the player's name as
 * the button name.
 */
using TMPro;
using UnityEngine;

public class DriverButtonUi : PoolableUI
{
	[SerializeField]
	private CustomButtonUI _buttonUi;
	[SerializeField]
	private PlayerIconUi _iconUi;

	public void SetPlayer(FlowController.PlayerData player) 
    {
		_buttonUi.buttonName = player.name;
		_iconUi.Display(player, GameType.None, true, string.Empty, string.Empty);
	}
}
