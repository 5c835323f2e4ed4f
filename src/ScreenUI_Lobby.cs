/*
 * Drives the pre-game lobby as six panels named by the Screen enum, each shown by switching on one
 * handle object. SetScreen is where every change lands: it hides all handles and then shows the
 * one panel asked for. RefreshUi maps a PhotonManager login step to a panel. The Next and Back
 * buttons step through Splash, Region, Lobby, Room and Player, and some steps hand off to
 * FlowController to enter a lobby, disconnect or join. The pending room name and the creator flag
 * carry the choice made on the Room panel, or through RequestRoom, into the join call made from
 * the Player panel.
 */
using UnityEngine;
using TMPro;

public class ScreenUI_Lobby : ScreenUI
{
    public enum Screen
    {
        Splash,
        Region,
        Lobby,
        Room,
        Player,
        Party
    }

    [SerializeField] private GameObject _splashEnableHandle = null;
    [SerializeField] private TextMeshProUGUI _versionTextUi = null;
    [SerializeField] private GameObject _regionEnableHandle = null;
    [SerializeField] private RegionListUi _regionListUi = null;
    [SerializeField] private GameObject _lobbyEnableHandle = null;
    [SerializeField] private TextMeshProUGUI _lobbyRegionTextUi = null;
    [SerializeField] private GameObject _playerEnableHandle = null;
    [SerializeField] private PlayerOptionUi _playerOptionUi = null;
    [SerializeField] private GameObject _roomEnableHandle = null;
    [SerializeField] private TextEntryUi _roomNameEntryUi = null;
    [SerializeField] private GameObject _partyEnableHandle = null;

    private GameObject[] _enableHandles = null;
    
    private string _pendingRoomName = string.Empty;
    private Screen _screen = Screen.Splash;
    private bool _isRoomCreator = false;

    public Screen screen {  get { return _screen; } }


    protected override void ScreenAwake()
    {
        base.ScreenAwake();
        // SetScreen uses this array only to switch every handle off, so a panel handle added later
        // must be listed here or it stays visible on other panels.
        _enableHandles = new GameObject[] { _splashEnableHandle, _regionEnableHandle, _lobbyEnableHandle, _playerEnableHandle, _roomEnableHandle, _partyEnableHandle };
        _versionTextUi.text = string.Format("Version <b>{0}</b>", Application.version);
        ScreenManager.instance.SetStartingScreen(this);
    }

    public override void Show(bool doShow)
    {
        base.Show(doShow);
        if(doShow)
        {
            SetScreen(Screen.Splash);
        }
    }

    public void RefreshUi(PhotonManager.Login loginStep)
    {
        // Any login step without a case below falls back to Splash. Connected goes straight to
        // Player offline and to region choice online.
        Screen screen = Screen.Splash;
        switch(loginStep)
        {
            case PhotonManager.Login.Connected:
                if(FlowController.instance.isOfflineMode) {
                    screen = Screen.Player;
                }
                else {
                    screen = Screen.Region; 
                }
                break;
            
            case PhotonManager.Login.InLobby: 
                screen = Screen.Lobby;
                break;

            case PhotonManager.Login.InRoom: 
                screen = Screen.Party;
                break;
        }
        SetScreen(screen);
    }

