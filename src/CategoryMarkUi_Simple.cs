/*
 * Shows another player's entry on the results screen as one read-only line of text with the
 * player's icon, and an alternate background when isOdd is set.
 */
using TMPro;
using UnityEngine;

public class CategoryMarkUi_Simple : PoolableUI
{
	[SerializeField]
	private PlayerIconUi _playerIconUi;
	[SerializeField]
	private GameObject _oddEnableHandle;
	[SerializeField]
	private TextMeshProUGUI _entryTextUi;

	public void SetEntry(int playerId, string entry, bool isOdd) 
    {
		FlowController.PlayerData player = FlowController.instance.GetPlayer(playerId);
		_playerIconUi.Display(player, GameType.Categories, true, string.Empty, string.Empty);
		_oddEnableHandle.SetActive(isOdd);
		_entryTextUi.text = entry;
	}
}
