/*
 * Runs a dice bidding game that cycles Roll, Wager and Results rounds. GetRound takes the
 * ever-growing round number modulo the three rounds. Each OnState rebuilds the list of players who
 * still hold dice, and StepToPlayerData maps a step to one of them, counting from
 * StartPlayerIndex. In Roll each remaining player rolls on their step. In Wager players raise the
 * wager in turn until an accusation moves to Results, where OnContinue removes a die and returns
 * to Roll. The game ends at Roll step 0 once at most one player has dice.
 */
using System.Collections.Generic;
using UnityEngine;

public class DiceFlow : GameFlow
{
    public enum Rounds
    {
        Roll,
        Wager,
        Results
    }

    public enum DiceInt
    {
        DieAmount, // Key is player Id
        DieValue, // Key is PlayerID * 100 + dieIndex
        WagerValue, // Key is player Id
        WagerDieValue, // Key is player Id
        PlayerRolled, // Key is player Id
        StartPlayerIndex,
        AccuseIndex, // Key 0 is the accuser, key 1 the wagerer
    }

    public static readonly int MaxDie = 6;
    public static readonly int DefaultDiceAmount = 5;


    private ScreenUI_DiceGame _gameUi;

    private List<int> _remainingPlayerIds = new List<int>();
    private int _remainingPlayerCount { get { return _remainingPlayerIds.Count; } }

    protected override GameType GetGame()
    {
        return GameType.Dice;
    }

    protected override void Init()
    {
        base.Init();

        _gameUi = ScreenManager.instance.GetScreen<ScreenUI_DiceGame>();
    }

    protected override void OnState(int round, int step)
    {
        base.OnState(round, step);

        CachePlayers();

        switch (GetRound())
        {
            case Rounds.Roll:
                SetRoll(step);
                break;

            case Rounds.Wager:
                SetWager(step);
                break;

            case Rounds.Results:
                SetResults();
                break;
        }
    }

    protected override void OnKeysUpdated(List<string> keys)
    {
        base.OnKeysUpdated(keys);

        CheckOfflineStatus();
    }

    protected override void OnGameEnded()
    {
        FlowController.instance.SetFlow(FlowController.Flow.Results);
    }

    protected override void OnClearKeys()
    {

    }

    private Rounds GetRound()
    {
        // Round numbers keep rising across cycles, so round 4 maps to Wager.
        return (Rounds)(Get<int>(GameInt.Round) % UtilsMath.Size<Rounds>());
    }

    /// <summary>
    /// Branches on the round GetRound reports after base.NextRound.
    /// </summary>
    protected override void NextRound()
    {
        base.NextRound();

        var players = FlowController.instance.GetPlayers();

        int step = Get<int>(GameInt.Step, 1);
        var playerData = StepToPlayerData(step);

        switch (GetRound())
        {
            case Rounds.Wager:
                {
                    FlowController.PlayerData prevData = StepToPlayerData(step - 1);
                    // Key 0 records the player at the current step as accuser, and key 1 records
                    // the previous step's player as the one whose wager is challenged.
                    Set(DiceInt.AccuseIndex, playerData.id, 0);
                    Set(DiceInt.AccuseIndex, prevData.id, 1);
                }
                break;

            case Rounds.Results:
                {
                    // Clears every player's rolled flag. It sets the start position to just after
                    // the accuser among all players, so the next Roll begins with the next player;
                    // StepToPlayerData wraps a value equal to the player count.
                    for (int pIndex = 0; pIndex < players.Count; pIndex++)
                    {
                        var player = players[pIndex];
                        Set(DiceInt.PlayerRolled, 0, player.id);

                        if (player.id == playerData.id)
                        {
                            Set(DiceInt.StartPlayerIndex, pIndex + 1);
                        }
                    }
                }
                break;

            case Rounds.Roll:
                break;
        }
    }

