/*
 * Drives the PUN connection, lobby and room lifecycle and turns it into plain C# events (login
 * step, dialog, player list, player name, room properties) for other code to listen to. Public
 * calls such as Connect, CreateRoom and JoinRoom only start Photon operations; their results come
 * back through the overridden callbacks, which move the login step and show or hide the dialog.
 * The player array is a cache that is reloaded from PhotonNetwork.PlayerList whenever membership,
 * names or player properties change. Room properties live on the current room while in one and in
 * a local table otherwise, and every read and write picks the store by inRoom. Init is expected
 * first so offline mode is set and Disconnected is published.
 */
using ExitGames.Client.Photon;
using System;
using System.Collections.Generic;
using UnityEngine;
using Photon.Pun;
using Photon.Realtime;
using Player = Photon.Realtime.Player;

public class PhotonManager : MonoBehaviourPunCallbacks
{
	//=============================================================================
	// Constants/Static
	//=============================================================================



	public enum Login
	{
		Disconnected,
		Connected,
		InLobby,
		InRoomBegin,
		InRoom
	}



	//=============================================================================
	// Personal Members
	//=============================================================================

	private static PhotonManager _instance;

	/// <summary>
	/// Cached player list, null until RefreshPlayerList first runs from Init, a name change or a
	/// callback.
	/// </summary>
	private Player[] _players;

	/// <summary>
	/// Property store used whenever inRoom is false; GetAllRoomKeys and GetRoomProperty read it in
	/// that case.
	/// </summary>
	private Hashtable _localProperties = new Hashtable();



	//=============================================================================
	// Accessors
	//=============================================================================

	public static PhotonManager instance
	{
		// Lazy lookup cached after the first hit; if no PhotonManager exists in the scene,
		// FindObjectOfType returns null and so does this accessor, and the search repeats on the
		// next call.
		get
		{
			if (_instance == null)
			{
				_instance = FindObjectOfType(typeof(PhotonManager)) as PhotonManager;
			}

			return _instance;
		}
	}

	public Player[] players
	{
		get { return _players; }
	}

	public bool inLobby
	{
		get { return PhotonNetwork.InLobby; }
	}

	public bool inRoom
	{
		get { return PhotonNetwork.InRoom; }
	}

	public string roomName
	{
		get
		{
			// Outside a room the placeholder "None" is returned, not null.
			string name = "None";
			if (inRoom)
			{
				name = PhotonNetwork.CurrentRoom.Name;
			}

			return name;
		}
	}

	public string playerName
	{
		get { return PhotonNetwork.NickName; }
	}

	public bool isOfflineMode
	{
		get { return PhotonNetwork.OfflineMode; }
	}

	public int actorNumber
	{
		get { return PhotonNetwork.LocalPlayer.ActorNumber; }
	}

	public string region
	{
		get { return PhotonNetwork.CloudRegion; }
	}

	public int serverTime
	{
		// PhotonNetwork.Time is in seconds as a double; it is cast to float and floored, so 12.9
		// gives 12.
		get { return Mathf.FloorToInt((float)PhotonNetwork.Time); }
	}



	//=============================================================================
	// Main
	//=============================================================================

	public void Init()
	{
		// Offline mode lets PhotonNetwork calls run with no server, so the game works before any
		// Connect.
		PhotonNetwork.OfflineMode = true;
		RefreshPlayerList();

		OnLoginStep(Login.Disconnected);
	}

	public void Connect(string regionToken)
	{
		OnDialog(true, false, "Connecting...");

		// Offline mode has to be switched off before an online connect can start.
		if (PhotonNetwork.OfflineMode)
		{
			PhotonNetwork.OfflineMode = false;
		}

		// Connect
		if (!PhotonNetwork.IsConnected)
		{
			PhotonNetwork.GameVersion = Application.version;

			// An empty token uses the configured server settings; otherwise the realtime AppId is
			// applied before connecting to the named region.
			if (string.IsNullOrEmpty(regionToken))
			{
				PhotonNetwork.ConnectUsingSettings();
			}
			else
			{
				PhotonNetwork.NetworkingClient.AppId = PhotonNetwork.PhotonServerSettings.AppSettings.AppIdRealtime;
				PhotonNetwork.ConnectToRegion(regionToken);
			}
		}
		// If somehow connected
		else
		{
			// Already connected, so the master callback is run by hand to continue into the lobby.
			OnConnectedToMaster();
		}
	}

