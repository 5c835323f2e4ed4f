/*
 * Screen for the dice game. It lists the players, shows roll, wager, liar and pending bubbles
 * beside their rows, and adds force-skip buttons for offline players. Player rows are built once
 * from FlowController's players and indexed by id in _playerIdToIndex, which bubble and button
 * placement rely on. SetRolling, SetWagering and PlayRoundResults each clear the bubbles and
 * refresh the rows first. Button presses go to the dice flow, and Show clears everything,
 * including the force-skip buttons.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Photon.Pun;
using UnityEngine;

public class ScreenUI_DiceGame : ScreenUI
{
	#region Basic UI
	[SerializeField]
	private TMPro.TextMeshProUGUI _statTextUi = null;

	[SerializeField]
	private DicePlayerUi _playerPrefab = null;
	[SerializeField]
	private UnityEngine.UI.LayoutGroup _layoutGroup = null;
	[SerializeField]
	private Transform _playerParentHandle = null;

	[SerializeField]
	private CustomButtonUI _forceSkipButtonPrefab = null;
	[SerializeField]
	private Transform _forceSkipButtonParent = null;

	[SerializeField]
	private GameObject _rollEnableHandle = null;
	[SerializeField]
	private WagerDisplayUi _wagerBubbleUi = null;
	[SerializeField]
	private GameObject _liarBubbleEnableHandle = null;
	[SerializeField]
	private GameObject _pendingBubbleEnableHandle = null;
	[SerializeField]
	private DiceWagerUi _wagerUi = null;
	[SerializeField]
	private DiceResultsUi _resultsUi = null;

	/// <summary>
	/// Taken from the stat text as authored, with slots for the round, the remaining dice and the
	/// word die or dice.
	/// </summary>
	private string _statFormatString = string.Empty;
	private List<DicePlayerUi> _playerUis = new List<DicePlayerUi>();
	/// <summary>
	/// Maps a player id to that player's position in _playerUis. Placing a bubble for an id that is
	/// not here throws.
	/// </summary>
	private Dictionary<int, int> _playerIdToIndex = new Dictionary<int, int>();
	private List<CustomButtonUI> _forceSkipButtonUis = new List<CustomButtonUI>();
	
	/// <summary>
	/// Id of the player now wagering. SetWagering sets it, and RefreshOfflineIds reads it in the
	/// wager round.
	/// </summary>
	private int _wagerId;

	protected override void ScreenAwake()
    {
        base.ScreenAwake();

		_statFormatString = _statTextUi.text;
	}

    public override void Show(bool doShow)
    {
        base.Show(doShow);
		ClearScreen();
    }

    private void ClearScreen()
    {
		UtilsGameObjects.Pool(_playerUis);
		_playerUis.Clear();
		_playerIdToIndex.Clear();

		ClearBubbles();

		// An empty list removes all force-skip buttons and turns off the results panel's force
		// skip.
		RefreshOfflineIds(new List<int>(), DiceFlow.Rounds.Roll);
	}

	private enum Bubble
    {
		Roll,
		Wager,
		Liar,
		Pending
	}

	private void RebuildBasicUI()
    {
		bool updateIndex = false;

		// Rows are built only when none exist, so later calls only refresh them until ClearScreen
		// empties the list. updateIndex tells each row whether it was just built.
		if (_playerUis.Count <= 0)
        {
			updateIndex = true;
			UtilsGameObjects.Pool(_playerUis);
			_playerUis.Clear();
			_playerIdToIndex.Clear();

			List<FlowController.PlayerData> players = FlowController.instance.GetPlayers();

			for (int i = 0; i < players.Count; i++)
            {
				DicePlayerUi playerUi = PoolManager.instance.GetPoolable(_playerPrefab);
				playerUi.cachedTransform.SetParent(_playerParentHandle, false);
				playerUi.Setup(players[i]);
				// The index is taken before the add, so it equals the row's position in the list.
				_playerIdToIndex.Add(players[i].id, _playerUis.Count);
				_playerUis.Add(playerUi);
            }

			// Turning the layout group off and on makes it lay out the new rows again.
			_layoutGroup.enabled = false;
			_layoutGroup.enabled = true;
		}

		for (int i = 0; i < _playerUis.Count; i++)
        {
			_playerUis[i].Refresh(updateIndex);
        }

		int remainingDice = FlowController.instance.dice.GetDiceRemaining();
		_statTextUi.text = string.Format(
			_statFormatString,
			FlowController.instance.dice.GetRoundIndex(),
			remainingDice,
			remainingDice == 1 ? "die" : "dice"
		);
	}

	public void SetRolling()
	{
		ClearBubbles();
		RebuildBasicUI();

		int playerId = FlowController.instance.playerId;

		// The roll bubble appears only for a local player who still has dice and has not rolled.
		if (FlowController.instance.dice.GetDieCount(playerId) > 0 && !FlowController.instance.dice.HasRolled(playerId))
        {
			PlaceBubble(Bubble.Roll, playerId);
		}
	}

	public void SetWagering(FlowController.PlayerData wagerPlayer, FlowController.PlayerData previousPlayer)
    {
		ClearBubbles();
		RebuildBasicUI();

		int playerId = FlowController.instance.playerId;
		_wagerId = wagerPlayer.id;

		// The wagering player gets the wager panel. Everyone else sees the previous player's wager
		// bubble and a pending bubble on the player who is wagering.
		if (wagerPlayer.id == playerId)
        {
			_wagerUi.gameObject.SetActive(true);
			_wagerUi.SetWager(wagerPlayer, previousPlayer);
        }
		else
        {
			if (previousPlayer != null)
            {
				PlaceBubble(Bubble.Wager, previousPlayer.id);
			}

			if (wagerPlayer != null)
            {
				PlaceBubble(Bubble.Pending, wagerPlayer.id);
			}
		}
    }

	public void PlayRoundResults(FlowController.PlayerData accuser, FlowController.PlayerData wager)
    {
		StartCoroutine(ExecuteResults(accuser, wager));
    }

	private IEnumerator ExecuteResults(FlowController.PlayerData accuser, FlowController.PlayerData wager)
    {
		ClearBubbles();
		RebuildBasicUI();

		PlaceBubble(Bubble.Wager, wager.id);
		PlaceBubble(Bubble.Liar, accuser.id);

		// The wager and liar bubbles stay up for one second of scaled time before the results
		// panel takes over.
		yield return new WaitForSeconds(1f);

		ClearBubbles();
		_resultsUi.gameObject.SetActive(true);

		// The player rows are passed in so the results panel can work with them.
		yield return StartCoroutine(_resultsUi.ExecuteResults(accuser, wager, _playerUis));
    }

	public override void OnButtonPressed(string buttonName)
    {
        base.OnButtonPressed(buttonName);

		switch (buttonName.ToLower())
        {
			case "roll":
				FlowController.instance.dice.OnPlayerRoll(FlowController.instance.playerId);
				ClearBubbles();
				break;
			case "accuse":
				FlowController.instance.dice.OnPlayerAccuse();
				ClearBubbles();
				break;
			case "submit":
				FlowController.instance.dice.OnPlayerWager(FlowController.instance.playerId, _wagerUi.wagerCount, _wagerUi.wagerDie);
				ClearBubbles();
				break;
			case "continue":
				FlowController.instance.dice.OnContinue(FlowController.instance.playerId);
				ClearBubbles();
				break;
			// Names not listed are treated as player ids: a numeric name calls OnContinue for that
			// id, and any other name does nothing.
			default:
				OnForceLose(buttonName);
				break;
        }
    }

	private void ClearBubbles()
    {
		_rollEnableHandle.SetActive(false);
		_wagerBubbleUi.gameObject.SetActive(false);
		_liarBubbleEnableHandle.SetActive(false);
		_pendingBubbleEnableHandle.SetActive(false);
		_wagerUi.gameObject.SetActive(false);
		// This also hides the wager and results panels, so each round starts from a bare player
		// list.
		_resultsUi.gameObject.SetActive(false);
	}

	private void PlaceBubble(Bubble bubble, int playerId)
    {
		GameObject targetObject = null;

		switch (bubble)
        {
			case Bubble.Roll:
				targetObject = _rollEnableHandle;
				break;
			case Bubble.Liar:
				targetObject = _liarBubbleEnableHandle;
				break;
			case Bubble.Pending:
				targetObject = _pendingBubbleEnableHandle;
				break;
			case Bubble.Wager:
				// The wager bubble is told which player's wager to display before it is shown.
				targetObject = _wagerBubbleUi.gameObject;
				_wagerBubbleUi.Display(playerId);
				break;
		}

		if (targetObject != null)
        {
			targetObject.SetActive(true);

			// The player must have a row; an id missing from the map throws.
			int index = _playerIdToIndex[playerId];
			PlaceBubble(targetObject.transform, index);
		}
	}

	private void PlaceBubble(Transform handle, int index)
    {
		Vector3 listHandlePos = _playerUis[index].cachedTransform.position;
		Vector3 targetPos = handle.position;
		// Only the height changes: the handle keeps its x and z and takes the row's y, which lines
		// it up with that player.
		targetPos.y = listHandlePos.y;
		handle.position = targetPos;
    }

	public void RefreshOfflineIds(List<int> offlineIds, DiceFlow.Rounds round)
    {
		for (int i = 0; i < _forceSkipButtonUis.Count; i++)
        {
			// Both handlers are removed because a pooled button may carry either one.
			_forceSkipButtonUis[i].OnPressed -= OnForceRoll;
			_forceSkipButtonUis[i].OnPressed -= OnForceWager;
		}
		UtilsGameObjects.Pool(_forceSkipButtonUis);
		_forceSkipButtonUis.Clear();
		_resultsUi.SetForceSkipEnabled(false);

		if (offlineIds.Count > 0)
        {
			switch (round)
            {
				case DiceFlow.Rounds.Roll:
					for (int i = 0; i < _playerUis.Count; i++)
                    {
						if (offlineIds.Contains(_playerUis[i].playerData.id))
                        {
							// During rolls, only offline players who have not rolled yet (their
							// dice slots still show) get a force-roll button.
							switch (_playerUis[i].state)
                            {
								case DicePlayerUi.State.Slot:
									AddForceSkip(_playerUis[i].playerData.id, round);
									break;
                            }
						}
                    }
					break;
				case DiceFlow.Rounds.Wager:
					// In the wager round, only the current wagerer can be forced, and only while
					// offline.
					if (offlineIds.Contains(_wagerId))
                    {
						AddForceSkip(_wagerId, round);
                    }
					break;
				case DiceFlow.Rounds.Results:
					// In the results round, force skips are handled by the results panel.
					_resultsUi.RefreshForceSkip(offlineIds);
					break;
			}
		}
    }

	private void AddForceSkip(int id, DiceFlow.Rounds round)
    {
		CustomButtonUI buttonUi = PoolManager.instance.GetPoolable(_forceSkipButtonPrefab);
		buttonUi.cachedTransform.SetParent(_forceSkipButtonParent, false);
		// The player id becomes the button name so the press handler can parse it back.
		buttonUi.buttonName = id.ToString();

		switch (round)
        {
			case DiceFlow.Rounds.Roll:
				buttonUi.SetText("Force Roll");
				buttonUi.OnPressed += OnForceRoll;
				break;
			case DiceFlow.Rounds.Wager:
				buttonUi.SetText("Force Wager");
				buttonUi.OnPressed += OnForceWager;
				break;
		}

		// The button is placed on the player's row, the same way a bubble is.
		int index = _playerIdToIndex[id];
		PlaceBubble(buttonUi.transform, index);

		_forceSkipButtonUis.Add(buttonUi);
	}

	private void OnForceRoll(string buttonName)
    {
		// The id comes from the button name set in AddForceSkip; names that do not parse are
		// ignored.
		bool success = int.TryParse(buttonName, out int id);

		if (success)
        {
			FlowController.instance.dice.OnPlayerRoll(id);
        }
    }

	private void OnForceWager(string buttonName)
    {
		bool success = int.TryParse(buttonName, out int id);

		if (success)
        {
			// Only the id is passed, unlike the submit button, which also passes the local wager
			// count and die.
			FlowController.instance.dice.OnPlayerWager(id);
        }
    }

	private void OnForceLose(string buttonName)
    {
		bool success = int.TryParse(buttonName, out int id);

		if (success)
        {
			FlowController.instance.dice.OnContinue(id);
        }
    }
	#endregion
}
