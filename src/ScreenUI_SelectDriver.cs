using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The select-driver screen
/// </summary>
public class ScreenUI_SelectDriver : ScreenUI
{
    #region internal
    [SerializeField]
    DriverButtonUi _buttonPrefab;

    [SerializeField]
    Transform _buttonParent;

    List<DriverButtonUi> _cachedButtonUis = new List<DriverButtonUi>();
    #endregion

    /// <summary>
    /// Awake
    /// </summary>
    protected override void ScreenAwake()
    {
        base.ScreenAwake();

        // The handler stays subscribed while hidden; OnRoomUpdated checks _isEnabled so a hidden
        // screen is not rebuilt.
        FlowController.instance.OnRoomUpdated += OnRoomUpdated;
    }

    /// <summary>
    /// Room is changed (e.g, does our driver to stay valid?)
    /// </summary>
    void OnRoomUpdated(List<string> keys)
    {
        if (_isEnabled)
        {
            RefreshUi();
        }
    }

    /// <summary>
    /// Show the menu remotely
    /// </summary>
    public override void Show(bool doShow)
    {
        base.Show(doShow);

        if (doShow)
        {
            RefreshUi();
        }
    }

    /// <summary>
    /// Refresh the UI
    /// </summary>
    void RefreshUi()
    {
        // Buttons are unregistered before the old ones go back to the pool and registered again
        // once the new set exists.
        RegisterButtons(false);

        // Clear out
        UtilsGameObjects.Pool<DriverButtonUi>(_cachedButtonUis);
        _cachedButtonUis.Clear();

        FlowController.instance.GetGame();

        // Generate sub buttons
        List<FlowController.PlayerData> players = FlowController.instance.GetPlayers();
        // Offline players get no button, so only a connected player can be chosen as driver.
        for (int p = 0; p < players.Count; p++)
        {
            // Skip if offline
            if (!FlowController.instance.IsPlayerOnline(players[p]))
            {
                continue;
            }

            DriverButtonUi ui = PoolManager.instance.GetPoolable<DriverButtonUi>(_buttonPrefab);
            ui.cachedTransform.SetParent(_buttonParent, false);

            ui.SetPlayer(players[p]);

            _cachedButtonUis.Add(ui);
        }

        RegisterButtons(true);
    }

    /// <summary>
    /// Optional per-button behaviour
    /// </summary>
    public override void OnButtonPressed(string buttonName)
    {
        // buttonName is taken to be the picked player's name, as set on the button, and is stored
        // as the driver name.
        base.OnButtonPressed(buttonName);

        // We have the ID of a player to pass through
        FlowController.instance.SetFlow(FlowController.Flow.GameSelect, true);

        // InvalidIndex is the same index used for room-wide values elsewhere in these screens.
        FlowController.instance.QueueProperty<string>(GameType.None, FlowController.SettingString.DriverName, buttonName, FlowController.InvalidIndex);
    }
}