    /// <summary>
    /// Rebuilt on every state change, in GetPlayers order, keeping only players with at least one
    /// die.
    /// </summary>
    private void CachePlayers()
    {
        _remainingPlayerIds.Clear();

        List<FlowController.PlayerData> players = FlowController.instance.GetPlayers();
        for (int pIndex = 0; pIndex < players.Count; pIndex++)
        {
            var player = players[pIndex];
            int playerId = player.id;

            int dieCount = Get(DiceInt.DieAmount, 0, playerId);
            if (dieCount > 0)
            {
                _remainingPlayerIds.Add(playerId);
            }
        }
    }

    private void SetRoll(int step)
    {
        if (step == 0 && _remainingPlayerCount <= 1)
        {
            EndGame();
            return;
        }

        // A step past the last remaining player means everyone has rolled, so play moves on to
        // Wager.
        if (step >= _remainingPlayerCount)
        {
            NextRound();
            return;
        }

        _gameUi.SetRolling();
    }

    private FlowController.PlayerData StepToPlayerData(int step)
    {
        FlowController.PlayerData playerData = null;

        // Returns null for a negative step, which is what SetWager passes as the previous player
        // at step 0.
        if (step >= 0)
        {
            int index = Get<int>(DiceInt.StartPlayerIndex);

            // The start index is a position among all players, as Prep and Results store it: the
            // cycle opens with the first player from there, wrapping, who still has dice.
            var players = FlowController.instance.GetPlayers();
            for (int loop = 0; index >= 0 && loop < players.Count; loop++, index++)
            {
                int remainingIndex = _remainingPlayerIds.IndexOf(players[index % players.Count].id);
                if (remainingIndex >= 0)
                {
                    index = remainingIndex;
                    break;
                }
            }

            // Worked example: with 4 players, start position 3 holding no dice, and positions 0 to
            // 2 remaining, the scan finds position 0 as remaining index 0. Step 2 then gives (2 +
            // 0) % 3 = 2, the third remaining player.
            index = (step + index) % _remainingPlayerCount;
            if (index >= 0)
            {
                int playerId = _remainingPlayerIds[index];
                playerData = FlowController.instance.GetPlayer(playerId);
            }
        }

        return playerData;
    }

    private void SetWager(int step)
    {
        var playerData = StepToPlayerData(step);
        var prevData = StepToPlayerData(step - 1);

        _gameUi.SetWagering(playerData, prevData);
    }

    private void SetResults()
    {
        // Both lookups default to id 0 when the accuse keys are unset.
        FlowController.PlayerData accuser = FlowController.instance.GetPlayer(Get(DiceInt.AccuseIndex, 0, 0));
        FlowController.PlayerData wagerer = FlowController.instance.GetPlayer(Get(DiceInt.AccuseIndex, 0, 1));

        _gameUi.PlayRoundResults(accuser, wagerer);
    }

    public void Prep(int startCount)
    {
        // The random start is a position among all players, and the global DieAmount also feeds
        // GetDieCount().
        int startIndex = UnityEngine.Random.Range(0, FlowController.instance.GetPlayers().Count);
        Set(DiceInt.StartPlayerIndex, startIndex);
        Set(DiceInt.DieAmount, startCount);

        var players = FlowController.instance.GetPlayers();
        for (int pIndex = 0; pIndex < players.Count; pIndex++)
        {
            var player = players[pIndex];
            int playerId = player.id;
            Set(DiceInt.DieAmount, startCount, playerId);
        }

        FlowController.instance.StartGame();
    }

    public void OnPlayerRoll(int playerId)
    {
        int dieCount = Get(DiceInt.DieAmount, 0, playerId);
        for (int i = 0; i < dieCount; i++)
        {
            // Range(1, MaxDie + 1) yields 1 to 6. Values are stored per die under GetDieIndex
            // keys.
            int newDieValue = UnityEngine.Random.Range(1, MaxDie + 1); // An int range is not inclusive on the right side
            int dieIndex = GetDieIndex(playerId, i);

            Set(DiceInt.DieValue, newDieValue, dieIndex);
        }

        Set(DiceInt.PlayerRolled, 1, playerId);
        NextStep();
    }

