// A plain in-process stand-in for Photon's Photon.Realtime types, written for this project; not Photon.
using ExitGames.Client.Photon;
using Photon.Pun;

namespace Photon.Realtime
{
	public enum DisconnectCause
	{
		None, ExceptionOnConnect, ServerTimeout, ClientTimeout, DisconnectByServerLogic, DisconnectByClientLogic
	}

	public class Player
	{
		public string NickName { get; set; } = string.Empty;
		public int ActorNumber { get; internal set; } = -1;
	}

	public class RoomInfo
	{
		public string Name { get; internal set; }
		public int PlayerCount { get; internal set; }
		public int MaxPlayers { get; internal set; }
		public bool IsOpen { get; internal set; } = true;
		public bool RemovedFromList;
		public Hashtable CustomProperties { get; } = new Hashtable();
	}

	public class Room : RoomInfo
	{
		internal bool offline;

		/// <summary>Merges the given properties (a null value removes its key) and raises
		/// OnRoomPropertiesUpdate: at once offline, at the start of the next frame online.</summary>
		public bool SetCustomProperties(Hashtable propertiesToSet)
		{
			return PhotonNetwork.SetRoomProperties(this, propertiesToSet);
		}
	}

	public class LoadBalancingClient
	{
		public string AppId { get; set; }
	}

	public class AppSettings
	{
		public string AppIdRealtime = "in-process-app-id";
	}
}
