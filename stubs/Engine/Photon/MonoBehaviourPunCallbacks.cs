// A plain in-process stand-in for Photon PUN's callback base class, written for this project; not Photon.
using System.Collections.Generic;
using ExitGames.Client.Photon;
using Photon.Realtime;

namespace Photon.Pun
{
	/// <summary>PhotonNetwork raises these on every enabled instance whose GameObject is active in
	/// the hierarchy.</summary>
	public class MonoBehaviourPunCallbacks : UnityEngine.MonoBehaviour
	{
		public virtual void OnConnectedToMaster() { }
		public virtual void OnDisconnected(DisconnectCause cause) { }
		public virtual void OnJoinedLobby() { }
		public virtual void OnRoomListUpdate(List<RoomInfo> roomList) { }
		public virtual void OnCreatedRoom() { }
		public virtual void OnCreateRoomFailed(short returnCode, string message) { }
		public virtual void OnJoinedRoom() { }
		public virtual void OnJoinRoomFailed(short returnCode, string message) { }
		public virtual void OnPlayerEnteredRoom(Player newPlayer) { }
		public virtual void OnPlayerLeftRoom(Player otherPlayer) { }
		public virtual void OnRoomPropertiesUpdate(Hashtable propertiesThatChanged) { }
		public virtual void OnPlayerPropertiesUpdate(Player targetPlayer, Hashtable changedProps) { }
	}
}
