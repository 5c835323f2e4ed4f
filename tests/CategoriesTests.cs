using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;
using static TestSetup;

/// <summary>
/// The Categories game: prep, countdown, the twelve entries, the review of each category and the
/// results, driven with the host's commands.
/// </summary>
public class CategoriesTests
{
	/// <summary>Starts the party (offline, or online as its driver) as Ann and starts Categories with
	/// a 20 second timer and the seed given (seed 5, round 1 draws the letter R).</summary>
	static Player Start(bool online, string seed = "5")
	{
		Player player = TestSetup.Party(online);
		player.Press("2");
		player.Type("1", "20");
		player.Type("3", seed);
		player.Press("next");
		return player;
	}

	/// <summary>The number of the input field that has the focus.</summary>
	static int Focused(Player player)
	{
		return int.Parse(Regex.Match(player.Show(), @"<(\d+)>[^\n<]*_\r?\n").Groups[1].Value);
	}

	static string[] FlagLines()
	{
		string file = Environment.GetEnvironmentVariable("CARD_SERVER_FLAGS");
		return File.Exists(file) ? File.ReadAllLines(file) : new string[0];
	}

	[Fact]
	public void PlaysAGameFromTheLetterToTheResults()
	{
		Player player = Start(false);
		string screen = WaitFor(player, "== CategoryGame ==");
		Assert.Contains("\"R\"", screen);
		Assert.Contains("12 | ", screen);
		Assert.Equal(1, Focused(player));

		// Tab and Shift-Tab move between the entries, also after a click into one.
		player.Key(KeyCode.Tab);
		Assert.Equal(2, Focused(player));
		player.Type("1", "razor And  rug");
		player.Key(KeyCode.Tab);
		Assert.Equal(2, Focused(player));
		player.Key(KeyCode.LeftShift, KeyCode.Tab);
		player.Key(KeyCode.LeftShift, KeyCode.Tab);
		Assert.Equal(12, Focused(player));
		player.Type("4", "golf");

		// My answer split into words: those starting with the letter count unless toggled off.
		screen = WaitFor(player, "Category 1 of 12");
		Assert.Contains("You | Total: 0 | Round: 0 | [1] razor | And | [2] rug", screen);
		Assert.Contains("[3] Add 2 Points", screen);
		player.Press("rug");
		player.Press("Add 1 Point");

		// The empty answer; flag and warning post the category under review.
		screen = player.Show();
		Assert.Contains("You | Total: 1 | Round: 1 | ---", screen);
		Assert.Contains("2. Weather words", screen);
		int id = FlowController.instance.categories.GetCategoryData(1).id;
		int flags = FlagLines().Length;
		player.Press("flag");
		player.Press("warning");
		Assert.Contains("Card flagged!", player.Show());
		Assert.Equal(new[] { $"categories\t{id}\t1", $"categories\t{id}\t2" },
			FlagLines().Skip(flags).Select(l => string.Join("\t", l.Split('\t').Take(3))));
		player.Press("Add 0 Points");
		player.Press("Add 0 Points");

		// A word not starting with the letter is only shown.
		screen = player.Show();
		Assert.Contains("4. Sports", screen);
		Assert.Contains("Round: 1 | golf", screen);
		for (int i = 4; i <= 12; i++)
		{
			player.Press("Add 0 Points");
		}

		screen = WaitFor(player, "== Results ==");
		Assert.Contains("best score of 1 point!", screen);
		// The winner and the scores are recorded: the menu's player list shows them.
		player.Press("menu");
		Assert.Contains("Ann | Total: 1 | Round: 1 | (winner)", player.Show());
		Assert.Empty(player.TakeExceptions());
	}

	[Fact]
	public void ASecondGameScoresAfresh()
	{
		Player player = Start(false);
		WaitFor(player, "== CategoryGame ==");
		player.Type("1", "rug");
		WaitFor(player, "Category 1 of 12");
		player.Press("Add 1 Point");
		for (int i = 2; i <= 12; i++)
		{
			player.Press("Add 0 Points");
		}
		WaitFor(player, "best score of 1 point!");

		player.Press("next");
		player.Press("next");
		WaitFor(player, "Category 1 of 12");
		for (int i = 1; i <= 12; i++)
		{
			player.Press("Add 0 Points");
		}
		WaitFor(player, "No scores recorded this round.");
		Assert.Empty(player.TakeExceptions());
	}

