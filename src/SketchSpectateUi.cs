/*
 * Spectator view for the sketch game: it lists the drawing team's icons, a history of guessed and
 * passed words, and the latest sketch image. Each event from the display element rebuilds its part
 * from the flow controller's current state.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class SketchSpectateUi : MonoBehaviour {
    [SerializeField] SketchDisplayElement _displayElement = default;
    [SerializeField] SketchImageUi _imageUi = default;
    [SerializeField] TextMeshProUGUI _historyTextUi = default;
    [SerializeField] GameObject _cluersEnableHandle = default;
    [SerializeField] Transform _cluerParentHandle = default;
    [SerializeField] PlayerIconUi _iconPrefab = default;
    string _historyFormatString = string.Empty;
    List<PlayerIconUi> _cachedIconUis = new List<PlayerIconUi>();

    void Awake() {
        _historyFormatString = _historyTextUi.text;
        _displayElement.OnEnableUpdated += OnEnableUpdated;
        _displayElement.OnIndexUpdated += OnIndexUpdated;
        _displayElement.OnSketchUpdated += OnSketchUpdated;
    }

    void OnEnableUpdated(bool isEnabled) {
        UtilsGameObjects.Pool(_cachedIconUis);
        _cachedIconUis.Clear();
        // The group stays hidden unless at least one drawer is added.
        _cluersEnableHandle.SetActive(false);

        if (isEnabled) {
            List<FlowController.PlayerData> players = FlowController.instance.GetPlayers();
            for (int i = 0; i < players.Count; i++) {
                // Only Drawer players get an icon here.
                SketchFlow.Team team = (SketchFlow.Team)FlowController.instance.GetProperty(GameType.Sketch, FlowController.SettingInt.Team, 0, players[i].id);
                switch (team) {
                    case SketchFlow.Team.Drawer:
                        AddPlayer(_cluersEnableHandle, _cluerParentHandle, players[i]);
                        break;
                }
            }
        }
    }

    void AddPlayer(GameObject enableHandle, Transform parentHandle, FlowController.PlayerData player) {
        enableHandle.SetActive(true);
        PlayerIconUi playerUi = PoolManager.instance.GetPoolable(_iconPrefab);
        playerUi.cachedTransform.SetParent(parentHandle, false);
        _cachedIconUis.Add(playerUi);
        playerUi.Display(player, GameType.Sketch, true, string.Empty, string.Empty);

    }

    void OnIndexUpdated(int index, bool instant) {
        string historyText = string.Empty;
        List<SketchFlow.History> history = FlowController.instance.sketch.history;
        // Walking oldest first and prepending puts the newest word at the top; history Win cat
        // then Pass dog shows a struck-through dog above cat.
        for (int i = 0; i < history.Count; i++) {
            WordData data = FlowController.instance.sketch.GetCardData(i);
            // A step past the downloaded cards has no word to list.
            if (data == null) {
                continue;
            }
            switch (history[i]) {
                case SketchFlow.History.Win:
                    historyText = data.word + "\n" + historyText;
                    break;
                case SketchFlow.History.Pass:
                    // The s tags strike the word through in TextMeshPro.
                    historyText = "<s>" + data.word + "</s>\n" + historyText;
                    break;
                default:
                    // No display
                    break;
            }
        }
        
        // The authored label is the format, taking "???" as {0} and the list as {1}; the list is
        // rebuilt from the full history each call.
        _historyTextUi.text = string.Format(_historyFormatString, "???", historyText);
    }

    void OnSketchUpdated(SketchData data) {
        // The image view reuses its texture when the size matches.
        _imageUi.SetSketch(data);
    }
}
