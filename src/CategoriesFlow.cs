/*
 * Runs a category word game through the rounds Game, Wrapup and Results, reading and writing keyed
 * settings through Get and Set. Prep picks the round's letter from a seed and starts
 * ExecuteRequest, which stores the downloaded category lines under CategoryData and starts the
 * game. OnKeysUpdated rebuilds the cached categories and every player's entries when their keys
 * change, and during Results it checks whether all players are past the current step. Wrapup step
 * 0 uploads the local player's entries. Results then walks steps 0 to 11, one category each, as
 * players call PlayerRequestNext and the driver advances.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;

public class CategoriesFlow : GameFlow
{
    /// <summary>
    /// OnState casts the stored round integer straight to this enum, so the order of the members
    /// sets which round each number means.
    /// </summary>
    public enum Rounds
    {
        Game,
        Wrapup,
        Results,
        None
    }

    public enum CategoriesString
    {
        SelectedCharacter,
        CategoryData,
        CategoryEntry
    }

    public enum CategoriesInt
    {
        PlayerResultsStep
    }

    public class PlayerEntry
    {
        public int playerId;
        public string playerEntry;

        public PlayerEntry(int playerId, string playerEntry)
        {
            this.playerId = playerId;
            this.playerEntry = playerEntry;
        }
    }

    /// <summary>
    /// Sets how many categories are fetched, how many entries each player stores and how many
    /// Results steps run before the game ends.
    /// </summary>
    public static readonly int CategoriesPerRound = 12;
    public static readonly int DefaultRoundDuration = 3 * 60; /*Seconds*/

    private ScreenUI_CategoryGame _gameUi;

    /// <summary>
    /// Holds one array of CategoriesPerRound entries per player, in GetPlayers order; GetEntries
    /// reads one column of it.
    /// </summary>
    private List<PlayerEntry[]> _cachedEntries = new List<PlayerEntry[]>();
    private readonly string IgnoreLetters = "quvxyz";
    private string _allLetterString = string.Empty;
    public string allLetterString { get { return _allLetterString; } }

    private List<CategoryCategoryData> _categoryDatas = new List<CategoryCategoryData>();

    protected override GameType GetGame()
    {
        return GameType.Categories;
    }

    protected override void Init()
    {
        base.Init();
        _allLetterString = string.Empty;

        // Walks ASCII 97 to 122, 'a' to 'z', and drops the six ignored letters, so the pool holds
        // 20 letters.
        for (int i = 97; i <= 122; i++)
        {
            string asLetter = ((char)i).ToString();
            if (!IgnoreLetters.Contains(asLetter))
            {
                _allLetterString += asLetter;
            }
        }

        _gameUi = ScreenManager.instance.GetScreen<ScreenUI_CategoryGame>();
    }

    protected override void OnState(int round, int step)
    {
        base.OnState(round, step);

        switch ((Rounds)round)
        {
            case Rounds.Game:
                _gameUi.SetGame();
                break;

            case Rounds.Wrapup:
                if (FlowController.instance.IsDriver())
                {
                    FlowController.instance.SetFlow(FlowController.Flow.WrapUp);
                }
                // Only step 0 uploads, so the local entries are written once per wrapup.
                if (step == 0)
                {
                    UploadEntries();
                }
                break;

            case Rounds.Results:
                // Steps 0 to 11 each show one category's results; step 12 ends the game.
                if (step < CategoriesPerRound)
                {
                    _gameUi.SetResults(step);
                }
                else
                {
                    EndGame();
                }
                break;
        }
    }

    protected override void OnKeysUpdated(List<string> keys)
    {
        base.OnKeysUpdated(keys);

        // A change to the index 0 data key triggers a reload of all twelve categories. Lines that
        // fail to decode are skipped, so the list can hold fewer than twelve.
        string dataKey = FlowController.instance.SettingToKey(GetGame(), CategoriesString.CategoryData, 0);
        if (keys.Contains(dataKey))
        {
            _categoryDatas.Clear();

            for (int i = 0; i < CategoriesPerRound; i++)
            {
                string catData = Get(CategoriesString.CategoryData, string.Empty, i);
                var category = CategoryCategoryData.DecodeCategory(catData);

                if (category != null)
                {
                    _categoryDatas.Add(category);
                }
            }
        }

        // Look for entries
        List<FlowController.PlayerData> players = FlowController.instance.GetPlayers();
        if (players.Count > 0)
        {
            // Uses the first online player's first entry key as the signal that entries were
            // uploaded. It then reloads every listed player, online or not, with missing entries
            // read as empty strings.
            FlowController.PlayerData testPlayer = null;

            for (int i = 0; i < players.Count; i++)
            {
                var player = players[i];
                if (FlowController.instance.IsPlayerOnline(player))
                {
                    testPlayer = player;
                    break;
                }
            }

            if (testPlayer != null)
            {
                int playerId = testPlayer.id;
                int index = GetEntryIndex(playerId, 0);
                string firstEntryKey = FlowController.instance.SettingToKey(GetGame(), CategoriesString.CategoryEntry, index);

                if (keys.Contains(firstEntryKey))
                {
                    _cachedEntries.Clear();

                    for (int pIndex = 0; pIndex < players.Count; pIndex++)
                    {
                        int thisPlayerId = players[pIndex].id;

                        PlayerEntry[] playerEntries = new PlayerEntry[CategoriesPerRound];
                        for (int i = 0; i < playerEntries.Length; i++)
                        {
                            var playerEntryIndex = GetEntryIndex(thisPlayerId, i);
                            var playerEntryText = Get(CategoriesString.CategoryEntry, string.Empty, playerEntryIndex);
                            var playerEntry = new PlayerEntry(thisPlayerId, playerEntryText);
                            playerEntries[i] = playerEntry;
                        }

                        _cachedEntries.Add(playerEntries);
                    }
                }
            }
        }

        // Handle advancing
        Rounds currentRound = (Rounds)Get<int>(GameInt.Round);
        if (currentRound == Rounds.Results)
        {
            int currentStep = Get<int>(GameInt.Step);
            CheckForAdvance(currentStep);
        }
    }

    protected override void OnGameEnded()
    {
        FlowController.instance.SetFlow(FlowController.Flow.Results);

        int startOffset = Get<int>(FlowController.LocalSettingInt.DefaultStartIndex);
        Set(FlowController.LocalSettingInt.DefaultStartIndex, startOffset + 1);
    }

    /// <summary>
    /// Blanks all twelve category slots and every current player's twelve entry slots.
    /// </summary>
    protected override void OnClearKeys()
    {
        for (int i = 0; i < CategoriesPerRound; i++)
        {
            Set(CategoriesString.CategoryData, string.Empty, i);
        }

        var players = FlowController.instance.GetPlayers();
        for (int pIndex = 0; pIndex < players.Count; pIndex++)
        {
            var player = players[pIndex];
            int playerId = player.id;

            for (int i = 0; i < CategoriesPerRound; i++)
            {
                int index = GetEntryIndex(playerId, i);
                Set(CategoriesString.CategoryEntry, string.Empty, index);
            }
        }
    }

    public void Prep(int duration, int category, int seed)
    {
        Set(GameInt.GameDuration, duration);

        // Unity's Random state is global. The loop then discards `category` values so that each
        // category number draws a different letter from the same seed. For example, category 2
        // throws away two values before Range picks.
        UnityEngine.Random.InitState(seed);
        for (int i = 0; i < category; i++)
        {
            UnityEngine.Random.value.GetHashCode();
        }

        // Get random letter based on seed
        int letterIndex = UnityEngine.Random.Range(0, _allLetterString.Length);
        Set(CategoriesString.SelectedCharacter, _allLetterString[letterIndex].ToString());

        // Categories are fetched from index category * CategoriesPerRound, so category 2 requests
        // the twelve starting at 24.
        StartCoroutine(ExecuteRequest(category * CategoriesPerRound, seed));
    }

    private IEnumerator ExecuteRequest(int index, int seed)
    {
        FlowController.instance.RequestDialog(true, false, "Fetching categories...");

        using (UnityWebRequest www = GeneratePostData(index, seed, CategoriesPerRound))
        {
            yield return www.SendWebRequest();

            bool hadError;
            string dataOrError;

            ValidatePostData(www, out dataOrError, out hadError, true);

            if (hadError)
            {
                // Prefixes the request's own error text, if any, with " - " before the generic
                // message. The dialog stays open with that message and the game does not start.
                string actualError = www.error;
                if (!string.IsNullOrWhiteSpace(actualError))
                {
                    actualError += " - ";
                }

                FlowController.instance.RequestDialog(true, true, actualError + "Unable to download categories!  Make sure you're connected to the internet, and try again.");
            }
            else
            {
                List<string> cardStock = new List<string>();

                // Reading stops at the first blank or whitespace-only line or at the end, since
                // ReadLine then returns null. Each line is stored at its own index, but
                // OnKeysUpdated only reads the first twelve.
                StringReader reader = new StringReader(dataOrError);
                while (true)
                {
                    string theLine = reader.ReadLine();
                    if (string.IsNullOrWhiteSpace(theLine))
                    {
                        break;
                    }

                    cardStock.Add(theLine);
                }

                for (int i = 0; i < cardStock.Count; i++)
                {
                    Set(CategoriesString.CategoryData, cardStock[i], i);
                }

                FlowController.instance.RequestDialog(false);
                FlowController.instance.StartGame();
            }
        }
    }

    /// <summary>
    /// Only the driver acts, and only from the Game round. Setting every PlayerResultsStep to -1
    /// makes no player count as past any step.
    /// </summary>
    public void GameTimerExpired()
    {
        if (FlowController.instance.IsDriver())
        {
            Rounds round = (Rounds)Get<int>(GameInt.Round);
            if (round == Rounds.Game)
            {
                NextRound();
                SetPlayerResultsStep(-1);
            }
        }
    }

    private void SetPlayerResultsStep(int playerStep)
    {
        var players = FlowController.instance.GetPlayers();
        for (int pIndex = 0; pIndex < players.Count; pIndex++)
        {
            var player = players[pIndex];
            int playerId = player.id;
            Set(CategoriesInt.PlayerResultsStep, playerStep, playerId);
        }
    }

    public void WrapupExpired()
    {
        if (FlowController.instance.IsDriver())
        {
            FlowController.instance.SetFlow(FlowController.Flow.Game);
            NextRound();
        }
    }

    /// <summary>
    /// Storing Step + 1 marks the local player as past the current step, which CheckForAdvance
    /// counts. Worked example: at step 0 with score 3, PlayerResultsStep becomes 1, TotalScore
    /// grows by 3 and LastestScore restarts at 3.
    /// </summary>
    public void PlayerRequestNext(int score)
    {
        int playerId = FlowController.instance.playerId;
        int nextTestStep = Get<int>(GameFlow.GameInt.Step) + 1;
        Set(CategoriesInt.PlayerResultsStep, nextTestStep, playerId);

        // Update total
        int thisScoreTotal = Get(FlowController.SettingInt.TotalScore, 0, playerId);
        Set(FlowController.SettingInt.TotalScore, thisScoreTotal + score, playerId);

        // The first category of a game starts this game's score afresh.
        int thisScoreLatest = (nextTestStep > 1) ? Get(FlowController.SettingInt.LastestScore, 0, playerId) : 0;
        Set(FlowController.SettingInt.LastestScore, thisScoreLatest + score, playerId);
    }

    private void UploadEntries()
    {
        // Entries go under GetEntryIndex keys, and PlayerResultsStep 0 clears any -1 left by
        // GameTimerExpired.
        int playerId = FlowController.instance.playerId;

        for (int i = 0; i < CategoriesPerRound; i++)
        {
            int index = GetEntryIndex(playerId, i);
            Set(CategoriesString.CategoryEntry, _gameUi.GetEntry(i), index);
        }

        Set(CategoriesInt.PlayerResultsStep, 0, playerId);
    }

    public string GetSelectedCharacter()
    {
        // Falls back to "a" when no letter has been stored.
        return Get(CategoriesString.SelectedCharacter, "a");
    }

    public List<PlayerEntry> GetEntries(int step)
    {
        // Takes entry `step` from each cached player, so step must be 0 to 11 or the array index
        // throws.
        List<PlayerEntry> playerEntriesList = new List<PlayerEntry>();

        for (int i = 0; i < _cachedEntries.Count; i++)
        {
            playerEntriesList.Add(_cachedEntries[i][step]);
        }

        return playerEntriesList;
    }

    /// <summary>
    /// Counts players whose PlayerResultsStep is above `step`. With exactly one player left in
    /// online mode, the UI shows "Waiting for" that player's name. When all are done, the driver
    /// sets every player to step + 1, which is not above the next step, so everyone starts the next
    /// step unresulted. Force skip is offered to the driver only when every remaining player is
    /// offline.
    /// </summary>
    private void CheckForAdvance(int step)
    {
        int alreadyResultedCount = 0;

        string onePlayerRemaining = string.Empty;
        int playerRemainingOfflineCount = 0;

        List<FlowController.PlayerData> players = FlowController.instance.GetPlayers();
        for (int i = 0; i < players.Count; i++)
        {
            int playerId = players[i].id;

            if (Get<int>(CategoriesInt.PlayerResultsStep, 0, playerId) > step)
            {
                alreadyResultedCount++;
            }
            else
            {
                onePlayerRemaining = players[i].name;
                if (!FlowController.instance.IsPlayerOnline(players[i]))
                {
                    playerRemainingOfflineCount++;
                }
            }
        }

        // onePlayerRemaining holds the last unresulted player found, which is only meaningful when
        // exactly one remains.
        bool isForceSkipEnabled = false;
        string forceSkipName = string.Empty;

        if (!FlowController.instance.isOfflineMode &&
            alreadyResultedCount + 1 == players.Count)
        {
            forceSkipName = string.Format("Waiting for {0}", onePlayerRemaining);
        }

        _gameUi.UpdateSubmitCount(alreadyResultedCount, players.Count, forceSkipName);
        if (alreadyResultedCount >= players.Count)
        {
            // We can move onto the next step now
            if (FlowController.instance.IsDriver())
            {
                SetPlayerResultsStep(step + 1);
                NextStep();
            }
        }
        else
        {
            int remainingPlayers = players.Count - alreadyResultedCount;
            if (!FlowController.instance.isOfflineMode &&
                FlowController.instance.IsDriver() &&
                (playerRemainingOfflineCount >= remainingPlayers))
            {
                isForceSkipEnabled = true;
            }
        }

        _gameUi.SetForceSkipEnabled(isForceSkipEnabled);
    }

    public void ForceSkip()
    {
        // Advances the step directly, leaving each player's PlayerResultsStep unchanged.
        if (FlowController.instance.IsDriver())
        {
            NextStep();
        }
    }

    /// <summary>
    /// Packs player and entry into one key, for example player 3, entry 5 becomes 3005. Keys stay
    /// distinct while entryIndex is below 1000.
    /// </summary>
    private int GetEntryIndex(int playerId, int entryIndex)
    {
        return (playerId * 1000) + entryIndex;
    }

    public CategoryCategoryData GetCategoryData(int index)
    {
        CategoryCategoryData toRet = null;

        // Returns null when index is at or past the number of categories that decoded.
        if (index < _categoryDatas.Count)
        {
            toRet = _categoryDatas[index];
        }

        return toRet;
    }

    public void Flag(bool isFlag)
    {
        StartCoroutine(ExecuteFlag(isFlag));
    }

    private IEnumerator ExecuteFlag(bool isFlag)
    {
        // Flags the category for the current Results step. The outcome text follows hadError from
        // ValidatePostData.
        _gameUi.SetFlagStatus();

        bool hadError = false;

        CategoryCategoryData categoryData = GetCategoryData(Get<int>(GameFlow.GameInt.Step, -1));
        if (categoryData != null)
        {
            using (UnityWebRequest www = GeneratePostFlag(categoryData.id, isFlag))
            {
                yield return www.SendWebRequest();

                string dataOrError;

                ValidatePostData(www, out dataOrError, out hadError, false);
            }
        }

        if (hadError)
        {
            _gameUi.SetFlagOutcome("Unable to flag");
        }
        else
        {
            _gameUi.SetFlagOutcome("Card flagged!");
        }
    }
}