    public void OnPlayerWager(int playerId)
    {
        int step = Get<int>(GameInt.Step);
        var accusedPlayerData = StepToPlayerData(step - 1);

        // The default bid is one more than the previous player's count on the same face. Example:
        // after a bid of 3 fours, the default is 4 fours. With no previous player it is a count of
        // 2 on face 2.
        int valueDefault = 1;
        int dieDefault = 2;

        if (accusedPlayerData != null)
        {
            valueDefault = Get(DiceInt.WagerValue, valueDefault, accusedPlayerData.id) + 1;
            dieDefault = Get(DiceInt.WagerDieValue, dieDefault, accusedPlayerData.id);
        }

        OnPlayerWager(playerId, valueDefault, dieDefault);
    }

    public void OnPlayerWager(int playerId, int amount, int die)
    {
        Set(DiceInt.WagerValue, amount, playerId);
        Set(DiceInt.WagerDieValue, die, playerId);

        NextStep();
    }

    public void OnPlayerAccuse()
    {
        NextRound();
    }

    /// <summary>
    /// Removes one die from the given player, never going below zero, and moves to the next round.
    /// </summary>
    public void OnContinue(int playerId)
    {
        int dieCount = Get(DiceInt.DieAmount, 0, playerId);
        Set(DiceInt.DieAmount, Mathf.Max(dieCount - 1, 0), playerId);

        NextRound();
    }

    public void GetWagerById(int playerId, out int wagerCount, out int wagerDie)
    {
        wagerCount = Get(DiceInt.WagerValue, 1, playerId);
        wagerDie = Get(DiceInt.WagerDieValue, 2, playerId);
    }

    private int GetDieIndex(int playerId, int dieIndex)
    {
        // Player 2, die 4 becomes 204; keys stay distinct while a player holds fewer than 100
        // dice.
        return (playerId * 100) + dieIndex;
    }

    public int GetDieCount()
    {
        return Get(DiceInt.DieAmount, DefaultDiceAmount);
    }

    public int GetDieCount(int playerId)
    {
        return Get(DiceInt.DieAmount, 0, playerId);
    }

    public bool HasRolled(int playerId)
    {
        return Get(DiceInt.PlayerRolled, 0, playerId) == 1;
    }

    public List<int> GetDieValues(int playerId)
    {
        List<int> toRet = new List<int>();

        // Stays empty until the player has rolled this cycle; Results resets the rolled flag.
        if (HasRolled(playerId))
        {
            int dieAmount = GetDieCount(playerId);
            for (int i = 0; i < dieAmount; i++)
            {
                int dieIndex = GetDieIndex(playerId, i);
                int value = Get(DiceInt.DieValue, 0, dieIndex);
                toRet.Add(value);
            }
        }

        return toRet;
    }

    public bool IsResults()
    {
        return GetRound() == Rounds.Results;
    }

    public int GetRoundIndex()
    {
        // Uses the raw round counter, not the modulo round, so it keeps counting across cycles.
        return Get(GameInt.Round, 0) + 1; // Keep it 0 indexed when saving but display it from 1
    }

    public int GetDiceRemaining()
    {
        int toRet = 0;

        var players = FlowController.instance.GetPlayers();
        for (int pIndex = 0; pIndex < players.Count; pIndex++)
        {
            var player = players[pIndex];
            toRet += GetDieCount(player.id);
        }

        return toRet;
    }

    private void CheckOfflineStatus()
    {
        // Only the driver collects offline player ids and passes them to the UI with the current
        // round.
        if (FlowController.instance.IsDriver())
        {
            List<int> offlineIds = new List<int>();

            List<FlowController.PlayerData> players = FlowController.instance.GetPlayers();
            for (int i = 0; i < players.Count; i++)
            {
                if (!FlowController.instance.IsPlayerOnline(players[i]))
                {
                    offlineIds.Add(players[i].id);
                }
            }

            _gameUi.RefreshOfflineIds(offlineIds, GetRound());
        }
    }
}
