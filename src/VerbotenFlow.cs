/*
 * Runs a round of the word-clue game on the key store that GameFlow shares between players. Prep
 * downloads cards into CardData slots, and OnKeysUpdated decodes them into the card list and shows
 * the buzzing state when any player's IsBuzzing flag is 1. Each move is appended as one letter to
 * the History string; LogVerbotenMove then advances the step, and OnState rebuilds the tallies
 * from that string and ends the game at MaxCardsPerRound. GetResults scores wins minus losses
 * minus extra passes and credits every Cluer or Shared player, and OnGameEnded moves the local
 * start index past the cards used.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;

public class VerbotenFlow : GameFlow
{
	public enum History
	{
		Win,
		Lose,
		Pass,
		Flagged
	}

	public enum VerbotenString
	{
		History,
		CardData
	}

	public enum VerbotenInt
	{
		IsBuzzing
	}

	public enum Team
	{
		None,
		Cluer,
		Buzzer,
		BuzzerLocal,
		Spectator,
		Shared
	}

	// STATIC
	public static readonly int MaxCardsPerRound	= 25;
	public static readonly int FreeSkipCount	= 1;
	public static readonly int DefaultRoundDuration   = 120;
	/// <summary>
	/// Moves are stored as 'a' plus the History value: Win 'a', Lose 'b', Pass 'c', Flagged 'd'.
	/// </summary>
	private const char BaseHistoryChar		= 'a';



	// MEMBERS
	private List<History>		_history = new List<History>();
	/// <summary>
	/// One tally per History value, sized in Init and rebuilt from the shared string by
	/// CacheHistory.
	/// </summary>
	private int[]				_historyCounts;
	private List<VerbotenCardData>      _cardDatas = new List<VerbotenCardData>();

	private ScreenUI_TabooGame  _gameUi;



	// ACCESSORS
	public List<History> history
	{
		get { return _history; }
	}


	//=============================================================================
	// Inheritance
	//=============================================================================

	protected override GameType GetGame()
	{
		return GameType.Verboten;
	}

	protected override void Init()
	{
		base.Init();

		_historyCounts = new int[UtilsMath.Size<History>()];

		_gameUi = ScreenManager.instance.GetScreen<ScreenUI_TabooGame>();
	}

	protected override void OnKeysUpdated(List<string> keys)
	{
		base.OnKeysUpdated(keys);

		// Update card data
		string cardKey = FlowController.instance.SettingToKey(GetGame(), VerbotenString.CardData, 0);
		// Only slot 0's key is watched; when it changes all 25 slots are decoded again, and null
		// results are dropped, so later cards shift down when an earlier slot is missing.
		if (keys.Contains(cardKey))
		{
			_cardDatas.Clear();
			for (var i = 0; i < MaxCardsPerRound; i++)
			{
				VerbotenCardData cardData = VerbotenCardData.DecodeCard(Get<string>(VerbotenString.CardData, string.Empty, i));
				if (cardData != null)
				{
					_cardDatas.Add(cardData);
				}
			}
		}

		// Checked on every key update, not only buzz keys; any single player with the flag set to
		// 1 turns buzzing on.
		bool isBuzzing = false;
		List<FlowController.PlayerData> players = FlowController.instance.GetPlayers();
		for (var i = 0; i < players.Count; i++)
		{
			int playerId = players[i].id;
			if (Get(VerbotenInt.IsBuzzing, 0, playerId) == 1)
			{
				isBuzzing = true;
				break;
			}
		}

		_gameUi.SetBuzzing(isBuzzing);
	}

	protected override void OnState(int round, int step)
	{
		base.OnState(round, step);

		CacheHistory();

		// Below 25 the UI shows the card at this step for the local team, which falls back to
		// Spectator when unset.
		if (step >= MaxCardsPerRound)
		{
			EndGame();
		}
		else
		{
			Team team = (Team)Get(FlowController.SettingInt.Team, (int)Team.Spectator, FlowController.instance.playerId);
			_gameUi.SetIndex(step, team);
		}
	}

	protected override void OnGameEnded()
	{
		int step = Get<int>(GameInt.Step, 0);
		int lastIndex = Get<int>(FlowController.LocalSettingInt.DefaultStartIndex, 0);
		// With a start index of 10 and step 7 the next start index is 18, one past the last card
		// reached.
		Set(FlowController.LocalSettingInt.DefaultStartIndex, lastIndex+step+1);

		FlowController.instance.SetFlow(
			FlowController.Flow.WrapUp,
			overrideDriver: false);
	}

	protected override void OnClearKeys()
	{
		Set(VerbotenString.History, string.Empty);
		for (var i = 0; i < MaxCardsPerRound; i++)
		{
			Set(VerbotenString.CardData, string.Empty, i);
		}

		// Buzz flags are reset only for players in the current list.
		List<FlowController.PlayerData> players = FlowController.instance.GetPlayers();
		for (var i = 0; i < players.Count; i++)
		{
			int playerId = players[i].id;
			Set(VerbotenInt.IsBuzzing, 0, playerId);
		}
	}

	private void CacheHistory()
	{
		// Prepare state
		_history.Clear();
		for (var i = 0; i < _historyCounts.Length; i++)
		{
			_historyCounts[i] = 0;
		}

		// Build
		string historyString = Get(VerbotenString.History, string.Empty);
		for (var i = 0; i < historyString.Length; i++)
		{
			History card = CharToHistory(historyString[i]);
			_history.Add(card);
			// A character below 'a' or beyond the last History letter gives an index outside the
			// tallies and throws.
			_historyCounts[(int)card]++;
		}
	}



	//=============================================================================
	// Events
	//=============================================================================
	public void Prep(int duration, int card, int seed)
	{
		Set(GameInt.GameDuration, duration);
		StartCoroutine(ExecuteRequest(card, seed));
	}

	private IEnumerator ExecuteRequest(int index, int seed)
	{
		FlowController.instance.RequestDialog(true, false, "Fetching cards...");

		// From web
		using UnityWebRequest www = GeneratePostData(index, seed, MaxCardsPerRound);
		yield return www.SendWebRequest();

		ValidatePostData(www, out string dataOrError, out bool isError);

		if (isError)
		{
			// The request error may be empty when ValidatePostData rejected the response, leaving
			// only the fixed message.
			string preError = www.error;
			if (!string.IsNullOrWhiteSpace(preError))
			{
				preError += ". ";
			}
			FlowController.instance.RequestDialog(true, true, preError + "Unable to download Verboten cards!  Make sure you're connected to the internet, and try again.");
		}
		else
		{

			List<string> cards = new List<string>();
			var reader = new StringReader(dataOrError);
			// Reading stops at the first blank line or at the end, where ReadLine returns null, so
			// a blank line in the middle drops every card after it.
			while (true)
			{
				string line = reader.ReadLine();
				if (string.IsNullOrWhiteSpace(line))
				{
					break;
				}

				cards.Add(line);
			}

			//Set!
			for (int i = 0; i < cards.Count; i++)
			{
				// Only the received lines are written; later slots keep the empty values
				// OnClearKeys set.
				Set(VerbotenString.CardData, cards[i], i);
			}

			//Let players know!
			FlowController.instance.RequestDialog(false, false, string.Empty);

			//Continue
			FlowController.instance.SetFlow(FlowController.Flow.TeamSelect, overrideDriver: false);
		}
	}

	public void Flag(bool isFlag)
	{
		// The coroutine runs up to its first yield at once, so it reads the current step's card
		// before the move advances the step.
		StartCoroutine(ExecuteFlag(isFlag));
		LogVerbotenMove(History.Flagged);
	}

	private IEnumerator ExecuteFlag(bool isFlag)
	{
		_gameUi.SetFlagStatus();

		// From web
		bool isError = true;
		// With no card at this step no request is made, and the outcome shows as an error.
		VerbotenCardData wordData = GetCardData(Get(GameInt.Step, -1));
		if (wordData != null)
		{
			using UnityWebRequest www = GeneratePostFlag(wordData.id, isFlag);
			yield return www.SendWebRequest();

			ValidatePostData(www, out string dataOrError, out isError, false);
		}


		// Output
		if (isError)
		{
			_gameUi.SetFlagOutcome("Unable to flag");
		}
		else
		{
			// Reached only when a card existed and the response passed validation.
			_gameUi.SetFlagOutcome("Card flagged!");
		}
	}

	public void OnTimeExpired()
	{
		EndGame();
	}



	public void LogVerbotenMove(History result)
	{
		// Update
		string move = Get(VerbotenString.History, string.Empty);
		move += HistoryToChar(result);
		Set(VerbotenString.History, move);

		// Advancing the step makes OnState run again, which rebuilds the tallies and moves to the
		// next card or ends the game.
		_gameUi.OnStep();
		NextStep();
	}

	public int GetHistoryCount(History history)
	{
		return _historyCounts[(int)history];
	}

	public string TeamToString(Team team)
	{
		string result = string.Empty;

		switch (team)
		{
			// Buzzer and BuzzerLocal share one label; None gives an empty string.
			case Team.Buzzer:
			case Team.BuzzerLocal:
				result = "Buzzer";
				break;
			case Team.Cluer:
				result = "Cluer";
				break;
			case Team.Shared:
				result = "Shared";
				break;
			case Team.Spectator:
				result = "Guesser";
				break;
		}

		return result;
	}

	public void GetResults(out int score, out string cluerNames, out List<int> winningIds)
	{
		score = GetRoundScore();

		cluerNames = string.Empty;
		winningIds = new List<int>();
		List<FlowController.PlayerData> players = FlowController.instance.GetPlayers();
		for (var i = 0; i < players.Count; i++)
		{
			bool isCluer = false;
			int playerId = players[i].id;
			Team team = (Team)Get(FlowController.SettingInt.Team, (int)Team.None, playerId);
			// Shared players count as cluers, so they gain the round score too.
			if (team == Team.Cluer || team == Team.Shared)
			{
				isCluer = true;
			}

			if (isCluer)
			{
				// Update total score
				int totalScore = Get(FlowController.SettingInt.TotalScore, 0, playerId);
				// Only the driver writes scores, so a total grows once per round even though every
				// client runs this method.
				if (FlowController.instance.IsDriver())
				{
					Set(FlowController.SettingInt.TotalScore, totalScore + score, playerId);
					Set(FlowController.SettingInt.LastestScore, score, playerId);
				}

				// List cluers
				string playerName = players[i].name;
				if (!string.IsNullOrEmpty(cluerNames))
				{
					cluerNames += ", ";
				}
				int colorIndex = FlowController.instance.GetProperty(GameType.None, FlowController.SettingInt.PlayerColor, 0, playerId);
				cluerNames += FlowController.instance.iconData.Colorize(playerName, colorIndex, true);

				// List winner
				if (score > 0)
				{
					winningIds.Add(playerId);
				}
			}
		}
	}

	/// <summary>
	/// Six wins, two losses and three passes give 6 - 2 - (3 - 1) = 2; a negative total is clamped
	/// to 0, and Flagged moves do not count.
	/// </summary>
	private int GetRoundScore()
	{
		int score = 0;

		//Count wins
		CacheHistory();
		score += GetHistoryCount(History.Win);

		//Count lost
		score -= GetHistoryCount(History.Lose);

		//Only count skips that exceed the free skip amount
		score -= Mathf.Max(0, GetHistoryCount(History.Pass) - FreeSkipCount);

		//Make sure we don't go into negatives
		score = Mathf.Max(0, score);

		return score;
	}

	private char HistoryToChar(History history)
	{
		return (char)(BaseHistoryChar + (int)history);
	}

	private History CharToHistory(char c)
	{
		return (History)(c - BaseHistoryChar);
	}

	public VerbotenCardData GetCardData(int index)
	{
		VerbotenCardData cardData = null;
		// An out-of-range index, including the -1 default step, returns null.
		if (index >= 0 && index < _cardDatas.Count)
		{
			cardData = _cardDatas[index];
		}

		return cardData;
	}
}
