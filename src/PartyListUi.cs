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
		// The whole list is pooled and rebuilt rather than patched, so each update reflects only
		// the rooms passed in that call.
		Reset();

		for (int i = 0; i < roomList.Count; i++)
        {
			PartyButtonUi buttonUi = PoolManager.instance.GetPoolable(_partyButtonPrefab);
			buttonUi.cachedTransform.SetParent(_partyButtonParent, false);
			buttonUi.SetRoom(roomList[i]);
			_cachedButtonUis.Add(buttonUi);
        }

		// The empty-state object is shown only when the update holds no rooms.
		_emptyEnableHandle.SetActive(roomList.Count <= 0);
	}
}
