using Xunit;

/// <summary>
/// The start: the scene the host builds, driven with the host's commands.
/// </summary>
public class StartTests
{
	[Fact]
	public void OfflineStartCreatesTheLocalPartyAndShowsTheGameList()
	{
		TestSetup.ClearSaves();
		Scene.Build();
		Player player = new Player();
		player.Wait(0.5f);
		Assert.Contains("Version 1.0.0", player.Show());

		player.Press("offline");
		player.Type("1", "Ann");
		player.Press("next");
		player.Wait(0.5f);

		string screen = player.Show();
		Assert.Contains("== GameSelect ==", screen);
		Assert.Equal("Local", Photon.Pun.PhotonNetwork.CurrentRoom.Name);
		Assert.Empty(player.TakeExceptions());
	}
}
