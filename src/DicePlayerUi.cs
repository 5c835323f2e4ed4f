/*
 * Shows one player's dice in the dice game, in a state chosen from the flow. Before rolling it
 * shows empty slots; while bidding, other players' dice are hidden; the local player's dice, and
 * all dice during results, are shown; a player with no dice gets an out-of-dice message. Refresh
 * works out the state, and SetState rebuilds pooled dice or slots only when the state changes, so
 * repeated refreshes keep the same widgets. The results screen uses MarkMatches to mark and count
 * dice of a given face.
 */
using System.Collections.Generic;
using Faraway;
using TMPro;
using UnityEngine;

public class DicePlayerUi : PoolableUI
{
	public enum State
	{
		None,
		Slot,
		Mystery,
		Reveal,
		Out
	}

	[SerializeField]
	PlayerIconUi _playerIconUi;
	[SerializeField]
	TextMeshProUGUI _statusTextUi;
	FlowController.PlayerData _playerData = null;
	[SerializeField]
	DiceUi _diePrefab;
	[SerializeField]
	DiceSlotUi _dieSlotPrefab;
	[SerializeField]
	Transform _diceParentHandle;
	private List<DiceUi> _cachedDice = new List<DiceUi>();
	private List<DiceSlotUi> _cachedSlots = new List<DiceSlotUi>();
    State _lastState = State.None;

    public FlowController.PlayerData playerData
	{
		get {
            return _playerData;
        }
	}

    public State state
    {
        get
        {
            return _lastState;
        }
    }

    public void Setup(FlowController.PlayerData player) 
    {
		_playerData = player;
		_playerIconUi.Display(_playerData, GameType.Dice, true, string.Empty, string.Empty);
		ClearAll();
	}

	private void ClearAll() 
    {
		UtilsGameObjects.Pool(_cachedDice);
		_cachedDice.Clear();
		UtilsGameObjects.Pool(_cachedSlots);
		_cachedSlots.Clear();
		_statusTextUi.text = string.Empty;
		_lastState = State.None;
	}

	public void Refresh(bool instant)
	{
		State state = State.None;
		// Checks run in priority order: a player with no dice is Out even after rolling, and the
		// local player sees their own dice as soon as they have rolled.
		if (FlowController.instance.dice.GetDieCount(_playerData.id) <= 0)
		{
			state = State.Out;
		}
		else if (!FlowController.instance.dice.HasRolled(_playerData.id))
		{
			state = State.Slot;
		}
		else if (FlowController.instance.IsPlayer(_playerData))
		{
			state = State.Reveal;
		}
		else
		{
            if (FlowController.instance.dice.IsResults())
            {
                state = State.Reveal;
            }
            else
            {
                state = State.Mystery;
            }
		}
		SetState(state, instant);
	}

	private void SetState(State state, bool instant) 
    {
		// Widgets are rebuilt only on a state change, so new die values under an unchanged state
		// are not redrawn.
		if (_lastState != state) 
        {
			// ClearAll resets _lastState to None, so it is set right after.
			ClearAll();
			_lastState = state;
			switch (state) 
            {
			    case State.Out: 
                    RefreshOut(); 
                    break;
			    case State.Slot:
				    RefreshSlots();
				    break;
                case State.Reveal:
                    RefreshDie(true);
                    break;
                case State.Mystery:
                    RefreshDie(false);
                    break;
            }
        }
	}

	private void RefreshOut()
	{
		_statusTextUi.text = "Out of dice";
	}

	private void RefreshSlots()
	{
		int maxDice = FlowController.instance.dice.GetDieCount();
		int playerDice = FlowController.instance.dice.GetDieCount(_playerData.id);
		for (int i = 0; i < maxDice; i++)
		{
			DiceSlotUi poolable = PoolManager.instance.GetPoolable(_dieSlotPrefab);
			poolable.cachedTransform.SetParent(_diceParentHandle, false);
			// For example, with a maximum of 5 and 3 player dice, slots 0 to 2 are open and slots
			// 3 and 4 are closed.
			bool isOpen = i < playerDice;
			poolable.SetOpen(isOpen);
			_cachedSlots.Add(poolable);
		}
	}

	private void RefreshDie(bool isShown) 
    {
        List<int> diceValues = FlowController.instance.dice.GetDieValues(_playerData.id);
        for (int i = 0; i < diceValues.Count; i++) 
        {
            DiceUi poolable = PoolManager.instance.GetPoolable(_diePrefab);
            poolable.cachedTransform.SetParent(_diceParentHandle, false);
            poolable.SetFace(diceValues[i]);
            poolable.SetHidden(!isShown);
            _cachedDice.Add(poolable);
        }
    }

	public int MarkMatches(int dieValue)
	{
		int matchesFound = 0;
		for (int i = 0; i < _cachedDice.Count; i++) 
        {
			// Dice exist only in the Reveal and Mystery states, so a player in the Slot or Out
			// state contributes 0 matches.
			if (_cachedDice[i].MarkMatch(dieValue)) 
            {
				matchesFound++;
			}
		}
		return matchesFound;
	}
}
