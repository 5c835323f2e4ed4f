/*
 * The tests drive the game through a scripted Player that presses buttons by label or number,
 * types into numbered fields, advances time with Wait and reads the text dump from Show. They also
 * check Photon and FlowController state directly. Start and TestSetup.Party rebuild the scene, and
 * only a Start with clear false keeps the saves, so a second Start can check what was persisted.
 * Write sets room properties the way another client would, then runs the game 0.2 seconds so
 * screens react. Every test ends by requiring TakeExceptions to be empty, so an exception raised
 * anywhere during the run fails it.
 */
using System.Collections.Generic;
using Photon.Pun;
using Photon.Realtime;
using UnityEngine;
using Object = UnityEngine.Object;
using Xunit;
using static TestSetup;

/// <summary>
/// The lobby, the parties, the dialogs, the menu, choosing a driver and waiting, driven from the
/// start with the host's commands.
/// </summary>
public class LobbyTests
{
	/// <summary>
	/// The half-second Wait runs the new scene before the first press, as TestSetup.Party does.
	/// </summary>
	static Player Start(bool clear = true)
	{
		if (clear)
		{
			TestSetup.ClearSaves();
		}
		Scene.Build();
		Player player = new Player();
		player.Wait(0.5f);
		return player;
	}

	[Fact]
	public void SplashShowsVersionMenuAndSoundPopupOnlyOnSplash()
	{
		Player player = Start();
		string screen = player.Show();
		Assert.Contains("Version 1.0.0", screen);
		Assert.Contains("[3] Menu", screen);
		// The sound popup is checked here and, after pressing online, checked as gone, so it
		// belongs to the splash alone.
		Assert.Contains("Sound is ON", screen);
		player.Press("online");
		Assert.DoesNotContain("Sound is ON", player.Show());
		Assert.Empty(player.TakeExceptions());
	}

	[Fact]
	public void OfflinePartyNeedsANameAndRemembersNameIconAndColour()
	{
		Player player = Start();
		player.Press("offline");
		// Next stays disabled until field 1 holds a name.
		Assert.Contains("Next (disabled)", player.Show());
		player.Press("next");
		Assert.Contains("Your name, icon and colour", player.Show());

		// Button 3 picks an icon and button 12 a colour; the restart below finds them as "[3] 1"
		// and "[12] 2", both selected.
		player.Press("3");
		player.Press("12");
		// The pressed colour button goes back to the pool and may come back as an icon: untinted.
		player.Press("back");
		player.Press("offline");
		foreach (IconListUi list in Object.FindObjectsOfType<IconListUi>())
		{
			foreach (OptionButtonUi button in list.GetComponentsInChildren<OptionButtonUi>())
			{
				// Symbols must be white in the icon list and tinted in every other list, whatever
				// buttons the pool handed out.
				Assert.Equal(list.name == "iconList", button.buttonUi.buttonSymbolUI.color.Equals(Color.white));
			}
		}
		player.Type("1", "Ann");
		player.Press("next");
		player.Wait(0.3f);
		Assert.Contains("== GameSelect ==", player.Show());
		// An offline party is a room named "Local", and its only player drives.
		Assert.Equal("Local", PhotonNetwork.CurrentRoom.Name);
		Assert.True(FlowController.instance.IsDriver());
		Perma(player, "Menu");
		PlayerIconUi badge = Object.FindObjectOfType<PlayerIconUi>();
		// The badge must use icons[1], the icon picked with button 3.
		Assert.Contains(badge.GetComponentsInChildren<UnityEngine.UI.Image>(), i => i.sprite == FlowController.instance.iconData.icons[1]);

		// Restarting without clearing saves must bring back the name, icon and colour.
		player = Start(clear: false);
		player.Press("offline");
		string screen = player.Show();
		Assert.Contains("<1> Ann", screen);
		Assert.Contains("[3] 1 | (selected)", screen);
		Assert.Contains("[12] 2 | (selected)", screen);
		Assert.Empty(player.TakeExceptions());
	}

