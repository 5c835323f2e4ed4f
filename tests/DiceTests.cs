using System;
using System.Collections.Generic;
using Xunit;
using static DiceFlow;
using static FlowController;
using static TestSetup;

/// <summary>
/// The Dice game, online, with Ann on this client. The stand-in has one client, so Bob is present
/// through the room keys his client's FlowController and DiceFlow would write; to Ann's client he
/// is offline.
/// </summary>
public class DiceTests
{
	static readonly int Ann = PlayerNameToHash("Ann"), Bob = PlayerNameToHash("Bob");

	static (GameType, Enum, object, int) D(Enum key, object value, int index = -10) => (GameType.Dice, key, value, index);
	static (GameType, Enum, object, int) N(Enum key, object value, int index = -10) => (GameType.None, key, value, index);

	/// <summary>The keys the driver's DiceFlow.Prep and FlowController.StartGame write.</summary>
	static void Start(Player player, int startIndex, int dice, params string[] names)
	{
		var keys = new List<(GameType, Enum, object, int)> { N(SettingInt.Flow, (int)Flow.Game), N(SettingInt.Game, (int)GameType.Dice),
			N(SettingInt.InGamePlayerCount, names.Length), D(DiceInt.StartPlayerIndex, startIndex), D(DiceInt.DieAmount, dice),
			D(GameFlow.GameInt.Round, 0), D(GameFlow.GameInt.Step, 0), D(GameFlow.GameInt.Started, 1) };
		for (int i = 0; i < names.Length; i++)
		{
			keys.Add(N(SettingString.InGamePlayerName, names[i], i));
			keys.Add(D(DiceInt.DieAmount, dice, PlayerNameToHash(names[i])));
		}
		Write(player, keys.ToArray());
	}

	/// <summary>Bob's DiceFlow.OnPlayerRoll: his dice, his roll flag, the next step.</summary>
	static void BobRolls(Player player, int step, params int[] dice)
	{
		var keys = new (GameType, Enum, object, int)[dice.Length + 2];
		for (int i = 0; i < dice.Length; i++)
		{
			keys[i] = D(DiceInt.DieValue, dice[i], Bob * 100 + i);
		}
		keys[dice.Length] = D(DiceInt.PlayerRolled, 1, Bob);
		keys[dice.Length + 1] = D(GameFlow.GameInt.Step, step);
		Write(player, keys);
	}

	/// <summary>Ann rolls, the engine's random seeded so her dice are known.</summary>
	static void Roll(Player player, int seed, string button = "roll")
	{
		UnityEngine.Random.InitState(seed);
		player.Press(button);
	}

	[Fact]
	public void TwoPlayersPlayUntilOneHasDiceLeft()
	{
		Player player = TestSetup.Party(online: true);
		Assert.Contains("Dice | Roll in secret", player.Show());
		player.Press("3");
		Assert.Contains("2 Player minimum (disabled)", player.Show());

		// Ann passes the lead; Bob's client takes it, picks Dice and starts with 2 dice each.
		player.Press("menu");
		player.Press("menu");
		player.Press("leader");
		Write(player, N(SettingString.DriverName, "Bob"), N(SettingInt.Flow, (int)Flow.GameSelect), N(SettingInt.Game, (int)GameType.None));
		Assert.Contains("== Waiting ==", player.Show());
		Start(player, 0, 2, "Bob", "Ann");

		// Ann's dice show to her (seed 0 gives 5, 5), Bob's are hidden.
		Roll(player, 0);
		BobRolls(player, 2, 3, 1);
		string screen = player.Show();
		Assert.Contains("You | Total: 0 | Round: 0 | 5 | 5", screen);
		Assert.Contains("Bob | Total: 0 | Round: 0 | ? | ?", screen);
		Assert.DoesNotContain("Force", screen);

		// Bob opens with two 3s; Ann may only raise, or call liar: his 3 and wild 1 meet it.
		Write(player, D(DiceInt.WagerValue, 2, Bob), D(DiceInt.WagerDieValue, 3, Bob), D(GameFlow.GameInt.Step, 1));
		screen = player.Show();
		Assert.Contains("[3] - (disabled)", screen);
		Assert.Contains("[5] - (disabled)", screen);
		Assert.Contains("[6] Raise (disabled)", screen);
		player.Press("4");
		Assert.Contains("[6] Raise\n", player.Show());
		player.Press("accuse");
		player.Wait(1.5f);
		screen = player.Show();
		Assert.Contains("Bob | Total: 0 | Round: 0 | 3 | 1", screen);
		Assert.Contains("The wager was met!\n  You lose a die for falsely accusing Bob.", screen);
		player.Press("continue");
		Assert.Contains("Round 4: 3 dice left", player.Show());

		// Ann opens this time: at most 3 (the dice left) of a face up to 6.
		Roll(player, 0);
		BobRolls(player, 2, 4, 5);
		player.Press("1");
		player.Press("1");
		for (int i = 2; i < 6; i++)
		{
			player.Press("3");
		}
		screen = player.Show();
		Assert.DoesNotContain("Accuse", screen);
		Assert.Contains("3\n  [1] + (disabled)", screen);
		Assert.Contains("6\n  [3] + (disabled)", screen);
		player.Press("submit");

		// Bob calls liar: no sixes or ones among 5, 4, 5, so Ann loses her last die.
		Write(player, D(DiceInt.AccuseIndex, Bob, 0), D(DiceInt.AccuseIndex, Ann, 1), D(GameFlow.GameInt.Round, 5), D(GameFlow.GameInt.Step, 0));
		player.Wait(1.5f);
		Assert.Contains("Bob calls LIAR on...", player.Show());
		Assert.Contains("The wager was a bluff!\n  You lose a die for getting caught in a lie.", player.Show());
		player.Press("continue");
		Assert.Equal(0, instance.dice.GetDieCount(Ann));

		// Bob's DiceFlow ends the game.
		Write(player, D(GameFlow.GameInt.Started, 0), N(SettingInt.Flow, (int)Flow.Results), N(SettingInt.Game, (int)GameType.Dice));
		Assert.Contains("Bob wins, with all 2 dice remaining.", player.Show());
		Assert.Equal(1, instance.GetProperty(GameType.Dice, SettingInt.TotalScore, 0, Bob));
		Assert.Empty(player.TakeExceptions());
	}

