using System;
using System.IO;
using System.Runtime.CompilerServices;
using Photon.Pun;
using Xunit;
using Hashtable = ExitGames.Client.Photon.Hashtable;

// The engine and Photon stand-ins keep their world in static state: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Before any test: saves go to a temporary folder, and the card server runs on a free port.
/// </summary>
static class TestSetup
{
	public static CardServer cardServer;

	[ModuleInitializer]
	internal static void Init()
	{
		Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", Path.Combine(Path.GetTempPath(), "game-tests-" + Environment.ProcessId));
		Environment.SetEnvironmentVariable("CARD_SERVER_FLAGS", Path.Combine(Path.GetTempPath(), "game-tests-flags-" + Environment.ProcessId + ".txt"));
		cardServer = CardServer.Start(0);
		Environment.SetEnvironmentVariable("CARD_SERVER_URL", cardServer.Url);
	}

	/// <summary>
	/// Deletes every save and setting, as on a first start.
	/// </summary>
	public static void ClearSaves()
	{
		string path = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
		if (Directory.Exists(path))
		{
			Directory.Delete(path, true);
		}
	}

	/// <summary>A new party on the game list, the player named as given: offline ("Local") or
	/// online (region Europe, party "Fun").</summary>
	public static Player Party(bool online = false, string name = "Ann")
	{
		ClearSaves();
		Scene.Build();
		Player player = new Player();
		player.Wait(0.5f);
		Join(player, online, name, "Fun");
		return player;
	}

	/// <summary>From the splash to the game list: offline, or online in region Europe and the party
	/// named.</summary>
	public static void Join(Player player, bool online, string name, string party)
	{
		if (online)
		{
			player.Press("online");
			player.Press("Europe");
			player.Press("next");
			player.Wait(0.5f);
			player.Press("next");
			player.Type("1", party);
			player.Press("next");
		}
		else
		{
			player.Press("offline");
		}
		player.Type("1", name);
		player.Press("next");
		player.Wait(0.5f);
	}

	/// <summary>Presses the perma overlay's menu or exit button (a screen may have its own "menu").</summary>
	public static void Perma(Player player, string name)
	{
		string screen = player.Show();
		screen = screen.Substring(screen.IndexOf("== Perma =="));
		player.Press(System.Text.RegularExpressions.Regex.Match(screen, @"\[(\d+)\] " + name).Groups[1].Value);
	}

	/// <summary>Lets the game run until the screen shows the text, at most the given time.</summary>
	public static string WaitFor(Player player, string text, float seconds = 40f)
	{
		for (float t = 0; t < seconds && !player.Show().Contains(text); t += 0.5f)
		{
			player.Wait(0.5f);
		}
		string screen = player.Show();
		Assert.Contains(text, screen);
		return screen;
	}

	/// <summary>Writes room keys as another client's FlowController or game flow would.</summary>
	public static void Write(Player player, params (GameType game, Enum key, object value, int index)[] keys)
	{
		Hashtable table = new Hashtable();
		foreach (var (game, key, value, index) in keys)
		{
			table[FlowController.instance.SettingToKey(game, key, index)] = value;
		}
		PhotonNetwork.CurrentRoom.SetCustomProperties(table);
		player.Wait(0.2f);
	}
}