	[Fact]
	public void OnlinePartyConnectsToThePickedRegionAndOffersTheLastPartyName()
	{
		Player player = TestSetup.Party(online: true, name: "Bob");
		Assert.Contains("== GameSelect ==", player.Show());
		Assert.Equal("Fun", PhotonNetwork.CurrentRoom.Name);
		// TestSetup.Join presses Europe, so the connection must be to the "eu" region.
		Assert.Equal("eu", PhotonNetwork.CloudRegion);
		Assert.True(FlowController.instance.IsDriver());

		Perma(player, "Menu");
		player.Press("leave");
		player.Wait(0.2f);
		Assert.Contains("Version 1.0.0", player.Show());
		// Leaving the party also disconnects from Photon and returns to the splash.
		Assert.False(PhotonNetwork.IsConnected);

		player.Press("online");
		// The picked region is remembered for the next online start.
		Assert.Contains("Europe | (selected)", player.Show());
		player.Press("next");
		player.Wait(0.2f);
		string screen = player.Show();
		Assert.Contains("Region Europe", screen);
		Assert.Contains("No parties yet", screen);
		player.Press("next");
		// After the empty party list, field 1 is prefilled with the last party name, "Fun".
		Assert.Contains("<1> Fun", player.Show());
		Assert.Empty(player.TakeExceptions());
	}

	[Fact]
	public void APartyLeftDuringAGameLeavesItsPlayersBehind()
	{
		Player player = TestSetup.Party();
		player.Press("1");
		player.Press("next");
		player.Wait(0.5f);
		player.Press("3");
		player.Press("next");
		Perma(player, "Menu");
		player.Press("leave");
		player.Wait(0.2f);
		// After leaving mid-game, a new online party as Cy must make Cy the driver, and the menu
		// must not list Ann from the old party.
		Join(player, true, "Cy", "Zoo");
		Assert.Contains("== GameSelect ==", player.Show());
		Assert.True(FlowController.instance.IsDriver());
		Perma(player, "Menu");
		Assert.DoesNotContain("Ann", player.Show());
		Assert.Empty(player.TakeExceptions());
	}

	[Fact]
	public void ThePartyListKeepsUnchangedPartiesAndDropsRemovedOnes()
	{
		Player player = Start();
		player.Press("online");
		player.Press("Europe");
		player.Press("next");
		player.Wait(0.5f);
		PartyListUi list = Object.FindObjectOfType<PartyListUi>();
		// Room list updates are deltas: the second update names only Jam, yet Fun must stay
		// listed.
		list.OnRoomListUpdate(new List<RoomInfo> { new RoomInfo { Name = "Fun" }, new RoomInfo { Name = "Jam" } });
		list.OnRoomListUpdate(new List<RoomInfo> { new RoomInfo { Name = "Jam", PlayerCount = 2 } });
		Assert.Contains("] Fun", player.Show());
		// Only an entry marked RemovedFromList drops a party; the "] Fun" match targets the button
		// label "[n] Fun".
		list.OnRoomListUpdate(new List<RoomInfo> { new RoomInfo { Name = "Fun", RemovedFromList = true } });
		string screen = player.Show();
		Assert.DoesNotContain("] Fun", screen);
		Assert.Contains("] Jam", screen);
		Assert.Empty(player.TakeExceptions());
	}

	[Fact]
	public void BackGoesWhereTheLobbySaysAndDisconnectsInTheLobby()
	{
		Player player = Start();
		player.Press("online");
		// Back from the region step returns straight to the splash.
		player.Press("back");
		Assert.Contains("Version 1.0.0", player.Show());

		player.Press("online");
		player.Press("next");
		player.Wait(0.2f);
		player.Press("next");
		// From the step after the party list, back returns to the list, including after a room was
		// requested from code.
		player.Press("back");
		Assert.Contains("Parties", player.Show());
		ScreenManager.instance.GetScreen<ScreenUI_Lobby>().RequestRoom("Fun");
		player.Press("back");
		Assert.Contains("Parties", player.Show());
		// Back from the party list itself disconnects.
		player.Press("back");
		player.Wait(0.2f);
		Assert.Contains("Version 1.0.0", player.Show());
		Assert.False(PhotonNetwork.IsConnected);

		player.Press("offline");
		player.Press("back");
		Assert.Contains("Version 1.0.0", player.Show());
		Assert.Empty(player.TakeExceptions());
	}

