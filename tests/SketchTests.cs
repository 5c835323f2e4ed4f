using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using static TestSetup;
using Object = UnityEngine.Object;

/// <summary>
/// The Sketch game: prep, teams, drawing on the pad, what the guessers see, history, results.
/// </summary>
public class SketchTests
{
	static FlowController Flow => FlowController.instance;
	static int Ann => FlowController.PlayerNameToHash("Ann");

	/// <summary>Offline (or in an online party) to the Sketch game's team select, with the given
	/// round time.</summary>
	static Player ToTeams(string seconds = "120", bool online = false)
	{
		Player player = TestSetup.Party(online);
		player.Press("4");
		player.Type("1", seconds);
		player.Press("next");
		player.Wait(0.5f);
		return player;
	}

	/// <summary>Picks a team by its number (3 Drawer, 4 Guesser), presses next and waits out the
	/// countdown.</summary>
	static string Play(Player player, string team)
	{
		player.Press(team);
		player.Press("next");
		player.Wait(7f);
		return player.Show();
	}

	static string Word(int index) => Flow.sketch.GetCardData(index).word;

	/// <summary>The drawing the room holds, decoded.</summary>
	static SketchData RoomSketch()
	{
		SketchData data = new SketchData();
		data.Decode(Flow.GetProperty(GameType.Sketch, SketchFlow.SketchString.DrawingData, string.Empty));
		return data;
	}

	/// <summary>Inked cells (x, y up) of a drawing where the filter holds.</summary>
	static int Ink(SketchData data, Func<int, int, bool> where = null)
	{
		int count = 0;
		for (int x = 0; x < data.size; x++)
		{
			for (int y = 0; y < data.size; y++)
			{
				count += data.vals[x, y] && (where == null || where(x, y)) ? 1 : 0;
			}
		}
		return count;
	}

	[Fact]
	public void OnlineTheTimeUpAdvancesTheStartIndexOnce()
	{
		// The room shows the end frames later online; one word moves the start index by 1 + 1.
		Player player = ToTeams("5", online: true);
		int index = Flow.GetProperty(GameType.Sketch, FlowController.LocalSettingInt.DefaultStartIndex, 0);
		Play(player, "3");
		player.Press("correct");
		player.Wait(10f);
		Assert.Equal(index + 2, Flow.GetProperty(GameType.Sketch, FlowController.LocalSettingInt.DefaultStartIndex, 0));
	}

	[Fact]
	public void DrawerPlaysARoundFromTheStartToTheResults()
	{
		Player player = ToTeams("20");
		string screen = Play(player, "3");
		Assert.Contains("Draw the word", screen);
		Assert.Contains("Word 1: " + Word(0), screen);
		Assert.Contains("1 free", screen);

		// A line across the middle, then its right part erased: the room holds what is left.
		player.Drag(new Vector2(0.1f, 0.5f), new Vector2(0.9f, 0.5f));
		player.Press("erase");
		player.Drag(new Vector2(0.6f, 0.5f), new Vector2(0.95f, 0.5f));
		SketchData sent = RoomSketch();
		Assert.Equal(SketchFlow.SketchSize, sent.size);
		Assert.True(Ink(sent, (x, y) => x < 32) > 20);
		Assert.Equal(0, Ink(sent, (x, y) => x > 40));

		// Correct: the next word, and the pad clears for everyone.
		player.Press("correct");
		Assert.Contains("Word 2: " + Word(1), player.Show());
		player.Wait(0.6f);
		Assert.Equal(0, Ink(RoomSketch()));

		player.Press("ink");
		player.Drag(new Vector2(0.2f, 0.2f), new Vector2(0.8f, 0.8f));
		Assert.True(Ink(RoomSketch()) > 30);
		player.Press("skip");
		screen = player.Show();
		Assert.Contains("Word 3: " + Word(2), screen);
		Assert.DoesNotContain("free", screen);

		// Flag posts the card to the service and moves on.
		player.Press("flag");
		Assert.Contains("Word flagged!", player.Show());
		string flags = File.ReadAllLines(Environment.GetEnvironmentVariable("CARD_SERVER_FLAGS")).Last();
		Assert.StartsWith($"sketch\t{Flow.sketch.GetCardData(2).id}\t1\t", flags);

		// The timer ends the round: wrap-up, then results.
		screen = WaitFor(player, "== Wrapup ==", 20f);
		screen = WaitFor(player, "== Results ==", 10f);
		Assert.Contains("== Results ==", screen);
		Assert.Contains("1 Point for Ann", screen);
		Assert.Contains("1 Correct: " + Word(0), screen);
		Assert.Contains("1 Passed: " + Word(1), screen);
		Assert.Contains("Final word: " + Word(3), screen);
		Assert.Equal(1, Flow.GetProperty(GameType.Sketch, FlowController.SettingInt.TotalScore, 0, Ann));
		Assert.Empty(player.TakeExceptions());
	}