	[Fact]
	public void AfterAKnockOutTheNextCycleOpensWithThePlayerAfterTheOpenerWhoHasDice()
	{
		// Ann leads; Bob and Cat are gone. One die each, and Cat, the last, opens.
		Player player = TestSetup.Party(online: true);
		Start(player, 2, 1, "Ann", "Bob", "Cat");
		Roll(player, 0);
		Roll(player, 0, "Force Roll");
		Roll(player, 0, "Force Roll");
		// Cat's forced opening, one 2, is a bluff among three 5s: she is out.
		player.Press("Force Wager");
		player.Press("accuse");
		player.Wait(1.5f);
		player.Press("Continue for them");

		// The player after Cat is Ann, who has dice: she opens.
		Roll(player, 0);
		Roll(player, 0, "Force Roll");
		string screen = player.Show();
		Assert.Contains("Cat | Total: 0 | Round: 0 | Out of dice", screen);
		Assert.Contains("Your Opening Wager", screen);
		Assert.DoesNotContain("Force Wager", screen);
		Assert.Empty(player.TakeExceptions());
	}

	[Fact]
	public void TheDriverForcesRollWagerAndLossForAnOfflinePlayer()
	{
		// Ann leads; Bob was in the party at the start and is gone. Bob is second, and the start
		// index 1 gives him the first wager.
		Player player = TestSetup.Party(online: true);
		Start(player, 1, 2, "Ann", "Bob");
		Assert.Contains("[1] Force Roll", player.Show());
		Roll(player, 0);
		Roll(player, 0, "Force Roll");
		Assert.DoesNotContain("Force Roll", player.Show());

		// Bob's forced opening is one 2; no 2 or 1 among 5, 5 and 5, 5: a bluff.
		player.Press("Force Wager");
		string screen = player.Show();
		Assert.Contains("Last wager\n  Bob | Total: 0 | Round: 0\n  1\n  2", screen);
		Assert.DoesNotContain("Force Wager", screen);
		player.Press("accuse");
		player.Wait(1.5f);
		Assert.Contains("Bob loses a die", player.Show());
		player.Press("Continue for them");
		Assert.Equal(1, instance.dice.GetDieCount(Bob));

		// Ann opens; Bob's forced raise is one more of the same face: two 2s, met by Ann's 2
		// and wild 1 (Bob has a 5).
		Roll(player, 1);
		Roll(player, 0, "Force Roll");
		player.Press("submit");
		player.Press("Force Wager");
		Assert.Contains("Last wager\n  Bob | Total: 0 | Round: 0\n  2\n  2", player.Show());
		player.Press("accuse");
		player.Wait(1.5f);
		screen = player.Show();
		Assert.Contains("You lose a die", screen);
		Assert.DoesNotContain("Continue for them", screen);
		player.Press("continue");

		// Bob opens again, bluffs and loses his last die: Ann wins and the scores are kept.
		Roll(player, 0);
		Roll(player, 0, "Force Roll");
		player.Press("Force Wager");
		player.Press("accuse");
		player.Wait(1.5f);
		player.Press("Continue for them");
		Assert.Contains("Ann wins, with 1 dice remaining.", player.Show());
		Assert.Equal(1, instance.GetProperty(GameType.Dice, SettingInt.TotalScore, 0, Ann));
		Assert.Equal(1, instance.GetProperty(GameType.Dice, SettingInt.PlayerWinner, 0, Ann));
		Assert.Empty(player.TakeExceptions());
	}
}