	[Fact]
	public void JoiningAMissingPartyShowsAnErrorThatDismissCloses()
	{
		Player player = Start();
		player.Press("online");
		player.Press("next");
		player.Wait(0.2f);
		// A request for a party that does not exist goes through name entry, and the join failure
		// opens the error dialog.
		ScreenManager.instance.GetScreen<ScreenUI_Lobby>().RequestRoom("Nope");
		player.Type("1", "Bob");
		player.Press("next");
		player.Wait(0.2f);
		string screen = player.Show();
		Assert.Contains("Error Occured", screen);
		Assert.Contains("Joining room failed", screen);
		player.Press("dismiss");
		Assert.DoesNotContain("Error Occured", player.Show());
		// Dismissing the error leaves the player outside any room.
		Assert.False(PhotonNetwork.InRoom);
		Assert.Empty(player.TakeExceptions());
	}

	[Fact]
	public void PendingDialogShowsTheTimeoutNoticeAfterTheTimeout()
	{
		Player player = Start();
		FlowController.instance.RequestDialog(true, false, "Joining...");
		player.Wait(0.2f);
		Assert.Contains("Joining...", player.Show());
		// The notice is absent 9.7 seconds after the request and present at 10.3, so the timeout
		// falls between them.
		player.Wait(9.5f);
		Assert.DoesNotContain("This is taking a while.", player.Show());
		player.Wait(0.6f);
		Assert.Contains("This is taking a while.", player.Show());
		// The pending dialog's disconnect closes it and returns to the splash.
		player.Press("disconnect");
		player.Wait(0.2f);
		string screen = player.Show();
		Assert.DoesNotContain("Joining...", screen);
		Assert.Contains("Version 1.0.0", screen);
		Assert.Empty(player.TakeExceptions());
	}

	[Fact]
	public void MenuTogglesAreRememberedAndExitReturnsToTheSameLobbyStep()
	{
		Player player = Start();
		player.Press("online");
		Perma(player, "Menu");
		// Before any change, the menu offers 60 frames.
		Assert.Contains("60 frames", player.Show());
		player.Press("frame");
		player.Press("sound");
		// The frame toggle sets the engine's target frame rate to 30, and the sound toggle mutes
		// the listener at once.
		Assert.Equal(30, Application.targetFrameRate);
		Assert.Equal(0f, AudioListener.volume);
		Perma(player, "Exit");
		string screen = player.Show();
		Assert.DoesNotContain("== Menu ==", screen);
		// Exit closes the menu and leaves the player on the region step where it was opened.
		Assert.Contains("Pick a region", screen);

		// Both toggles persist: the splash popup says sound is off, and the frame rate and volume
		// are restored before any press.
		player = Start(clear: false);
		Assert.Contains("Sound is OFF", player.Show());
		Assert.Equal(30, Application.targetFrameRate);
		Assert.Equal(0f, AudioListener.volume);
		Perma(player, "Menu");
		screen = player.Show();
		Assert.Contains("30 frames", screen);
		Assert.Contains("Sounds are off", screen);
		Assert.Empty(player.TakeExceptions());
	}

	[Fact]
	public void ADestroyedPlayerListBuildsNoMoreOnRoomUpdates()
	{
		Player player = TestSetup.Party(online: true, name: "Bob");
		Perma(player, "Menu");
		PlayerListBuilderUi list = Object.FindObjectOfType<PlayerListBuilderUi>();
		// A clone of the player list is made under the same parent and destroyed, so only the
		// original should react to room updates.
		Object.Destroy(Object.Instantiate(list.gameObject, list.transform.parent));
		int badges = Object.FindObjectsOfType<PlayerIconUi>().Length;
		// The flow write is a room update; the badge count must not grow, so the destroyed clone
		// builds no badges.
		Write(player, (GameType.None, FlowController.SettingInt.Flow, (int)FlowController.Flow.GameSelect, -10));
		Assert.Equal(badges, Object.FindObjectsOfType<PlayerIconUi>().Length);
		Assert.Empty(player.TakeExceptions());
	}

