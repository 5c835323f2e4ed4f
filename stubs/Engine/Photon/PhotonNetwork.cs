// A plain in-process stand-in for Photon PUN's PhotonNetwork, written for this project; not Photon.
// One client, no network: online rooms live in a static list in this process.
using System;
using System.Collections.Generic;
using ExitGames.Client.Photon;
using Photon.Realtime;
using UnityEngine;

namespace Photon.Pun
{
	public class ServerSettings
	{
		public AppSettings AppSettings = new AppSettings();
	}

	/// <summary>
	/// Offline mode answers at once, as PUN does. Online operations act, and raise their callbacks,
	/// at the start of the next frame, as a server reply would.
	/// </summary>
	public static class PhotonNetwork
	{
		private static bool _offline, _online;
		private static Room _room;
		private static readonly List<Room> _rooms = new List<Room>();
		private static readonly List<Action> _queue = new List<Action>();

		public static Player LocalPlayer { get; private set; } = new Player();
		public static string NickName { get => LocalPlayer.NickName; set => LocalPlayer.NickName = value ?? string.Empty; }
		public static string GameVersion { get; set; }
		public static string CloudRegion { get; private set; }
		public static LoadBalancingClient NetworkingClient { get; private set; } = new LoadBalancingClient();
		public static ServerSettings PhotonServerSettings { get; } = new ServerSettings();

		public static bool IsConnected => _offline || _online;
		public static bool InLobby { get; private set; }
		public static bool InRoom => _room != null;
		public static Room CurrentRoom => _room;
		public static Player[] PlayerList => _room == null ? new Player[0] : new[] { LocalPlayer };
		public static double Time => UnityEngine.Time.time;

		static PhotonNetwork()
		{
			PlayerLoop.FrameStarting += Pump;
			PlayerLoop.Resetting += Reset;
		}

		/// <summary>Turning it on connects at once and raises OnConnectedToMaster (any online session
		/// is dropped); turning it off leaves the offline room.</summary>
		public static bool OfflineMode
		{
			get => _offline;
			set
			{
				if (value == _offline) return;
				SetRoom(null);
				InLobby = _online = false;
				_queue.Clear();
				_offline = value;
				if (value) Raise(t => t.OnConnectedToMaster());
			}
		}

		public static bool ConnectUsingSettings() => Connect("us/*");

		public static bool ConnectToRegion(string region) => Connect(region);

		private static bool Connect(string region)
		{
			if (IsConnected) return false;
			_online = true;
			CloudRegion = region;
			Later(() => Raise(t => t.OnConnectedToMaster()));
			return true;
		}

		public static bool JoinLobby()
		{
			if (_offline || !_online) return false;
			Later(() =>
			{
				if (InLobby || InRoom) return;
				InLobby = true;
				Raise(t => t.OnJoinedLobby());
				// The room list follows the join as its own message.
				Later(() => { if (InLobby) Raise(t => t.OnRoomListUpdate(new List<RoomInfo>(_rooms))); });
			});
			return true;
		}

		public static bool LeaveLobby()
		{
			if (_offline || !_online) return false;
			Later(() => InLobby = false);
			return true;
		}

		public static bool CreateRoom(string roomName)
		{
			if (string.IsNullOrEmpty(roomName)) roomName = Guid.NewGuid().ToString();
			if (_offline)
			{
				if (InRoom) return false;
				SetRoom(new Room { Name = roomName, offline = true });
				Raise(t => t.OnCreatedRoom());
				Raise(t => t.OnJoinedRoom());
				return true;
			}
			if (!_online) return false;
			Later(() =>
			{
				if (!_online || InRoom) return;
				if (_rooms.Exists(r => r.Name == roomName))
				{
					Raise(t => t.OnCreateRoomFailed(32766, "A game with the specified id already exist."));
					return;
				}
				var room = new Room { Name = roomName };
				_rooms.Add(room);
				SetRoom(room);
				Raise(t => t.OnCreatedRoom());
				Raise(t => t.OnJoinedRoom());
			});
			return true;
		}

		public static bool JoinRoom(string roomName)
		{
			if (_offline)
			{
				if (InRoom) return false;
				SetRoom(new Room { Name = roomName, offline = true });
				Raise(t => t.OnJoinedRoom());
				return true;
			}
			if (!_online) return false;
			Later(() =>
			{
				if (!_online || InRoom) return;
				Room room = _rooms.Find(r => r.Name == roomName);
				if (room == null)
				{
					Raise(t => t.OnJoinRoomFailed(32758, "Game does not exist"));
					return;
				}
				SetRoom(room);
				Raise(t => t.OnJoinedRoom());
			});
			return true;
		}

		/// <summary>Leaves room and lobby and raises OnDisconnected(DisconnectByClientLogic): at once
		/// offline (which also ends offline mode), next frame online.</summary>
		public static void Disconnect()
		{
			if (_offline)
			{
				OfflineMode = false;
				Raise(t => t.OnDisconnected(DisconnectCause.DisconnectByClientLogic));
				return;
			}
			if (!_online) return;
			Later(() =>
			{
				if (!_online) return;
				SetRoom(null);
				InLobby = _online = false;
				Raise(t => t.OnDisconnected(DisconnectCause.DisconnectByClientLogic));
			});
		}

		internal static bool SetRoomProperties(Room room, Hashtable props)
		{
			if (room != _room || props == null) return false;
			var changed = new Hashtable(props);
			Action apply = () =>
			{
				if (room != _room) return;
				room.CustomProperties.Merge(changed);
				foreach (var pair in changed)
					if (pair.Value == null) room.CustomProperties.Remove(pair.Key);
				Raise(t => t.OnRoomPropertiesUpdate(changed));
			};
			if (room.offline) apply(); else Later(apply);
			return true;
		}

		/// <summary>Enters (or, with null, leaves) a room; an online room left empty leaves the list.</summary>
		private static void SetRoom(Room room)
		{
			if (_room != null && --_room.PlayerCount <= 0) _rooms.Remove(_room);
			_room = room;
			if (room != null)
			{
				room.PlayerCount++;
				InLobby = false;
			}
			LocalPlayer.ActorNumber = room != null ? 1 : -1;
		}

		private static void Later(Action a) => _queue.Add(a);

		/// <summary>Runs what was queued before this frame; what those queue in turn waits a frame.</summary>
		private static void Pump()
		{
			for (int n = _queue.Count; n > 0 && _queue.Count > 0; n--)
			{
				Action a = _queue[0];
				_queue.RemoveAt(0);
				a();
			}
		}

		private static void Raise(Action<MonoBehaviourPunCallbacks> call)
		{
			foreach (var t in UnityEngine.Object.FindObjectsOfType<MonoBehaviourPunCallbacks>())
				if (t != null && t.enabled && t.gameObject.activeInHierarchy) call(t);
		}

		private static void Reset()
		{
			_offline = _online = false;
			InLobby = false;
			_room = null;
			_rooms.Clear();
			_queue.Clear();
			LocalPlayer = new Player();
			NetworkingClient = new LoadBalancingClient();
			GameVersion = CloudRegion = null;
		}
	}
}