	[Fact]
	public void TheSeedAndRoundPickTheLetterAndTheCategories()
	{
		Player player = TestSetup.Party();
		player.Press("2");
		CategoriesFlow flow = FlowController.instance.categories;
		Assert.Equal("abcdefghijklmnoprstw", flow.allLetterString);

		string[] Play(int round, int seed, out string letter)
		{
			flow.Prep(20, round, seed);
			player.Wait(0.2f);
			letter = flow.GetSelectedCharacter();
			return Enumerable.Range(0, CategoriesFlow.CategoriesPerRound).Select(i => flow.GetCategoryData(i).category).ToArray();
		}
		// Round 0 and seed 4 are what the prep screen shows as Round # 1 and Randomizer # 5.
		string[] first = Play(0, 4, out string letter);
		Assert.Equal("r", letter);
		string[] next = Play(1, 4, out _);
		Assert.Empty(first.Intersect(next));
		Assert.Equal(first, Play(0, 4, out string again));
		Assert.Equal(letter, again);
		Assert.Empty(player.TakeExceptions());
	}

	[Fact]
	public void ReviewWaitsOnEveryPlayerAndTheDriverSkipsOfflineOnes()
	{
		Player player = Start(true);
		WaitFor(player, "== CategoryGame ==");

		// Bob and Cy joined the game and wrote their answers under their own keys, then went
		// offline; their clients write their results steps below.
		FlowController controller = FlowController.instance;
		int bob = FlowController.PlayerNameToHash("Bob"), cy = FlowController.PlayerNameToHash("Cy");
		string[] names = { "Ann", "Bob", "Cy" };
		for (int p = 0; p < names.Length; p++)
		{
			controller.QueueProperty(GameType.None, FlowController.SettingString.InGamePlayerName, names[p], p);
		}
		controller.QueueProperty(GameType.None, FlowController.SettingInt.InGamePlayerCount, names.Length);
		for (int i = 0; i < CategoriesFlow.CategoriesPerRound; i++)
		{
			controller.QueueProperty(GameType.Categories, CategoriesFlow.CategoriesString.CategoryEntry, "bob says " + i, unchecked(bob * 1000 + i));
		}
		player.Type("1", "rope");

		string screen = WaitFor(player, "Category 1 of 12");
		Assert.Contains("[1] rope", screen);
		Assert.Contains("bob says 0", screen);
		player.Press("Add 1 Point");
		Assert.Contains("Waiting on 2 players (disabled)", player.Show());
		controller.QueueProperty(GameType.Categories, CategoriesFlow.CategoriesInt.PlayerResultsStep, 1, cy);
		player.Wait(0.2f);
		Assert.Contains("Waiting for Bob (disabled)", player.Show());
		player.Wait(1f);
		player.Press("skip");

		// Both are back and submit the next one: the step advances when I submit.
		screen = player.Show();
		Assert.Contains("Category 2 of 12", screen);
		Assert.Contains("bob says 1", screen);
		Assert.DoesNotContain("Skip", screen);
		controller.QueueProperty(GameType.Categories, CategoriesFlow.CategoriesInt.PlayerResultsStep, 2, bob);
		controller.QueueProperty(GameType.Categories, CategoriesFlow.CategoriesInt.PlayerResultsStep, 2, cy);
		player.Press("Add 0 Points");
		Assert.Contains("Category 3 of 12", player.Show());
		Assert.Empty(player.TakeExceptions());
	}

	[Fact]
	public void AStoppedServiceShowsTheErrorDialog()
	{
		string url = Environment.GetEnvironmentVariable("CARD_SERVER_URL");
		try
		{
			Environment.SetEnvironmentVariable("CARD_SERVER_URL", "http://127.0.0.1:1");
			Player player = Start(false);
			player.Wait(0.5f);
			string screen = player.Show();
			Assert.Contains("Unable to download categories!", screen);
			Assert.Contains("== PrepMenu ==", screen);
			Assert.Empty(player.TakeExceptions());
		}
		finally
		{
			Environment.SetEnvironmentVariable("CARD_SERVER_URL", url);
		}
	}
}
