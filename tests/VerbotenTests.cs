/*
 * Drives the party game's screens end to end through TestSetup's Player, which presses labelled
 * buttons, types into numbered fields, waits simulated seconds and reads the rendered screen as
 * text. Round takes a new party from the game list through Verboten's prep, team select and
 * countdown, so each in-game test starts on the first card. Deal asks the test card service for
 * the same cards the game will deal, so assertions compare against those words instead of fixed
 * text. AddBob writes shared properties to put a second player on a team. Tests that point
 * CARD_SERVER_URL at a closed port restore it in finally, so later tests reach the service again.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using static TestSetup;

/// <summary>
/// Game select, prep, team select, countdown, the Verboten game, wrap-up, results and scores,
/// driven through the scene the host builds.
/// </summary>
public class VerbotenTests
{
	/// <summary>
	/// Tests read and assert game state on the live singleton as well as on the screen.
	/// </summary>
	static FlowController Flow => FlowController.instance;

	/// <summary>From the game list: Verboten's prep with the timer, card # and seed typed, play, the
	/// team by its number on team select, play, and the countdown run out.</summary>
	static Player Round(string team, int timer = 30, int card = 3, int seed = 42, bool online = false, VerbotenFlow.Team? bob = null)
	{
		Player player = TestSetup.Party(online);
		// On the game list "1" is Verboten; fields 1, 2 and 3 of its prep are timer, card # and
		// seed.
		player.Press("1");
		player.Type("1", timer.ToString());
		player.Type("2", card.ToString());
		player.Type("3", seed.ToString());
		player.Press("next");
		// Half a second lets the move to team select finish before a team button is pressed.
		player.Wait(0.5f);
		player.Press(team);
		player.Press("next");
		if (bob != null)
		{
			// Bob is written only after play, once the round's in-game list exists.
			AddBob(player, bob.Value);
		}
		// Six seconds covers the Ready?/Go! countdown, so the returned player is already on card
		// 1.
		player.Wait(6f);
		return player;
	}

	/// <summary>The cards the service deals for a seed from a start index. The setters show both one
	/// up: Randomizer # 42 and Card # 3 deal from seed 41 at index 2.</summary>
	static List<string[]> Deal(int index, int seed)
	{
		// Asks for 25 cards, the round's maximum (TheRoundEndsAfterTwentyFiveCards plays that
		// many).
		string body = TestSetup.cardServer.Answer("POST", "/cards", new Dictionary<string, string>
			{ ["game"] = "verboten", ["index"] = index.ToString(), ["seed"] = seed.ToString(), ["count"] = "25" });
		// Each line splits into id, word and comma-joined clues, read below as [0], [1] and [2].
		return body.Split('\n').Select(line => line.Split('|')).ToList();
	}

	/// <summary>Bob joins the in-game list (as the driver's StartGame would write it) on a team.</summary>
	static int AddBob(Player player, VerbotenFlow.Team team)
	{
		// Bob's name hash is the owner under which his team and his scores are written and read.
		int bob = FlowController.PlayerNameToHash("Bob");
		// The count and name sit under the same owner -10 that the step and history writes in
		// later tests use.
		Write(player, (GameType.None, FlowController.SettingInt.InGamePlayerCount, 2, -10),
			(GameType.None, FlowController.SettingString.InGamePlayerName, "Bob", 1),
			(GameType.Verboten, FlowController.SettingInt.Team, (int)team, bob));
		return bob;
	}

	[Fact]
	public void GameSelectListsTheGamesAndOpensThePrepOfThePressedOne()
	{
		Player player = TestSetup.Party();
		string screen = player.Show();
		// Rows read name | description; online-only and unreleased games are listed but disabled.
		Assert.Contains("Verboten | Get your team to say the word", screen);
		Assert.Contains("Dice | Only playable online (disabled)", screen);
		Assert.Contains("Dadgummit | Coming soon! (disabled)", screen);
		Assert.DoesNotContain("Lobby", screen);

		// Pressing the disabled Dice entry leaves the game list as it was.
		player.Press("3");
		Assert.Contains("== GameSelect ==", player.Show());
		// Sketch has its own prep, with a Clue # field in place of Verboten's fields.
		player.Press("4");
		screen = player.Show();
		Assert.Contains("== PrepMenu ==", screen);
		Assert.Contains("Sketch", screen);
		Assert.Contains("Clue # | <2> 1", screen);
		Assert.Empty(player.TakeExceptions());
	}

	[Fact]
	public void PrepKeepsItsValuesPerGameAndBackReturnsToTheGameList()
	{
		Player player = TestSetup.Party();
		player.Press("1");
		Assert.Contains("Timer (in seconds) | <1> 120", player.Show());
		// These values must survive both leaving prep and visiting another game's prep.
		player.Type("1", "45");
		player.Type("2", "7");
		player.Press("back");
		Assert.Contains("== GameSelect ==", player.Show());

		player.Press("4");
		Assert.Contains("Clue # | <2> 1", player.Show());
		player.Press("back");
		player.Press("1");
		string screen = player.Show();
		Assert.Contains("Timer (in seconds) | <1> 45", screen);
		Assert.Contains("Card # | <2> 7", screen);
		// Trailing underscores are field padding; they are trimmed so the row can be matched after
		// the empty entry.
		string seed = screen.Split('\n').First(l => l.Contains("Randomizer #")).TrimEnd('_');
		// An empty entry keeps the value the setter was given, shown alike on the next visit.
		player.Type("3", "");
		player.Press("back");
		player.Press("1");
		Assert.Contains(seed, player.Show());
		Assert.Contains("[1] Pick Teams", player.Show());
	}

	[Fact]
	public void PrepDisablesPlayBelowTheMinimumPlayerCount()
	{
		// An online party has one player here, below Dice's two, so play stays disabled and next
		// does nothing.
		Player player = TestSetup.Party(online: true);
		player.Press("3");
		Assert.Contains("Dice Count | <1> 5", player.Show());
		Assert.Contains("[1] 2 Player minimum (disabled)", player.Show());
		player.Press("next");
		player.Wait(0.5f);
		Assert.Contains("== PrepMenu ==", player.Show());
		Assert.Equal(FlowController.Flow.GamePrep, Flow.GetFlow());
	}

	[Fact]
	public void AVerbotenRoundRunsFromPrepToResultsAndBackToPrep()
	{
		// Setters 42 and 3 map to seed 41 and index 2, so these are the cards this round deals.
		List<string[]> cards = Deal(2, 41);
		Player player = TestSetup.Party();
		player.Press("1");
		player.Type("1", "20");
		player.Type("2", "3");
		player.Type("3", "42");
		player.Press("next");
		player.Wait(0.5f);
		string screen = player.Show();
		// Next stays disabled until the player joins a team.
		Assert.Contains("[1] Next (disabled)", screen);
		Assert.Contains("Cluer | Get someone to say the word without using any Verboten words | No players joined", screen);
		Assert.Contains("[4] Buzzer | Watch out", screen);
		Assert.Contains("[5] Shared |", screen);
		Assert.DoesNotContain("Guesser", screen);

		// Joining Cluer lists "You" and disables that row against pressing it again.
		player.Press("3");
		Assert.Contains("Cluer | Get someone to say the word without using any Verboten words | You (disabled)", player.Show());
		player.Press("next");
		player.Wait(1.5f);
		Assert.Contains("Ready?", player.Show());
		// Polls up to 30 times at 0.1 s for Go!, so the countdown length need not be exact.
		for (int i = 0; i < 30 && !player.Show().Contains("Go!"); i++)
		{
			player.Wait(0.1f);
		}
		Assert.Contains("Go!", player.Show());
		player.Wait(4f);
		screen = player.Show();
		Assert.Contains("== TabooGame ==", screen);
		Assert.Contains("Card 1", screen);
		// A card row is its word followed by each clue, all joined by " | ".
		Assert.Contains(cards[0][1] + " | " + cards[0][2].Replace(",", " | "), screen);
		Assert.Contains("1 free", screen);

		// Moves: correct card 0, skip card 1 (using the one free skip), correct card 2, flag card
		// 3, warning card 4.
		player.Press("correct");
		Assert.Contains("Card 2", player.Show());
		Assert.Contains(cards[1][1], player.Show());
		player.Press("skip");
		Assert.DoesNotContain("1 free", player.Show());
		player.Press("correct");
		player.Press("flag");
		Assert.Contains("Card flagged!", player.Show());
		player.Press("warning");
		// The service appends game, card id and kind to the flags file: 1 for a flag, 2 for a
		// warning.
		string flags = File.ReadAllText(Environment.GetEnvironmentVariable("CARD_SERVER_FLAGS"));
		Assert.Contains($"verboten\t{cards[3][0]}\t1", flags);
		Assert.Contains($"verboten\t{cards[4][0]}\t2", flags);

		// Twenty seconds runs out the timer that was typed as 20.
		player.Wait(20f);
		Assert.Contains("Time's up!", player.Show());
		player.Wait(4f);
		screen = player.Show();
		Assert.Contains("== Results ==", screen);
		// Two corrects give 2 points; the single skip was the free one and costs nothing.
		Assert.Contains("2 Points for Ann", screen);
		Assert.Contains($"2 Correct: {cards[0][1]}, {cards[2][1]}", screen);
		Assert.Contains($"1 Passed: {cards[1][1]}", screen);
		// Card 5 was in play when time ran out, so it is named as the final card.
		Assert.Contains("Final card: " + cards[5][1], screen);

		player.Press("Menu");
		// The Menu badge shows the total and the last round's score for the picked game.
		Assert.Contains("Ann | Total: 2 | Round: 2 | (winner)", player.Show());
		player.Press("Exit");
		player.Press("next");
		screen = player.Show();
		Assert.Contains("== PrepMenu ==", screen);
		// Start index 2, five moves: the next round starts at 2 + 5 + 1 (shown one up).
		Assert.Contains("Card # | <2> 9", screen);
		// With no game picked the badge shows the name alone; a picked game shows its scores again.
		player.Press("back");
		player.Press("Menu");
		screen = player.Show();
		Assert.Contains("Ann\n", screen);
		Assert.DoesNotContain("Total:", screen);
		player.Press("Exit");
		player.Press("1");
		// The badge must show the scores again once Verboten is picked on the game list.
		Perma(player, "Menu");
		Assert.Contains("Ann | Total: 2 | Round: 2 | (winner)", player.Show());
		Assert.Empty(player.TakeExceptions());
	}

	[Fact]
	public void AStoppedCardServiceShowsTheErrorDialog()
	{
		Player player = TestSetup.Party();
		player.Press("1");
		string url = Environment.GetEnvironmentVariable("CARD_SERVER_URL");
		// Nothing listens on port 1, so the download fails and the error dialog opens.
		Environment.SetEnvironmentVariable("CARD_SERVER_URL", "http://127.0.0.1:1");
		try
		{
			player.Press("next");
			player.Wait(0.5f);
		}
		finally
		{
			Environment.SetEnvironmentVariable("CARD_SERVER_URL", url);
		}
		string screen = player.Show();
		Assert.Contains("Unable to download Verboten cards!", screen);
		// After the failure the player stays on prep instead of reaching team select.
		Assert.Contains("== PrepMenu ==", screen);
		player.Press("dismiss");
		Assert.DoesNotContain("Unable to download", player.Show());
		Assert.Empty(player.TakeExceptions());
	}

	[Fact]
	public void TheBuzzerBuzzesByKeyOrButtonAndEveryoneSeesIt()
	{
		// Team "4" is Buzzer, which has a buzz button and reacts to the space key.
		Player player = Round("4");
		Assert.DoesNotContain("BUZZ!", player.Show());
		Input.SetKey(KeyCode.Space, true);
		player.Wait(0.2f);
		Assert.Contains("BUZZ!", player.Show());
		Input.SetKey(KeyCode.Space, false);
		player.Wait(0.2f);
		// The BUZZ! banner lasts only while the key is held.
		Assert.DoesNotContain("BUZZ!", player.Show());

		// A buzz ends the card as a Lose and moves on to card 2.
		player.Press("buzz");
		Assert.Contains("Card 2", player.Show());
		Assert.Equal(new[] { VerbotenFlow.History.Lose }, Flow.verbotenFlow.history);
		// Thirty-six seconds outlasts the default 30 s timer, so the buzzer reaches the results.
		player.Wait(36f);
		Assert.Contains("Good buzzing!", player.Show());

		// A cluer sees another player's buzz.
		player = Round("3");
		int bob = AddBob(player, VerbotenFlow.Team.Buzzer);
		// Bob's IsBuzzing flag alone is enough to show BUZZ! to the cluer.
		Write(player, (GameType.Verboten, VerbotenFlow.VerbotenInt.IsBuzzing, 1, bob));
		Assert.Contains("BUZZ!", player.Show());
		Write(player, (GameType.Verboten, VerbotenFlow.VerbotenInt.IsBuzzing, 0, bob));
		Assert.DoesNotContain("BUZZ!", player.Show());
		Assert.Empty(player.TakeExceptions());
	}

	[Fact]
	public void TheCluersCardGoesWhenTheirViewIsHiddenAndShownAgain()
	{
		Player player = Round("3");
		string first = Flow.verbotenFlow.GetCardData(0).word + " |";
		Assert.Contains(first, player.Show());
		int ann = Flow.playerId;
		// Ann goes to Spectator and back to Cluer, each write with a new step so it is taken up.
		Write(player, (GameType.Verboten, FlowController.SettingInt.Team, (int)VerbotenFlow.Team.Spectator, ann), (GameType.Verboten, GameFlow.GameInt.Step, 1, -10));
		Write(player, (GameType.Verboten, FlowController.SettingInt.Team, (int)VerbotenFlow.Team.Cluer, ann), (GameType.Verboten, GameFlow.GameInt.Step, 2, -10));
		player.Wait(1f);
		Assert.DoesNotContain(first, player.Show());
		// After the rebuild the word is gone and six card views exist.
		Assert.Equal(6, UnityEngine.Object.FindObjectsOfType<CardUi>().Length);
		Assert.Empty(player.TakeExceptions());
	}

	[Fact]
	public void SpectatorsSeeTheCluersAndTheStacksOfPlayedCards()
	{
		List<string[]> cards = Deal(2, 41);
		Player player = Round("5", online: true, bob: VerbotenFlow.Team.Cluer);
		// One history letter per played card: "ac" marks cards 0 and 1 as played, so card 2 is not
		// stacked.
		Write(player, (GameType.Verboten, VerbotenFlow.VerbotenString.History, "a", -10), (GameType.Verboten, GameFlow.GameInt.Step, 1, -10));
		Write(player, (GameType.Verboten, VerbotenFlow.VerbotenString.History, "ac", -10), (GameType.Verboten, GameFlow.GameInt.Step, 2, -10));
		player.Wait(1f);
		string screen = player.Show();
		Assert.Contains("Cluers", screen);
		Assert.Contains("Bob", screen);
		Assert.Contains(cards[0][1] + " |", screen);
		Assert.Contains(cards[1][1] + " |", screen);
		Assert.DoesNotContain(cards[2][1] + " |", screen);
		Assert.Empty(player.TakeExceptions());
	}

	[Fact]
	public void ScoringCountsWinsLessBuzzesAndSkipsBeyondTheFreeOneNeverBelowZero()
	{
		Player player = Round("3");
		int ann = Flow.playerId;
		int bob = AddBob(player, VerbotenFlow.Team.Shared);
		(string history, int score)[] cases = { ("aaacc", 2), ("aabd", 1), ("c", 0), ("abbb", 0) };
		int total = 0;
		foreach (var (history, score) in cases)
		{
			Write(player, (GameType.Verboten, VerbotenFlow.VerbotenString.History, history, -10));
			Flow.verbotenFlow.GetResults(out int points, out string names, out List<int> winners);
			player.Wait(0.1f);
			total += score;
			Assert.Equal(score, points);
			// Ann as Cluer and Bob on Shared both count as winners, but only when points are above
			// zero.
			Assert.Equal(score > 0 ? new[] { ann, bob } : new int[0], winners);
			Assert.Contains("Bob", names);
			// TotalScore adds up across the cases, while LastestScore holds only the latest one.
			Assert.Equal(total, Flow.GetProperty(GameType.Verboten, FlowController.SettingInt.TotalScore, 0, bob));
			Assert.Equal(score, Flow.GetProperty(GameType.Verboten, FlowController.SettingInt.LastestScore, -1, ann));
		}
		// Counts come from the last history written, "abbb".
		Assert.Equal(1, Flow.verbotenFlow.GetHistoryCount(VerbotenFlow.History.Win));
		Assert.Equal(3, Flow.verbotenFlow.GetHistoryCount(VerbotenFlow.History.Lose));
	}

	[Fact]
	public void TheRoundEndsAfterTwentyFiveCards()
	{
		// A 300 s timer cannot run out here, so only the card limit can end the round.
		Player player = Round("3", timer: 300);
		for (int i = 0; i < VerbotenFlow.MaxCardsPerRound; i++)
		{
			player.Press("correct");
		}
		// The 25th card moves to WrapUp at once, without waiting for the timer.
		Assert.Equal(FlowController.Flow.WrapUp, Flow.GetFlow());
		player.Wait(5f);
		string screen = player.Show();
		Assert.Contains("25 Points for Ann", screen);
		// No card was left in play, so there is no final card to show.
		Assert.DoesNotContain("Final card", screen);
		Assert.Empty(player.TakeExceptions());
	}

	[Fact]
	public void OnlineTheTimeUpAdvancesTheStartIndexOnce()
	{
		// The room shows the end frames later online; index 2 and one move give 2 + 1 + 1.
		Player player = Round("3", timer: 5, online: true);
		player.Press("correct");
		player.Wait(10f);
		player.Press("next");
		// Shown one up: index 2 + 1 move + 1 = 4, displayed as 5.
		Assert.Contains("Card # | <2> 5", player.Show());
	}

	[Fact]
	public void CardsDecodeFromIdWordAndCluesAndBadSlotsAreSkipped()
	{
		VerbotenCardData card = VerbotenCardData.DecodeCard("7|Beach|sand,ocean,waves,sun,swim");
		Assert.Equal((7, "Beach"), (card.id, card.word));
		Assert.Equal(new[] { "sand", "ocean", "waves", "sun", "swim" }, card.clues);
		// A card without a clue list decodes to null, as does an empty line.
		Assert.Null(VerbotenCardData.DecodeCard(""));
		Assert.Null(VerbotenCardData.DecodeCard("7|Beach"));

		// An empty slot is skipped: the cards after it move up.
		Player player = Round("3");
		// With slots 0 and 1 empty, dealt card 2 becomes card 0, and of the 25 only 23 remain, so
		// index 23 is empty.
		Write(player, (GameType.Verboten, VerbotenFlow.VerbotenString.CardData, "", 0),
			(GameType.Verboten, VerbotenFlow.VerbotenString.CardData, "", 1));
		Assert.Equal(Deal(2, 41)[2][1], Flow.verbotenFlow.GetCardData(0).word);
		Assert.Null(Flow.verbotenFlow.GetCardData(23));
	}

	[Fact]
	public void FlagAndWarningShowWhenThePostFails()
	{
		Player player = Round("3");
		string url = Environment.GetEnvironmentVariable("CARD_SERVER_URL");
		Environment.SetEnvironmentVariable("CARD_SERVER_URL", "http://127.0.0.1:1");
		try
		{
			// Port 1 makes the warning post fail.
			player.Press("warning");
		}
		finally
		{
			Environment.SetEnvironmentVariable("CARD_SERVER_URL", url);
		}
		Assert.Contains("Unable to flag", player.Show());
		Assert.Contains("Card 2", player.Show());
		// The card still counts as Flagged and play goes on to card 2.
		Assert.Equal(new[] { VerbotenFlow.History.Flagged }, Flow.verbotenFlow.history);
		player.Wait(1.5f);
		// The error note clears by itself within 1.5 seconds.
		Assert.DoesNotContain("Unable to flag", player.Show());
		Assert.Empty(player.TakeExceptions());
	}
}
