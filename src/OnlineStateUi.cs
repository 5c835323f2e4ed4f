/*
 * Shows the player's name in every bound label and the room name as a quoted phrase, such as is in
 * "Den".
 */
using TMPro;
using UnityEngine;

public class OnlineStateUi : MonoBehaviour {
    [SerializeField] TextMeshProUGUI _roomNameTextUi = default;
    [SerializeField] TextMeshProUGUI[] _playerNameTextUis = default;

    public void SetPlayerName(string playerName) {
        for (int i = 0; i < _playerNameTextUis.Length; i++) {
            _playerNameTextUis[i].text = playerName;
        }
    }

    public void SetRoomName(string roomName) {
        _roomNameTextUi.text = string.Format("is in \"{0}\"", roomName);
    }
}
