/*
 * Shows one network room as a button with its name and player count. Pressing it asks the lobby
 * screen to join that room, using the name stored by SetRoom.
 */
using Photon.Realtime;
using TMPro;
using UnityEngine;

public class PartyButtonUi : PoolableUI
{
	[SerializeField]
	private CustomButtonUI _buttonUi = null;
	[SerializeField]
	private TextMeshProUGUI _countTextUi = null;
	[SerializeField]
	private GameObject _unlockEnableHandle = null;
	[SerializeField]
	private GameObject _lockEnableHandle = null;

	private string _roomName = string.Empty;

	public override void OnFirstInit()
    {
        base.OnFirstInit();

		// This is subscribed once at first init, so the handler is not added again each time the
		// button is reused.
		_buttonUi.OnPressed += OnPressed;
    }

	public void SetRoom(RoomInfo roomInfo)
    {
		_roomName = roomInfo.Name;
		_buttonUi.SetText(_roomName);
		_countTextUi.text = string.Format(
			"{0}",
			roomInfo.PlayerCount,
			roomInfo.MaxPlayers
		);

		// A closed room gets a disabled button, and the lock object is shown instead of the unlock
		// object.
		bool isOpen = roomInfo.IsOpen;
		_buttonUi.interactable = isOpen;
		_unlockEnableHandle.SetActive(isOpen);
		_lockEnableHandle.SetActive(!isOpen);
    }

	private void OnPressed(string buttonName)
    {
		ScreenUI_Lobby lobbyUi = ScreenManager.instance.GetScreen<ScreenUI_Lobby>();
		lobbyUi.RequestRoom(_roomName);
    }
}
