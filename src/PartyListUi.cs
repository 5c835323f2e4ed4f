using System.Collections.Generic;
using Photon.Pun;
using Photon.Realtime;
using UnityEngine;

/// <summary>
/// Rebuilds the room list from scratch on every room list update.
/// </summary>
public class PartyListUi : MonoBehaviourPunCallbacks
{
	[SerializeField]
	private PartyButtonUi _partyButtonPrefab = null;
	[SerializeField]
	private Transform _partyButtonParent = null;

	private List<PartyButtonUi> _cachedButtonUis = new List<PartyButtonUi>();
	private Dictionary<string, RoomInfo> _cachedRooms = new Dictionary<string, RoomInfo>();

	[SerializeField]
	private GameObject _emptyEnableHandle = null;

	public void Reset()
    {
		UtilsGameObjects.Pool(_cachedButtonUis);
		_cachedButtonUis.Clear();

		_emptyEnableHandle.SetActive(false);
    }

    public override void OnRoomListUpdate(List<RoomInfo> roomList)
	{
		// An update holds only the rooms that changed: they are merged into the cached rooms, and
		// the whole list is pooled and rebuilt from those.
		Reset();

		for (int i = 0; i < roomList.Count; i++)
        {
			if (roomList[i].RemovedFromList)
			{
				_cachedRooms.Remove(roomList[i].Name);
			}
			else
			{
				_cachedRooms[roomList[i].Name] = roomList[i];
			}
        }
		roomList = new List<RoomInfo>(_cachedRooms.Values);

		for (int i = 0; i < roomList.Count; i++)
        {
			PartyButtonUi buttonUi = PoolManager.instance.GetPoolable(_partyButtonPrefab);
			buttonUi.cachedTransform.SetParent(_partyButtonParent, false);
			buttonUi.SetRoom(roomList[i]);
			_cachedButtonUis.Add(buttonUi);
        }

		// The empty-state object is shown only when no rooms are cached.
		_emptyEnableHandle.SetActive(roomList.Count <= 0);
	}
}
