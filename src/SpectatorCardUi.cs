/*
 * Spectator view for Verboten: it shows which players are buzzers or cluers and sorts played cards
 * into correct, buzzed and skipped stacks. Enabling or disabling clears the stacks and icons; each
 * index change then tops up the stacks from the round history, so cards only get added while the
 * view stays enabled.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SpectatorCardUi : MonoBehaviour {
    [SerializeField] VerbotenDisplayElement _element = default;
    [SerializeField] GameObject _cluersEnableHandle = default;
    [SerializeField] Transform _cluerParentHandle = default;
    [SerializeField] GameObject _buzzersEnableHandle = default;
    [SerializeField] Transform _buzzerParentHandle = default;
    [SerializeField] PlayerIconUi _iconPrefab = default;
    [SerializeField] CardStack _correctStack = default;
    [SerializeField] CardStack _skipStack = default;
    [SerializeField] CardStack _buzzedStack = default;
    List<PlayerIconUi> _cachedIconUis = new List<PlayerIconUi>();
    CardStack[] _stacks;

    void Awake() {
        // The array lets all three stacks be cleared together.
        _stacks = new CardStack[] { _correctStack, _skipStack, _buzzedStack };
        _element.OnEnableUpdated += OnEnableUpdated;
        _element.OnIndexUpdated += OnIndexUpdated;
    }

    void OnEnableUpdated(bool isEnabled) {
        for (int i = 0; i < _stacks.Length; i++) {
            _stacks[i].Clear();
        }

        UtilsGameObjects.Pool(_cachedIconUis);
        _cachedIconUis.Clear();
        _cluersEnableHandle.SetActive(false);
        // Both groups are hidden until a player is added to them.
        _buzzersEnableHandle.SetActive(false);

        if (isEnabled) {
            List<FlowController.PlayerData> players = FlowController.instance.GetPlayers();
            for (int i = 0; i < players.Count; i++) {
                VerbotenFlow.Team team = (VerbotenFlow.Team)FlowController.instance.GetProperty(GameType.Verboten, FlowController.SettingInt.Team, 0, players[i].id);
                switch (team) {
                    case VerbotenFlow.Team.Buzzer:
                        AddPlayer(_buzzersEnableHandle, _buzzerParentHandle, players[i]);
                        break;
                    case VerbotenFlow.Team.Cluer:
                        AddPlayer(_cluersEnableHandle, _cluerParentHandle, players[i]);
                        break;
                    // A Shared player appears in both groups.
                    case VerbotenFlow.Team.Shared:
                        AddPlayer(_buzzersEnableHandle, _buzzerParentHandle, players[i]);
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
        playerUi.Display(player, GameType.Verboten, true, string.Empty, string.Empty);

    }

    void OnIndexUpdated(int index, bool instant) {
        FillStack(VerbotenFlow.History.Win, _correctStack, instant);
        FillStack(VerbotenFlow.History.Lose, _buzzedStack, instant);
        FillStack(VerbotenFlow.History.Pass, _skipStack, instant);
    }

    /// <summary>
    /// Counts matching history entries and adds a card whenever the running count passes the stack
    /// size, so repeat calls only append new cards. With history Win, Pass, Win and one card in the
    /// correct stack, the second Win makes count 2 and adds a card with data from history index 2.
    /// </summary>
    void FillStack(VerbotenFlow.History historyType, CardStack stack, bool instant) {
        int count = 0;
        List<VerbotenFlow.History> history = FlowController.instance.verbotenFlow.history;
        for (int i = 0; i < history.Count; i++) {
            if (historyType == history[i]) {
                count++;
                if (stack.count < count) {
                    CardUi card = stack.AddCard(instant);
                    // Card data is looked up by history index, so each stacked card shows the word
                    // played at that step.
                    VerbotenCardData data = FlowController.instance.verbotenFlow.GetCardData(i);
                    if (card != null && data != null) {
                        card.SetData(data);
                    }
                }
            }
        }
    }
}
