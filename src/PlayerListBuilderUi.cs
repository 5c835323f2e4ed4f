/*
 * Builds one pooled PlayerIconUi per player under a parent transform, passing each one the current
 * game and the inspector's name and score-format options. With _autoBuild on, it rebuilds when
 * enabled and on every room update while active, and returns its icons to the pool when disabled.
 * With _autoBuild off, a caller drives RefreshUi and Reset directly.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

public class PlayerListBuilderUi : MonoBehaviour
{
#pragma warning disable 0649 // Field is never assigned

    [SerializeField] private PlayerIconUi _playerButtonPrefab = null;
    [SerializeField] private Transform _playerButtonParent = null;
    [SerializeField] private bool _autoBuild = true;
    [SerializeField] private bool _nameUseYou;
    [Space, SerializeField] private string _overrideOtherFormat0 = string.Empty;
    [SerializeField] private string _overrideOtherFormat1 = string.Empty;

#pragma warning restore 0649 // Field assigned to null

    /// <summary>
    /// Icons currently taken from the pool. Reset hands them all back, so this list must hold
    /// exactly what RefreshUi created.
    /// </summary>
    private List<PlayerIconUi> _cachedButtonUis = new List<PlayerIconUi>();

    /// <summary>
    /// Subscribed once in Awake, not OnEnable, so updates still arrive while disabled but are
    /// ignored below; unsubscribed in OnDestroy.
    /// </summary>
    private void Awake()
    {
        if (_autoBuild)
        { FlowController.instance.OnRoomUpdated += OnRoomUpdated; }
    }

    private void OnDestroy()
    {
        if (_autoBuild)
        { FlowController.instance.OnRoomUpdated -= OnRoomUpdated; }
    }

    private void OnRoomUpdated(List<string> keys)
    {
        if (this.gameObject.activeInHierarchy)
        { RefreshUi(); }
    }

    private void OnEnable()
    {
        if (_autoBuild)
        { RefreshUi(); }
    }

    private void OnDisable()
    {
        if (_autoBuild)
        { Reset(); }
    }

    public void RefreshUi()
    {
        // Pooling the previous icons first means repeated refreshes replace the list instead of
        // appending duplicates.
        Reset();

        var game = FlowController.instance.GetGame();
        var players = FlowController.instance.GetPlayers();
        //scan player cache
        for (int i = 0; i < players.Count; i++)
        {
            var newButton = PoolManager.instance.GetPoolable<PlayerIconUi>(_playerButtonPrefab);
            // Passing false keeps the prefab's local layout values instead of preserving its world
            // position under the new parent.
            newButton.cachedTransform.SetParent(_playerButtonParent, false);
            newButton.Display(players[i], game, _nameUseYou, _overrideOtherFormat0, 
                _overrideOtherFormat1);
            _cachedButtonUis.Add(newButton);
        }
    }

    public void Reset()
    {
        UtilsGameObjects.Pool(_cachedButtonUis);
        _cachedButtonUis.Clear();
    }
}
