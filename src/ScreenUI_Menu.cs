/*
 * Runs the in-session menu: toggles for frame rate and sound, labels for the region and party
 * name, and four action handles. Whether each handle shows depends on whether the local player is
 * the driver, online and in a room, and whether a game is running. Stored settings are read once
 * in ScreenAwake and applied to SixtyFrames and AudioListener. The toggles write their new values
 * back through FlowController.QueueProperty. The view refreshes on show and on each room update
 * while the menu is enabled.
 */
using UnityEngine;
using System.Collections.Generic;
using TMPro;

public class ScreenUI_Menu : ScreenUI
{
    [SerializeField] private SettingsToggleUi _frameToggleUi = null;
    [SerializeField] private SettingsToggleUi _soundToggleUi = null;

    [SerializeField] private TextMeshProUGUI _regionTextUi = null;
    [SerializeField] private TextMeshProUGUI _partyTextUi = null;
    [SerializeField] private GameObject _leavePartyEnableHandle = null;
    [SerializeField] private GameObject _changeLeaderEnableHandle = null;
    [SerializeField] private GameObject _changeGameEnableHandle = null;
    [SerializeField] private GameObject _quitGameEnableHandle = null;
    [SerializeField] private PlayerListBuilderUi _playerListUi = null;

    private SixtyFrames _sixtyFrames = null;

    protected override void ScreenAwake()
    {
        base.ScreenAwake();
        // The SixtyFrames instance is looked up once here and reused by the frame toggle.
        _sixtyFrames = FindObjectOfType<SixtyFrames>();
        _frameToggleUi.Init("Set to 30 frames if your computer is running slow", "<b>60</b> frames", "<b>30</b> frames");
        _soundToggleUi.Init("", "Sounds are on", "Sounds are off");

        // A stored 1 means 60 frames and is also the default when nothing is stored, so a fresh
        // start runs at 60. Any other value means 30.
        bool is60Frames = FlowController.instance.GetLocalSettingDefault(FlowController.LocalSettingInt.Frames, 1) == 1;
        _sixtyFrames.Set(is60Frames);
        _frameToggleUi.SetEnabled(is60Frames, false);

        // The Mute setting stores 1 for sound on and 0 for off, matching what the sound button
        // writes back. The default of 1 starts with sound on.
        bool isSoundOn = FlowController.instance.GetLocalSettingDefault(FlowController.LocalSettingInt.Mute, 1) == 1;
        AudioListener.volume = (isSoundOn ? 1 : 0);
        _soundToggleUi.SetEnabled(isSoundOn, false);
        FlowController.instance.OnRoomUpdated += OnRoomUpdated;
    }

    private void OnRoomUpdated(List<string> keys)
    {
        // Room updates are received while hidden too. _isEnabled limits the refresh to when the
        // menu is in use.
        if(_isEnabled) {
            RefreshUi();
        }
    }

    public override void Show(bool doShow)
    {
        base.Show(doShow);
        if(doShow) {
            RefreshUi();
        }
        else {
            _playerListUi.Reset();
        }
    }

    private void RefreshUi()
    {
        string region = FlowController.instance.GetRegionName();
        // The region label shows only online, and only when a region name exists.
        bool onRegion = !FlowController.instance.isOfflineMode && !string.IsNullOrEmpty(region);
        _regionTextUi.gameObject.SetActive(onRegion);
        if(onRegion) {
            _regionTextUi.text = string.Format("Region <b>{0}<b>", region);
        }

        bool inRoom = FlowController.instance.inRoom;
        _partyTextUi.gameObject.SetActive(inRoom);
        if(inRoom)
        {
            string id = FlowController.instance.roomName;
            _partyTextUi.text = string.Format("In Party <b>\"{0}\"</b>", id);
        }

        
        bool isDriver = FlowController.instance.IsDriver();
        bool isGameSelected = FlowController.instance.GetGame() != GameType.None;
        bool isOnline = !FlowController.instance.isOfflineMode;
        bool isInRoom = FlowController.instance.inRoom;

        bool isGame = FlowController.instance.GetFlow() == FlowController.Flow.Game;


        // Example: a driver in an online room during a game gets Quit, while Change Game, Change
        // Leader and Leave are all hidden. A non-driver in a room keeps Leave at all times.
        bool changeGameEnabled = isDriver && isGameSelected && !isGame;
        bool changeLeaderEnabled = isDriver && isOnline && isInRoom && !isGame;
        bool leavePartyEnabled = isInRoom;
        if(isGame && isDriver) {
            leavePartyEnabled = false;
        }
        bool quitGameEnabled = isGame && isDriver;

        _changeGameEnableHandle.SetActive(changeGameEnabled);
        _changeLeaderEnableHandle.SetActive(changeLeaderEnabled);
        _leavePartyEnableHandle.SetActive(leavePartyEnabled);
        _quitGameEnableHandle.SetActive(quitGameEnabled);

        _playerListUi.RefreshUi();
    }

    public override void OnButtonPressed(string buttonName)
    {
        base.OnButtonPressed(buttonName);
        switch(buttonName.ToLower())
        {
            case "frame":
                bool is60Frames = _sixtyFrames.Toggle();
                _frameToggleUi.SetEnabled(is60Frames, false);
                // GameType.None is passed as the game here, unlike the per-game values saved by
                // the prep menu.
                FlowController.instance.QueueProperty<int>(GameType.None, FlowController.LocalSettingInt.Frames, (is60Frames ? 1 : 0), FlowController.InvalidIndex);
                break;

            case "sound":
                // Any volume below 1 counts as off, so pressing the button always flips between
                // exactly 1 and 0.
                bool turnOn = AudioListener.volume < 1f;
                AudioListener.volume = (turnOn ? 1 : 0);
                _soundToggleUi.SetEnabled(turnOn, false);
                FlowController.instance.QueueProperty<int>(GameType.None, FlowController.LocalSettingInt.Mute, (turnOn ? 1 : 0), FlowController.InvalidIndex);
                break;

            case "game":
                FlowController.instance.SetFlow(FlowController.Flow.GameSelect, false);
                break;

            case "leader":
                // Queues an empty DriverName room setting.
                FlowController.instance.QueueProperty<string>(GameType.None, FlowController.SettingString.DriverName, string.Empty, FlowController.InvalidIndex);
                break;

            case "leave":
                FlowController.instance.Disconnect();
                break;

            case "quit":
                // The flow is moved to GamePrep before EndGame is called.
                FlowController.instance.SetFlow(FlowController.Flow.GamePrep, false);
                FlowController.instance.EndGame();
                break;
        }
    }
}