	[Fact]
	public void PassingLeadershipLetsThePartyPickADriver()
	{
		Player player = TestSetup.Party(online: true, name: "Bob");
		Perma(player, "Menu");
		string screen = player.Show();
		Assert.Contains("Region Europe", screen);
		Assert.Contains("In Party \"Fun\"", screen);
		Assert.Contains("Bob", screen);
		// Passing leadership sends the party to driver selection, where pressing a name makes that
		// player the driver.
		player.Press("leader");
		player.Wait(0.2f);
		Assert.Contains("== SelectDriver ==", player.Show());
		player.Press("Bob");
		player.Wait(0.2f);
		Assert.Contains("== GameSelect ==", player.Show());
		Assert.True(FlowController.instance.IsDriver());
		Assert.Empty(player.TakeExceptions());
	}

	[Fact]
	public void DriverChangesGameOrQuitsAGameFromTheMenu()
	{
		Player player = TestSetup.Party(online: true, name: "Bob");
		// Setting the flow to GamePrep with Verboten as the game moves the driver to the prep
		// menu.
		Write(player, (GameType.None, FlowController.SettingInt.Flow, (int)FlowController.Flow.GamePrep, -10),
			(GameType.None, FlowController.SettingInt.Game, (int)GameType.Verboten, -10));
		Assert.Contains("== PrepMenu ==", player.Show());
		Perma(player, "Menu");
		// Quit game is not offered before the game has started, but "game" returns to the game
		// list.
		Assert.DoesNotContain("Quit game", player.Show());
		player.Press("game");
		player.Wait(0.2f);
		Assert.Contains("== GameSelect ==", player.Show());

		// One in-game player, Bob at index 0, puts the driver inside a running Verboten game.
		Write(player, (GameType.None, FlowController.SettingInt.Flow, (int)FlowController.Flow.Game, -10),
			(GameType.None, FlowController.SettingInt.Game, (int)GameType.Verboten, -10),
			(GameType.None, FlowController.SettingInt.InGamePlayerCount, 1, -10), (GameType.None, FlowController.SettingString.InGamePlayerName, "Bob", 0));
		Perma(player, "Menu");
		string screen = player.Show();
		Assert.DoesNotContain("Leave party", screen);
		Assert.DoesNotContain("Change game", screen);
		// During a game the menu hides Leave party and Change game; quitting returns to prep.
		player.Press("quit");
		player.Wait(0.2f);
		Assert.Contains("== PrepMenu ==", player.Show());
		// The default of -1 makes sure quitting wrote these zeros and did not merely leave the
		// keys unset.
		Assert.Equal(0, FlowController.instance.GetProperty(GameType.None, FlowController.SettingInt.InGamePlayerCount, -1, -10));
		Assert.Equal(0, FlowController.instance.GetProperty(GameType.Verboten, GameFlow.GameInt.Started, -1, -10));
		Assert.Empty(player.TakeExceptions());
	}

	[Fact]
	public void PlayersWhoAreNotDrivingOrNotInTheGameWait()
	{
		Player player = TestSetup.Party(online: true, name: "Bob");
		// Naming Zed as driver turns Bob into a waiting player on the game list.
		Write(player, (GameType.None, FlowController.SettingString.DriverName, "Zed", -10));
		Assert.Contains("Zed is picking a game to play", player.Show());
		Write(player, (GameType.None, FlowController.SettingInt.Flow, (int)FlowController.Flow.GamePrep, -10),
			(GameType.None, FlowController.SettingInt.Game, (int)GameType.Verboten, -10));
		string screen = player.Show();
		Assert.Contains("== Waiting ==", screen);
		Assert.Contains("Zed is setting up Verboten", screen);
		Assert.Contains("In Party \"Fun\"", screen);

		// Zed alone is listed in the game, so Bob, who is outside it, waits with the in-game
		// notice.
		Write(player, (GameType.None, FlowController.SettingInt.InGamePlayerCount, 1, -10),
			(GameType.None, FlowController.SettingString.InGamePlayerName, "Zed", 0), (GameType.None, FlowController.SettingInt.Flow, (int)FlowController.Flow.Game, -10));
		screen = player.Show();
		Assert.Contains("== Waiting ==", screen);
		Assert.Contains("in the middle of Verboten", screen);
		Assert.Empty(player.TakeExceptions());
	}
}