	public void ConnectOffline()
	{
		OnDialog(true, false, "Connecting...");

		// Turning on offline mode makes PUN raise OnConnectedToMaster itself; when it is already
		// on, that callback is invoked directly.
		if (!PhotonNetwork.OfflineMode)
		{
			PhotonNetwork.OfflineMode = true;
		}
		else
		{
			OnConnectedToMaster();
		}
	}

	public void CreateRoom(string playerName, string roomName)
	{
		OnDialog(true, false, "Creating party...");

		if (PhotonNetwork.InLobby)
		{
			PhotonNetwork.LeaveLobby();
		}

		// The nickname is set before the create request so the player enters the room under it.
		SetPlayerName(playerName);

		PhotonNetwork.CreateRoom(roomName);
	}

	public void JoinRoom(string playerName, string roomName)
	{
		OnDialog(true, false, "Joining party...");

		if (PhotonNetwork.InLobby)
		{
			PhotonNetwork.LeaveLobby();
		}

		SetPlayerName(playerName);

		PhotonNetwork.JoinRoom(roomName);
	}

	public void SetPlayerName(string playerName)
	{
		PhotonNetwork.NickName = playerName;
		OnPlayerNameUpdated(playerName);

		RefreshPlayerList();
	}

	public void Disconnect()
	{
		OnDialog(true, false, "Disconnecting...");

		PhotonNetwork.Disconnect();
	}

	public override void OnConnectedToMaster()
	{
		OnLoginStep(Login.Connected);
		OnDialog(false, false, string.Empty);

		// Offline, the flow stops at Connected with no lobby; online, the dialog reopens while the
		// lobby join runs.
		if (!isOfflineMode)
		{
			OnDialog(true, false, "Joining...");
			PhotonNetwork.JoinLobby();
		}
	}

	public override void OnJoinedLobby()
	{
		OnLoginStep(Login.InLobby);
		OnDialog(false, false, string.Empty);
	}

	public override void OnDisconnected(DisconnectCause cause)
	{
		RefreshPlayerList();

		OnLoginStep(Login.Disconnected);
		OnDialog(false, false, string.Empty);

		// A None or DisconnectByClientLogic cause closes quietly; any other cause is shown as an
		// error dialog with the enum name.
		switch (cause)
		{
			case DisconnectCause.None:
				break;

			// Dev note: Accidentally connecting to two rooms at once causes game to disconnect.  Catching error here as hotfix.
			case DisconnectCause.DisconnectByClientLogic:
				break;

			default:
				OnDialog(true, true, cause.ToString());
				break;
		}
	}

	public override void OnCreatedRoom()
	{
		// PUN follows OnCreatedRoom with OnJoinedRoom for the creator, so InRoom is published
		// again there.
		OnLoginStep(Login.InRoom);
		OnDialog(false, false, string.Empty);

		RefreshPlayerList();
	}

	public override void OnJoinedRoom()
	{
		RefreshPlayerList();

		//Check for name duplicates
		List<string> existingNames = new List<string>();

		// The first player with a name keeps it; only when the local player is a later duplicate
		// does it get "1" added, e.g. two "Ann" entries with the local player second become "Ann"
		// and "Ann1".
		for (int i = 0; i < _players.Length; i++)
		{
			string entryName = _players[i].NickName;
			if (!existingNames.Contains(entryName))
			{
				existingNames.Add(entryName);
			}
			else
			{
				if (_players[i].ActorNumber == actorNumber)
				{
					SetPlayerName(entryName + "1");
				}
			}
		}

		OnLoginStep(Login.InRoom);
		OnDialog(false, false, string.Empty);

		// Sends the room's full property set so listeners catch up on state written before this
		// join.
		OnRoomPropertiesUpdated(PhotonNetwork.CurrentRoom.CustomProperties);
	}