    private void SetScreen(Screen screen)
    {
        _screen = screen;
        for(int i = 0; i < _enableHandles.Length; i++) {
            _enableHandles[i].SetActive(false);
        }
        _regionListUi.Show(false);
        _playerOptionUi.SetVisible(false);
        switch(_screen)
        {
            case Screen.Splash:
                _splashEnableHandle.SetActive(true);
                break;

            case Screen.Region:
                _regionEnableHandle.SetActive(true);
                _regionListUi.Show(true);
                break;

            case Screen.Lobby:
                _lobbyEnableHandle.SetActive(true);
                _lobbyRegionTextUi.text = string.Format("Region <b>{0}</b>", FlowController.instance.GetRegionName());
                break;

            case Screen.Player:
                _playerEnableHandle.SetActive(true);
                _playerOptionUi.SetVisible(true);
                break;

            case Screen.Room: 
                _roomEnableHandle.SetActive(true);
                string entry = FlowController.instance.GetLocalSettingDefault(FlowController.LocalSettingString.PlayerRoomName);
                _roomNameEntryUi.Setup(entry);
                break;

            case Screen.Party:
                _partyEnableHandle.SetActive(true);
                break;
        }
        // Moving to any panel other than Player drops a room name chosen earlier, so a later Back
        // and Next cannot join a stale room. Callers that set the name must do so before calling
        // SetScreen(Screen.Player).
        if(Screen.Player != _screen) {
            _pendingRoomName = string.Empty;
        }
        // Lets the persistent overlay recheck its popup, which it shows on the lobby only while
        // the Splash panel is active.
        ScreenManager.instance.GetScreen<ScreenUI_Perma>().LobbyRefreshed();
    }

    public override void OnButtonPressed(string buttonName)
    {
        base.OnButtonPressed(buttonName);
        // Button names are lowercased first, so matching ignores case.
        switch(buttonName.ToLower())
        {
            case "next":
                NextScreen();
                break;

            case "back":
                PreviousScreen();
                break;

            case "offline":
                Connect(false);
                break;

            case "online":
                Connect(true);
                break;
        }
    }

    private void Connect(bool isOnline)
    {
        // Online only moves to region choice here. Offline hands straight to FlowController and
        // leaves the panel unchanged here.
        if(isOnline) {
            SetScreen(Screen.Region);
        }
        else {
            FlowController.instance.EnterLobby(true);
        }
    }

    private void NextScreen()
    {
        // toScreen starts as the current panel, so the cases that only call FlowController (Region
        // and Player) leave it equal and SetScreen is skipped.
        Screen toScreen = _screen;
        switch(_screen)
        {
            case Screen.Splash:
                toScreen = Screen.Region;
                break;
            
            case Screen.Region:
                FlowController.instance.EnterLobby(false);
                break;

            case Screen.Lobby:
                toScreen = Screen.Room;
                break;

            case Screen.Room:
                toScreen = Screen.Player;
                // Set before SetScreen(Player) runs below. Because the target is Player, SetScreen
                // keeps this name instead of clearing it.
                _pendingRoomName = _roomNameEntryUi.GetEntry();
                _isRoomCreator = true;
                break;
            
            case Screen.Player:
                string entry = _playerOptionUi.GetEntry();
                if(FlowController.instance.isOfflineMode) {
                    // Offline always joins a room named "Local" as creator and ignores any pending
                    // name.
                    FlowController.instance.Join(entry, "Local", true);
                }
                else {
                    // Online uses the name and flag set either by the Room panel (creator) or by
                    // RequestRoom (joiner).
                    FlowController.instance.Join(entry, _pendingRoomName, _isRoomCreator);
                }
                break;
        }

        if(toScreen != _screen) {
            SetScreen(toScreen);
        }
    }

    private void PreviousScreen()
    {
        // Splash and Party have no case, so Back does nothing there. Lobby calls Disconnect
        // without changing the panel here.
        Screen toScreen = _screen;
        switch(_screen)
        {
            case Screen.Region:
                toScreen = Screen.Splash;
                break;

            case Screen.Lobby:
                FlowController.instance.Disconnect();
                break;

            case Screen.Room:
                toScreen = Screen.Lobby;
                break;

            case Screen.Player:
                // Offline play reaches Player from Splash without passing Region or Lobby, so Back
                // returns there.
                if(FlowController.instance.isOfflineMode) {
                    toScreen = Screen.Splash;
                }
                else {
                    toScreen = Screen.Lobby;
                }
                break;

        }

        if(toScreen != _screen) {
            SetScreen(toScreen);
        }
    }

    public void RequestRoom(string roomName)
    {
        // Joining an existing room by name, so the creator flag is cleared. The name is set before
        // SetScreen(Player), which keeps it only because the target is Player.
        _pendingRoomName = roomName;
        _isRoomCreator = false;
        SetScreen(Screen.Player);
    }
}