	[Fact]
	public void ADrawerPastTheDownloadedWordsSeesNoWord()
	{
		// The driver's service sent one word, so the other slots stay empty.
		Player player = ToTeams();
		Play(player, "3");
		var keys = new (GameType, Enum, object, int)[SketchFlow.MaxCardsPerRound];
		for (int i = 0; i < keys.Length; i++)
		{
			keys[i] = (GameType.Sketch, SketchFlow.SketchString.WordData, i == 0 ? "7|kite" : string.Empty, i);
		}
		Write(player, keys);
		player.Press("correct");
		Assert.Contains("Word 2:\n", player.Show());
		Assert.Empty(player.TakeExceptions());
	}

	[Fact]
	public void GuesserSeesTheDrawingTheDrawersAndTheHistory()
	{
		Player player = ToTeams();
		int bob = FlowController.PlayerNameToHash("Bob");
		Write(player, (GameType.Sketch, FlowController.SettingInt.Team, (int)SketchFlow.Team.Drawer, bob),
			(GameType.Sketch, FlowController.SettingInt.TotalScore, 3, bob));
		player.Press("4");
		player.Press("next");
		Write(player, (GameType.None, FlowController.SettingString.InGamePlayerName, "Bob", 1),
			(GameType.None, FlowController.SettingInt.InGamePlayerCount, 2, -10));
		player.Wait(7f);
		string screen = player.Show();
		Assert.Contains("Guess the word", screen);
		Assert.Contains("Drawing", screen);
		// The drawer's icon shows the Sketch score.
		Assert.Contains("Bob | Total: 3", screen);

		// The drawer's pad sends a diagonal: the guesser sees just that.
		SketchData drawing = new SketchData();
		drawing.Decode(SketchFlow.SketchSize.ToString());
		for (int i = 0; i < drawing.size; i++)
		{
			drawing.vals[i, i] = true;
		}
		// With it the history: one guessed, one passed.
		Write(player, (GameType.Sketch, SketchFlow.SketchString.DrawingData, drawing.Encode(), -10),
			(GameType.Sketch, SketchFlow.SketchString.History, "ab", -10), (GameType.Sketch, GameFlow.GameInt.Step, 2, -10));
		player.Wait(0.5f);
		screen = player.Show();

		Texture2D shown = (Texture2D)Object.FindObjectsOfType<RawImage>().Single(r => r.gameObject.activeInHierarchy).texture;
		int dark = 0;
		for (int x = 0; x < shown.width; x++)
		{
			for (int y = 0; y < shown.height; y++)
			{
				dark += shown.GetPixel(x, y).r < 0.5f ? 1 : 0;
			}
		}
		Assert.Equal(64, dark);
		Assert.True(shown.GetPixel(10, 10).r < 0.5f);

		// Newest first, the passed word struck through.
		Assert.True(screen.IndexOf(Word(1)) >= 0 && screen.IndexOf(Word(1)) < screen.IndexOf(Word(0)));
		Assert.Contains(Object.FindObjectsOfType<TextMeshProUGUI>(), t => t.text.Contains("<s>" + Word(1) + "</s>"));
		Assert.Empty(player.TakeExceptions());
	}

	[Fact]
	public void SketchCodeRoundTripsAndDecodesOverAnOldDrawing()
	{
		SketchData blank = new SketchData();
		blank.Decode("64");
		Assert.Equal(64, blank.size);
		Assert.Equal(0, Ink(blank));
		// The empty drawing: one empty run.
		Assert.Equal("64,4096,", blank.Encode());

		SketchData drawing = new SketchData();
		drawing.Decode("64");
		drawing.vals[0, 0] = true;
		drawing.vals[5, 0] = true;
		drawing.vals[6, 0] = true;
		drawing.vals[63, 63] = true;
		string code = drawing.Encode();
		Assert.Equal("64,0,1,4,2,4088,1,", code);

		SketchData copy = new SketchData();
		copy.Decode(code);
		Assert.Equal(4, Ink(copy));
		Assert.True(copy.vals[0, 0] && copy.vals[5, 0] && copy.vals[6, 0] && copy.vals[63, 63]);
		Assert.Equal(code, copy.Encode());

		// Decoding the empty drawing over an old one clears it, as does a code of the size alone.
		copy.Decode(blank.Encode());
		Assert.Equal(0, Ink(copy));
		copy.Decode(code);
		copy.Decode("64");
		Assert.Equal(0, Ink(copy));
	}

