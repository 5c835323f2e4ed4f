/*
 * Builds the end-of-round results text for the game the flow controller reports, and records the
 * winners. Show(true) picks one builder per game type. Each builder reads that game's round data,
 * writes the body text, then passes its winner ids to SetWinners, which on the driver queues a win
 * flag for every player. The sub-header is filled afterwards from the game's data entry. Only the
 * driver gets the continue control, whose "next" press returns the flow to game prep and ends the
 * game.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;

/// <summary>
/// Results screen
/// </summary>
public class ScreenUI_Results : ScreenUI
{

    #region public
    #endregion

    #region internal
    [SerializeField]
    TextMeshProUGUI _subHeaderTextUi;

    [SerializeField]
    TextMeshProUGUI _bodyTextUi;

    /// <summary>
    /// Active only on the driver's device, so only the driver can press next and move everyone on.
    /// </summary>
    [SerializeField] 
    GameObject _continueEnableHandle;
    #endregion

    /// <summary>
    /// Show the menu remotely
    /// </summary>
    public override void Show(bool doShow)
    {
        base.Show(doShow);

        // Hiding leaves the texts untouched; only a show rebuilds them from the current round
        // data.
        if (doShow)
        {

            GameType game = FlowController.instance.GetGame();

            // A game type with no case here leaves the body text and winner flags unchanged; only
            // the sub-header and continue control are refreshed.
            switch (game)
            {
                case GameType.Verboten: ShowVerboten(); break;
                case GameType.Categories: ShowCategories(); break;
                case GameType.Dice: ShowDice(); break;
                case GameType.Sketch: ShowSketch(); break;
            }

            // Game display name
            _subHeaderTextUi.text = FlowController.instance.gameData.GetData(game).name;

            _continueEnableHandle.SetActive(FlowController.instance.IsDriver());
        }
    }

    /// <summary>
    /// Show verboten results
    /// </summary>
    private void ShowVerboten()
    {
        int points;
        string name;
        List<int> winningIds;
        // Points, the scoring team's display name and the ids to flag as winners all come from the
        // Verboten flow in one call.
        FlowController.instance.verbotenFlow.GetResults(out points, out name, out winningIds);

        string subText = string.Empty;

        // for local buzzers, a variant of this exists for them
        VerbotenFlow.Team team = (VerbotenFlow.Team)FlowController.instance.GetProperty<int>(GameType.Verboten, FlowController.SettingInt.Team, 0, FlowController.instance.playerId);
        // A local buzzer sees only a short message instead of the card breakdown, but the winner
        // flags below are still applied.
        if (team == VerbotenFlow.Team.BuzzerLocal)
        {
            subText = "Good buzzing!";
        }

        if (!string.IsNullOrWhiteSpace(subText))
        {
            _bodyTextUi.text = subText;
        }
        else
        {
            // Win-member logic
            if (string.IsNullOrWhiteSpace(name))
            {
                // An empty name means nobody scored, so 0 points reads "0 Points for no one (no
                // Cluers this round)".
                name = "no one (no Cluers this round)";
            }

            // {2} adds the plural: 1 gives "1 Point", while 0 or 3 give "0 Points" or "3 Points".
            string mainText = string.Format("<b>{0} Point{2}</b> for {1}", points, name, (points == 1) ? "" : "s");

            // Match histories to card names
            string[] cards = new string[UtilsMath.Size<VerbotenFlow.History>()];

            List<VerbotenFlow.History> history = FlowController.instance.verbotenFlow.history;
            // Entry i is the outcome logged for card i, so card i's word is appended to that
            // outcome's slot. For example, Win, Pass, Win over cards A, B, C gives the Win slot
            // "A, C" and the Pass slot "B".
            for (int i = 0; i < history.Count; i++)
            {
                VerbotenCardData data = FlowController.instance.verbotenFlow.GetCardData(i);
                // Cards without data are skipped, so a slot can stay null, and string.Format then
                // prints it as empty.
                if (data != null)
                {
                    int index = (int)history[i];
                    if (!string.IsNullOrEmpty(cards[index]))
                    {
                        cards[index] += ", ";
                    }
                    cards[index] += data.word;
                }
            }

            // Extra card name, if available
            string extra = string.Empty;
            // If fewer cards were logged than a round allows, the card at the next index was dealt
            // but never resolved, so it is listed as the final card.
            if (history.Count < VerbotenFlow.MaxCardsPerRound)
            {
                VerbotenCardData data = FlowController.instance.verbotenFlow.GetCardData(history.Count);
                if (data != null)
                {
                    extra = data.word;
                }
            }

            // Sub-text
            string subContentText = mainText + "\n<size=80%>";

            // Wins
            int winCount = FlowController.instance.verbotenFlow.GetHistoryCount(VerbotenFlow.History.Win);
            // Each section is added only when its count is above zero, so an outcome that never
            // happened adds no line.
            if (winCount > 0)
            {
                string text = string.Format("<b>{0} Correct: </b>{2}", winCount, (winCount == 1) ? "" : "s", cards[(int)VerbotenFlow.History.Win]);
                subContentText += text + "\n";
            }

            // Losses
            int loseCount = FlowController.instance.verbotenFlow.GetHistoryCount(VerbotenFlow.History.Lose);
            if (loseCount > 0)
            {
                string text = string.Format("<b>{0} Buzzed: </b>{2}", loseCount, (loseCount == 1) ? "" : "s", cards[(int)VerbotenFlow.History.Lose]);
                subContentText += text + "\n";
            }

            // Skips
            int passCount = FlowController.instance.verbotenFlow.GetHistoryCount(VerbotenFlow.History.Pass);
            if (passCount > 0)
            {
                string text = string.Format("<b>{0} Passed: </b>{2}", passCount, (passCount == 1) ? "" : "s", cards[(int)VerbotenFlow.History.Pass]);
                subContentText += text + "\n";
            }

            // Extra card
            if (!string.IsNullOrWhiteSpace(extra))
            {
                string text = string.Format("<b>Final card:</b> {0}", extra);
                subContentText += text;
            }

            // Closes the reduced-size tag opened after the main line, so all the sections share
            // the smaller size.
            subContentText += "</size>";

            _bodyTextUi.text = subContentText;
        }

        // Apply wins
        SetWinners(winningIds, GameType.Verboten);
    }

    /// <summary>
    /// Show categories results
    /// </summary>
    private void ShowCategories()
    {
        // Holds every player tied on the top score and is cleared whenever a higher score appears.
        List<int> winningIds = new List<int>();

        // Find all instances of winners
        int maxScore = -1;
        int winCount = 0;
        string winnerNames = string.Empty;

        // Find all config options related to this
        List<FlowController.PlayerData> players = FlowController.instance.GetPlayers();
        for (int i = 0; i < players.Count; i++)
        {
            int playerId = players[i].id;
            // An unset score reads as -1 and only positive scores count, so players with 0 or no
            // entry never win.
            int score = FlowController.instance.GetProperty<int>(GameType.Categories, FlowController.SettingInt.LastestScore, -1, playerId);

            if (score > 0)
            {
                string playerName = players[i].name;
                int colorIndex = FlowController.instance.GetProperty<int>(GameType.None, FlowController.SettingInt.PlayerColor, 0, playerId);

                playerName = FlowController.instance.iconData.Colorize(playerName, colorIndex, true);

                // A tie appends and a higher score replaces. For example, scores 3, 5, 5 give one
                // name at 3, then one name at 5, then a second name joined by a comma.
                if (score == maxScore)
                {
                    // Add to list
                    winnerNames += ", " + playerName;
                    winCount++;
                    winningIds.Add(playerId);
                }
                else if (score > maxScore)
                {
                    // Replace list
                    maxScore = score;
                    winnerNames = playerName;
                    winCount = 1;
                    winningIds.Clear();
                    winningIds.Add(playerId);
                }
            }
        }

        // An empty winner string means no player had a positive score, so no ids are flagged
        // either.
        if (string.IsNullOrEmpty(winnerNames))
        {
            _bodyTextUi.text = "No scores recorded this round.";
        }
        else
        {
            _bodyTextUi.text = string.Format("{0} had the round's\nbest score of <b>{1} point{2}</b>!", winnerNames, maxScore, (maxScore == 1) ? "" : "s");
        }

        // Apply wins
        SetWinners(winningIds, GameType.Categories);
    }
    

    /// <summary>
    /// Show dice results
    /// </summary>
    private void ShowDice()
    {
        List<int> winningIds = new List<int>();

        // Figure out who won
        string winnerNames = string.Empty;
        int dieCount = 0;

        // Find all config options related to this
        List<FlowController.PlayerData> players = FlowController.instance.GetPlayers();
        for (int i = 0; i < players.Count; i++)
        {
            int id = players[i].id;

            // The first player in GetPlayers order with any dice left is the winner, and the break
            // skips all later players.
            int dice = FlowController.instance.dice.GetDieCount(id);
            if (dice > 0)
            {
                winningIds.Add(id);

                winnerNames = players[i].name;
                dieCount = dice;

                int colorIndex = FlowController.instance.GetProperty<int>(GameType.None, FlowController.SettingInt.PlayerColor, 0, id);
                winnerNames = FlowController.instance.iconData.Colorize(winnerNames, colorIndex, true);

                // Store data
                int score = FlowController.instance.GetProperty<int>(GameType.Dice, FlowController.SettingInt.TotalScore, 0, id);
                // Queues the winner's running total plus one and a latest score of 1. Unlike
                // SetWinners, this step has no driver check.
                FlowController.instance.QueueProperty<int>(GameType.Dice, FlowController.SettingInt.TotalScore, score + 1, id);
                FlowController.instance.QueueProperty<int>(GameType.Dice, FlowController.SettingInt.LastestScore, 1, id);

                break;
            }
        }

        // If someone set a name, display that (otherwise go with the single person)
        if (!string.IsNullOrEmpty(winnerNames))
        {
            // The winner's count is compared with the parameterless GetDieCount. For example, 5
            // against 5 reads "with all 5 dice remaining", and 2 against 5 reads "with 2 dice
            // remaining".
            int maxDice = FlowController.instance.dice.GetDieCount();
            bool hasAllDice = dieCount >= maxDice;
            _bodyTextUi.text = string.Format("{0} wins, with {2}{1} dice remaining.", winnerNames, dieCount, (hasAllDice) ? "<b>all</b> " : "");
        }
        else
        {
            // If no player has dice left, a generic message is shown and the winner list stays
            // empty.
            _bodyTextUi.text = "Great game!";
        }

        // Apply wins
        SetWinners(winningIds, GameType.Dice);
    }
    

    /// <summary>
    /// Show sketch results
    /// </summary>
    private void ShowSketch()
    {
        int points;
        string name;
        List<int> winningIds;
        // The layout matches the Verboten results but is built from the sketch flow, with no
        // buzzed section and no local-buzzer variant.
        FlowController.instance.sketch.GetResults(out points, out name, out winningIds);

        // Win-member logic
        if (string.IsNullOrWhiteSpace(name))
        {
            name = "no one (no Drawers this round)";
        }

        string mainText = string.Format("<b>{0} Point{2}</b> for {1}", points, name, (points == 1) ? "" : "s");

        // Match histories to card names
        string[] cards = new string[UtilsMath.Size<SketchFlow.History>()];

        List<SketchFlow.History> history = FlowController.instance.sketch.history;
        for (int i = 0; i < history.Count; i++)
        {
            WordData data = FlowController.instance.sketch.GetCardData(i);
            if (data != null)
            {
                int index = (int)history[i];
                if (!string.IsNullOrEmpty(cards[index]))
                {
                    cards[index] += ", ";
                }
                cards[index] += data.word;
            }
        }

        // Extra card name, if available
        string extra = string.Empty;
        // If the round ended before its card limit, the unresolved card after the last logged
        // entry is shown as the final word.
        if (history.Count < SketchFlow.MaxCardsPerRound)
        {
            WordData data = FlowController.instance.sketch.GetCardData(history.Count);
            if (data != null)
            {
                extra = data.word;
            }
        }

        // Sub-text
        string subContentText = mainText + "\n<size=80%>";

        // Wins
        int winCount = FlowController.instance.sketch.GetHistoryCount(SketchFlow.History.Win);
        if (winCount > 0)
        {
            string text = string.Format("<b>{0} Correct: </b>{2}", winCount, (winCount == 1) ? "" : "s", cards[(int)SketchFlow.History.Win]);
            subContentText += text + "\n";
        }

        // Skips
        int passCount = FlowController.instance.sketch.GetHistoryCount(SketchFlow.History.Pass);
        if (passCount > 0)
        {
            string text = string.Format("<b>{0} Passed: </b>{2}", passCount, (passCount == 1) ? "" : "s", cards[(int)SketchFlow.History.Pass]);
            subContentText += text + "\n";
        }

        // Extra card
        if (!string.IsNullOrWhiteSpace(extra))
        {
            string text = string.Format("<b>Final word:</b> {0}", extra);
            subContentText += text;
        }

        subContentText += "</size>";

        _bodyTextUi.text = subContentText;

        // Apply wins
        SetWinners(winningIds, GameType.Sketch);
    }

    /// <summary>
    /// Set winners for a game
    /// </summary>
    private void SetWinners(List<int> winningIds, GameType game)
    {
        // Only the driver queues winner flags, so other devices queue nothing here.
        if (FlowController.instance.IsDriver())
        {
            List<FlowController.PlayerData> players = FlowController.instance.GetPlayers();
            for (int i = 0; i < players.Count; i++)
            {
                // Every player gets an explicit 0 or 1, so a flag left from an earlier round of
                // this game is overwritten rather than kept.
                int winner = 0;
                if (winningIds.Contains(players[i].id))
                {
                    winner = 1;
                }

                FlowController.instance.QueueProperty<int>(game, FlowController.SettingInt.PlayerWinner, winner, players[i].id);
            }
        }
    }

    /// <summary>
    /// Optional per-button behaviour
    /// </summary>
    public override void OnButtonPressed(string buttonName)
    {
        base.OnButtonPressed(buttonName);

        // Button names are matched ignoring case, and unknown names do nothing beyond the base
        // handling.
        string name = buttonName.ToLower();

        switch (name)
        {
            case "next": FlowController.instance.SetFlow(FlowController.Flow.GamePrep, false); FlowController.instance.EndGame(); break;
        }
    }
}
