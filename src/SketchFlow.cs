/*
 * Runs a round of the drawing game on the key store that GameFlow shares between players. Prep
 * downloads word cards and writes one per WordData slot; OnKeysUpdated decodes the slots back into
 * the card list and redraws the sketch when DrawingData changes. Each move is appended as one
 * letter to the History string, after which LogMove advances the step; OnState rebuilds the
 * tallies from that string and ends the game once the step reaches MaxCardsPerRound. GetResults
 * scores the round from the tallies and credits every drawer, and OnGameEnded moves the local
 * start index past the cards used.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;
using BralaRia;

public class SketchFlow : GameFlow
{
	public enum History
	{
		Win,
		Pass,
		Flagged
	}

	public enum SketchString
	{
		History,
		WordData,
		DrawingData
	}

	public enum SketchInt
	{
		IsBuzzing
	}

	public enum Team
	{
		None,
		Drawer,
		Spectator
	}

	// STATIC
	public static readonly int MaxCardsPerRound	= 25;
	public static readonly int FreeSkipCount	= 1;
	public static readonly int DefaultRoundDuration   = 120;
	public static readonly int SketchSize = 64;
	/// <summary>
	/// Moves are stored as 'a' plus the History value: Win 'a', Pass 'b', Flagged 'c'.
	/// </summary>
	private const char BaseHistoryChar		= 'a';



	// MEMBERS
	private List<History>		_history = new List<History>();
	/// <summary>
	/// One tally per History value, sized in Init and rebuilt from the shared string by
	/// CacheHistory.
	/// </summary>
	private int[]				_historyCounts;
	private List<WordData>      _cardDatas = new List<WordData>();
	private SketchData          _sketchData = new SketchData();

	private ScreenUI_SketchGame _gameUi;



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
		return GameType.Sketch;
	}

	protected override void Init()
	{
		base.Init();

		_historyCounts = new int[UtilsMath.Size<History>()];

		_gameUi = ScreenManager.instance.GetScreen<ScreenUI_SketchGame>();
	}

	protected override void OnKeysUpdated(List<string> keys)
	{
		base.OnKeysUpdated(keys);

		// Update card data
		string cardKey = FlowController.instance.SettingToKey(GetGame(), SketchString.WordData, 0);
		// Only slot 0's key is watched; when it changes all 25 slots are decoded again, and slots
		// that decode to null are dropped, so a list index matches its slot only while no earlier
		// slot is missing.
		if (keys.Contains(cardKey))
		{
			_cardDatas.Clear();
			for (var i = 0; i < MaxCardsPerRound; i++)
			{
				WordData cardData = WordData.DecodeCard(Get<string>(SketchString.WordData, string.Empty, i));
				if (cardData != null)
				{
					_cardDatas.Add(cardData);
				}
			}
		}

		// Update sketch data
		string sketchKey = FlowController.instance.SettingToKey(GetGame(), SketchString.DrawingData);
		if (keys.Contains(sketchKey))
		{
			_sketchData.Decode(Get<string>(SketchString.DrawingData, string.Empty));
			_gameUi.RefreshSketch(_sketchData);
		}
	}

	protected override void OnState(int round, int step)
	{
		base.OnState(round, step);

		CacheHistory();

		// The step counts logged moves; below 25 the UI shows the card at that step for the local
		// team, which falls back to Spectator when unset.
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
		// With a start index of 10 and step 7 the next start index is 18, one past the last card
		// reached.
		int lastIndex = Get<int>(FlowController.LocalSettingInt.DefaultStartIndex, 0);
		Debug.Log("base "+lastIndex+" step "+step);
		Set(FlowController.LocalSettingInt.DefaultStartIndex, lastIndex + step + 1);

		FlowController.instance.SetFlow(
			FlowController.Flow.WrapUp,
			overrideDriver: false);
	}

	protected override void OnClearKeys()
	{
        // Resets the history, every card slot and the drawing so a new round starts empty.
        Set(SketchString.History, string.Empty);
		for (var i = 0; i < MaxCardsPerRound; i++)
		{
			Set(SketchString.WordData, string.Empty, i);
		}
        Set(SketchString.DrawingData, string.Empty);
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
		string historyString = Get(SketchString.History, string.Empty);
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
		FlowController.instance.RequestDialog(true, false, "Fetching words...");

		// From web
		using UnityWebRequest www = GeneratePostData(index, seed, MaxCardsPerRound);
		// The coroutine resumes here only after the request finishes, successfully or not.
		yield return www.SendWebRequest();

		ValidatePostData(www, out string dataOrError, out bool isError);

		if (isError)
		{
			// The request error may be empty when the response was rejected by ValidatePostData,
			// leaving only the fixed message.
			string preError = www.error;
			if (!string.IsNullOrWhiteSpace(preError))
			{
				preError += ". ";
			}
			FlowController.instance.RequestDialog(true, true, preError + "Unable to download Sketch cards!  Make sure you're connected to the internet, and try again.");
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
				// Only the received lines are written; slots past cards.Count keep whatever was
				// there, which OnClearKeys sets empty.
				Set(SketchString.WordData, cards[i], i);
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
		// before LogMove advances the step.
		StartCoroutine(ExecuteFlag(isFlag));
		LogMove(History.Flagged);
	}

	private IEnumerator ExecuteFlag(bool isFlag)
	{
		_gameUi.SetFlagStatus();

		// From web
		bool isError = true;
		// Uses the current step as the card index; with no card found, no request is sent and the
		// outcome shows as an error.
		WordData wordData = GetCardData(Get(GameInt.Step, -1));
		// The default of -1 yields no card, so the request is skipped.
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
			_gameUi.SetFlagOutcome("Word flagged!");
		}
	}

	public void OnTimeExpired()
	{
		EndGame();
	}



	public void LogMove(History result)
	{
		// Update
		string move = Get(SketchString.History, string.Empty);
		// The whole string is written back, so each client can rebuild the same tallies from it.
		move += HistoryToChar(result);
		Set(SketchString.History, move);

		_gameUi.OnStep();
        NextStep();
	}

	public int GetHistoryCount(History history)
	{
		// Accurate only after CacheHistory has run, which OnState and GetRoundScore do.
		return _historyCounts[(int)history];
	}



	public string TeamToString(Team team)
	{
		// None and any unlisted value give an empty string.
		string result = string.Empty;

		switch (team)
		{
			case Team.Drawer:
				result = "Drawer";
				break;
			case Team.Spectator:
				result = "Guesser";
				break;
		}

		return result;
	}

	public void GetResults(out int score, out string drawerNames, out List<int> winningIds)
	{
		score = GetRoundScore();

		drawerNames = string.Empty;
		winningIds = new List<int>();
		List<FlowController.PlayerData> players = FlowController.instance.GetPlayers();
		for (var i = 0; i < players.Count; i++)
		{
			bool isDrawer = false;
			int playerId = players[i].id;
			Team team = (Team)Get(FlowController.SettingInt.Team, (int)Team.None, playerId);
			if (team == Team.Drawer)
			{
				isDrawer = true;
			}

			if (isDrawer)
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

				// List drawers
				string playerName = players[i].name;
				if (!string.IsNullOrEmpty(drawerNames))
				{
					drawerNames += ", ";
				}
				int colorIndex = FlowController.instance.GetProperty(GameType.None, FlowController.SettingInt.PlayerColor, 0, playerId);
				drawerNames += FlowController.instance.iconData.Colorize(playerName, colorIndex, true);

				// List winner
				if (score > 0)
				{
					winningIds.Add(playerId);
				}
			}
		}
	}

	private int GetRoundScore()
	{
		int score = 0;

		//Count wins
		CacheHistory();
		score += GetHistoryCount(History.Win);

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

    public WordData GetCardData(int index)
	{
		WordData cardData = null;
		// An out-of-range index, including the -1 default step, returns null.
		if (index >= 0 && index < _cardDatas.Count)
		{
			cardData = _cardDatas[index];
		}

		return cardData;
	}
}
