/*
 * Pooled panel for one team on the team select screen: SetTeam shows the team's title, description
 * and member list, and pressing the button asks to move the local player onto that team.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class TeamSelectUi : PoolableUI {
    [SerializeField] TextMeshProUGUI _titleTextUi = default;
    [SerializeField] TextMeshProUGUI _descriptionTextUi = default;
    [SerializeField] TextMeshProUGUI _playerNamesTextUi = default;
    [SerializeField] CustomButtonUI _buttonUi = default;
    int _teamKey = GameConstants.INVALID_TOUCH_ID;

    public override void OnFirstInit() {
        base.OnFirstInit();
        _buttonUi.OnPressed += OnPressed;
    }



    public int SetTeam(ScreenUI_TeamSelect.TeamData data) {
        _titleTextUi.text = data.teamName;
        // The game flow's own team name replaces the data name for Verboten and Sketch; other
        // games keep teamName.
        switch (FlowController.instance.GetGame()) {
            case GameType.Verboten:
                _titleTextUi.text = FlowController.instance.verbotenFlow.TeamToString((VerbotenFlow.Team)data.teamKey);
                break;
            case GameType.Sketch:
                _titleTextUi.text = FlowController.instance.sketch.TeamToString((SketchFlow.Team)data.teamKey);
                break;
        }
        _descriptionTextUi.text = data.teamDescription;
        _teamKey = data.teamKey;

        string playerNames = string.Empty;
        int playerCount = 0;
        bool hasTeam = false;
        List<FlowController.PlayerData> players = FlowController.instance.GetPlayers();
        for (int i = 0; i < players.Count; i++) {
            int playerId = players[i].id;
            // Members are players whose Team property for the current game equals this team's key.
            if (FlowController.instance.GetProperty(FlowController.instance.GetGame(), FlowController.SettingInt.Team, 0, playerId) == data.teamKey) {
                if (playerCount != 0) {
                    playerNames += "\n";
                }
                string playerName = players[i].name;
                if (playerId == FlowController.instance.playerId) {
                    hasTeam = true;
                    // The local player is listed as bold You; members player A and the local
                    // player give A, a newline, then You, and 2 is returned.
                    playerName = "<b>You</b>";
                }
                // Each name is colored by the player's color index read under GameType.None.
                int colorIndex = FlowController.instance.GetProperty(GameType.None, FlowController.SettingInt.PlayerColor, 0, playerId);
                playerName = FlowController.instance.iconData.Colorize(playerName, colorIndex, true);
                playerNames += playerName;
                playerCount++;
            }
        }
        if (playerCount == 0) {
            playerNames = "No players joined";
        }
        _playerNamesTextUi.text = playerNames;

        // The button is disabled only when the local player is already on this team.
        _buttonUi.interactable = !hasTeam;

        return playerCount;
    }

    void OnPressed(string buttonName) {
        // Before SetTeam the key is invalid, so a press does nothing.
        if (GameConstants.INVALID_TOUCH_ID != _teamKey) {
            FlowController.instance.QueueProperty(FlowController.instance.GetGame(), FlowController.SettingInt.Team, _teamKey, FlowController.instance.playerId);
        }
    }
}