	public override void OnCreateRoomFailed(short returnCode, string message)
	{
		OnDialog(true, true, "Create room failed: " + message);
	}

	public override void OnJoinRoomFailed(short returnCode, string message)
	{
		OnDialog(true, true, "Joining room failed: " + message);
	}

	public override void OnPlayerLeftRoom(Player otherPlayer)
	{
		RefreshPlayerList();
	}

	public override void OnPlayerEnteredRoom(Player newPlayer)
	{
		RefreshPlayerList();
	}

	private void RefreshPlayerList()
	{
		_players = PhotonNetwork.PlayerList;
		OnPlayersChanged();
	}

	public override void OnRoomPropertiesUpdate(Hashtable propertiesThatChanged)
	{
		OnRoomPropertiesUpdated(propertiesThatChanged);
	}

	public override void OnPlayerPropertiesUpdate(Player targetPlayer, Hashtable changedProps)
	{
		// In a room, a player property change only reloads the player list; outside a room the
		// changed values are forwarded as a room-property update.
		if (inRoom)
		{
			RefreshPlayerList();
		}
		else
		{
			OnRoomPropertiesUpdated(changedProps);
		}
	}



	/// <summary>
	/// Null or empty tables are ignored. In a room the values go to the server and listeners hear
	/// them back through OnRoomPropertiesUpdate; outside, they are merged locally and raised at
	/// once.
	/// </summary>
	public void UpdateRoomProperties(Hashtable propertiesThatChanged)
	{
		if (propertiesThatChanged != null && propertiesThatChanged.Count > 0)
		{
			if (inRoom)
			{
				PhotonNetwork.CurrentRoom.SetCustomProperties(propertiesThatChanged);
			}
			else
			{
				_localProperties.Merge(propertiesThatChanged);
				OnRoomPropertiesUpdated(propertiesThatChanged);
			}
		}
	}

	public List<string> GetAllRoomKeys()
	{
		List<string> keys = new List<string>();

		if (inRoom)
		{
			// Each key is cast to string by the foreach, so a non-string key throws
			// InvalidCastException.
			foreach (string key in PhotonNetwork.CurrentRoom.CustomProperties.Keys)
			{
				keys.Add(key);
			}
		}
		else
		{
			foreach (string key in _localProperties.Keys)
			{
				keys.Add(key);
			}
		}

		return keys;
	}

	/// <summary>
	/// Returns null for a missing key in whichever store is active.
	/// </summary>
	private object GetRoomProperty(string key)
	{
		object result = null;

		if (inRoom)
		{
			if (!PhotonNetwork.CurrentRoom.CustomProperties.TryGetValue(key, out result))
			{
				result = null;
			}
		}
		else
		{
			if (!_localProperties.TryGetValue(key, out result))
			{
				result = null;
			}
		}

		return result;
	}

	/// <summary>
	/// True only when the stored value is of type T: a boxed int 5 read as int gives true and 5,
	/// read as float gives false and 0; a missing key gives false and default(T).
	/// </summary>
	public bool GetRoomProperty<T>(string key, out T ret)
	{
		var value = GetRoomProperty(key);
		var got  = false;
		ret = default(T);
		if (value is T)
		{
			ret = (T)value;
			got = true;
		}

		return got;
	}



	//=============================================================================
	// Events
	//=============================================================================

	// User name updated
	public delegate void PlayerNameHandler(string name);
	/// <summary>
	/// Each event starts with an empty delegate, so raising it with no subscribers needs no null
	/// check.
	/// </summary>
	public event PlayerNameHandler OnPlayerNameUpdated = delegate { };

	// Room properties updated
	public delegate void RoomPropertyHandler(Hashtable propertiesThatChanged);
	public event RoomPropertyHandler OnRoomPropertiesUpdated = delegate { };

	// Player list updated
	public delegate void PlayersChangedHandler();
	public event PlayersChangedHandler OnPlayersChanged = delegate { };

	// New login step
	public delegate void LoginHandle(Login login);
	public event LoginHandle OnLoginStep = delegate { };

	// Dialog boxes
	public delegate void DialogHandler(bool isShow, bool isError, string message);
	public event DialogHandler OnDialog = delegate { };
}