	[Fact]
	public void PadStampsBetweenSamplesErasesClearsAndSendsOnlyChanges()
	{
		Player player = ToTeams();
		Play(player, "3");
		string key = Flow.SettingToKey(GameType.Sketch, SketchFlow.SketchString.DrawingData);
		int sends = 0;
		Flow.OnRoomUpdated += keys => sends += keys.Contains(key) ? 1 : 0;
		WorldFingerCatcher pad = Object.FindObjectsOfType<WorldFingerCatcher>().Single(p => p.gameObject.activeInHierarchy);

		// One sample at 0.2 across, the next at 0.4 (screen y up, row 16 of 64).
		void Stroke(float from, float to)
		{
			Vector2 size = Scene.PadMax - Scene.PadMin;
			Vector2 a = Scene.PadMin + new Vector2(from * size.x, 0.25f * size.y);
			Vector2 b = Scene.PadMin + new Vector2(to * size.x, 0.25f * size.y);
			((IPointerDownHandler)pad).OnPointerDown(new PointerEventData(-1, a));
			((IDragHandler)pad).OnDrag(new PointerEventData(-1, b));
			((IPointerUpHandler)pad).OnPointerUp(new PointerEventData(-1, b));
			player.Wait(0.6f);
		}

		// The gap between the two samples is filled: cells 13 to 25 of the row, no more.
		Stroke(0.2f, 0.4f);
		SketchData sent = RoomSketch();
		Assert.Equal(13, Ink(sent));
		Assert.Equal(13, Ink(sent, (x, y) => y == 16 && x >= 13 && x <= 25));
		Assert.Equal(1, sends);

		// The same stroke changes nothing and sends nothing.
		Stroke(0.2f, 0.4f);
		Assert.Equal(1, sends);

		player.Press("erase");
		Stroke(0.2f, 0.3f);
		Assert.Equal(6, Ink(RoomSketch()));
		Assert.Equal(2, sends);

		// Clear sends the blank pad once; clearing a blank pad sends nothing; the tool is ink again.
		player.Press("clear");
		player.Wait(0.6f);
		Assert.Equal(0, Ink(RoomSketch()));
		Assert.Equal(3, sends);
		player.Press("clear");
		player.Wait(0.6f);
		Assert.Equal(3, sends);
		Stroke(0.2f, 0.4f);
		Assert.Equal(13, Ink(RoomSketch()));
		Assert.Empty(player.TakeExceptions());
	}

	[Fact]
	public void DrawersScoreWinsLessPassesBeyondTheFreeSkip()
	{
		Player player = ToTeams();
		player.Press("3");
		int bob = FlowController.PlayerNameToHash("Bob");
		Write(player, (GameType.Sketch, FlowController.SettingInt.Team, (int)SketchFlow.Team.Spectator, bob),
			(GameType.None, FlowController.SettingString.InGamePlayerName, "Ann", 0),
			(GameType.None, FlowController.SettingString.InGamePlayerName, "Bob", 1),
			(GameType.None, FlowController.SettingInt.InGamePlayerCount, 2, -10));

		int total = 0;
		// Wins less passes beyond one free skip, never below zero; flagged cards count for nothing.
		foreach ((string history, int expected) in new[] { ("", 0), ("aab", 2), ("abb", 0), ("abbbb", 0), ("aaabbc", 2), ("cc", 0) })
		{
			Write(player, (GameType.Sketch, SketchFlow.SketchString.History, history, -10));
			Flow.sketch.GetResults(out int score, out string names, out List<int> winners);
			player.Wait(0.1f);
			total += expected;
			Assert.Equal(expected, score);
			Assert.Contains("Ann", names);
			Assert.DoesNotContain("Bob", names);
			Assert.Equal(expected > 0 ? new List<int> { Ann } : new List<int>(), winners);
			Assert.Equal(total, Flow.GetProperty(GameType.Sketch, FlowController.SettingInt.TotalScore, 0, Ann));
			Assert.Equal(expected, Flow.GetProperty(GameType.Sketch, FlowController.SettingInt.LastestScore, 0, Ann));
		}
		Assert.Equal(0, Flow.GetProperty(GameType.Sketch, FlowController.SettingInt.TotalScore, 0, bob));
		Assert.Empty(player.TakeExceptions());
	}
}
