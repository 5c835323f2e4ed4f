/*
 * Drives the shared screen flow of a multiplayer game by keeping flow, game and player data as
 * Photon room properties and as device-local settings, all under compact string keys built by
 * SettingToKey. Writes are queued by QueueProperty and sent in batches from Update, while reads go
 * straight to the room state or, for local settings, to an in-memory dictionary mirrored into
 * PlayerPrefs. Photon callbacks wired in OnStart keep the live and in-game player lists current
 * and call RefreshScreenStack when the flow, game or driver keys change. The driver advances the
 * flow unless overridden, and GameFlow components listen through OnRoomUpdated.
 */
using ExitGames.Client.Photon;
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Class to evaluate and control the visual flow of the game.
/// </summary>
public class FlowController : MonoBehaviour
{
    #region Public Enums
    /// <summary>
    /// Represents the flow to transfer "screens"
    /// WARNING: ORDER MATTERS.
    /// </summary>
    public enum Flow
    {
        /// <summary>
        /// Each member is stored in the room as its int value under SettingInt.Flow, so its
        /// position is what every client compares.
        /// </summary>
        Lobby,
        GameSelect,
        GamePrep,
        TeamSelect,
        Countdown,
        Game,
        WrapUp,
        Results
    }

    /// <summary>
    /// Local settings stay on this device: QueueProperty writes them to an in-memory dictionary and
    /// PlayerPrefs instead of the room, and each member's value gives the two digits in its key.
    /// </summary>
    public enum LocalSettingInt
    {
        DefaultTimer,
        DefaultSeed,
        DefaultStartIndex,
        Frames,
        Mute,
        PlayerIcon,
        PlayerColor
    }

    /// <summary>
    /// Also device-local; Region is read by EnterLobby to pick the Photon region when connecting
    /// online.
    /// </summary>
    public enum LocalSettingString
    {
        PlayerName,
        PlayerRoomName,
        Region
    }

    /// <summary>
    /// Room-wide values shared through Photon; the explicit numbers become the two-digit part of
    /// each key, so renumbering a member changes the key other clients read.
    /// </summary>
    public enum SettingInt
    {
        Game = 0,
        Flow = 1,
        TotalScore = 2,
        LastestScore = 3,
        Team = 4,
        InGamePlayerCount = 5,
        /// <summary>
        /// PlayerIcon and PlayerColor are published once per player, using that player's name hash
        /// as the key index (see OnLoginStep).
        /// </summary>
        PlayerIcon = 6,
        PlayerColor = 7,
        PlayerWinner = 8
    }

    /// <summary>
    /// DriverName holds the driver's player name, and InGamePlayerName holds one name per index
    /// from 0 up to InGamePlayerCount minus one.
    /// </summary>
    public enum SettingString
    {
        DriverName = 0,
        InGamePlayerName = 1
    }
    #endregion Public Enums

    #region Public Delegates
    public delegate void DialogHandler(bool isShow, bool isError, string message);

    /// <summary>
    /// keysUpdated lists the room keys that changed; the empty list sent after player changes
    /// matches no key in Contains, while null would match every key.
    /// </summary>
    public delegate void RoomUpdateHandler(List<string> keysUpdated);
    #endregion Public Delegates

    #region Public Fields
    /// <summary>
    /// Event to notify when dialog windows should be shown.
    /// </summary>
    public event DialogHandler OnDialog = (isShow, isError, message) => { };

    /// <summary>
    /// When the room updates this is raised (sometimes with all keys)
    /// </summary>
    public event RoomUpdateHandler OnRoomUpdated = (keysUpdated) => { };
    #endregion Public Fields

    #region Private Fields
    // Singleton
    private static FlowController _instance;

    /// <summary>
    /// Scene references assigned in the inspector; GetGameFlow maps each GameType to one of these
    /// four.
    /// </summary>
    [SerializeField]
    private VerbotenFlow _verbotenFlow;

    [SerializeField]
    private CategoriesFlow _categories;

    [SerializeField]
    private DiceFlow _dice;

    [SerializeField]
    private SketchFlow _sketch;

    /// <summary>
    /// _regionData feeds GetRegionName, and _gameData is read by GameFlow.GeneratePost for the
    /// game's url name.
    /// </summary>
    [SerializeField]
    private RegionData _regionData;

    [SerializeField]
    private IconData _iconData;

    [SerializeField]
    private GameDatas.GameDatas _gameData;

    /// <summary>
    /// Hash of the local player's name, set by OnPlayerNameUpdated; it stays -1 until a name is
    /// reported.
    /// </summary>
    private int _playerId = -1;

    // We will ping Photon every so often on how their player room status, but we want to keep track of it immediately
    private List<PlayerData> _livePlayers = new List<PlayerData>();
    /// <summary>
    /// Party snapshot taken at game start from the InGamePlayer keys; GetPlayers prefers it over
    /// the live list while it has entries.
    /// </summary>
    private List<PlayerData> _inGamePlayers = new List<PlayerData>();

    /// <summary>
    /// In-memory values of LocalSetting keys; GetProperty reads local settings only from here,
    /// never from PlayerPrefs.
    /// </summary>
    private Dictionary<string, object> _localValues = new Dictionary<string, object>();
    /// <summary>
    /// Maps an enum's simple type name to the one-letter code in each key; nested enums such as
    /// GameFlow.GameInt are matched by their simple name alone, so GameInt maps to "f".
    /// </summary>
    private readonly Dictionary<string, string> _enumHashLookup = new Dictionary<string, string>
    {
        { "LocalSettingString", "a" },
        { "LocalSettingInt", "b" },
        { "SettingString", "c" },
        { "SettingInt", "d" },
        { "GameString", "e" },
        { "GameInt", "f" },
        { "VerbotenString", "g"},
        { "VerbotenInt", "h"},
        { "CategoriesString", "i" },
        { "CategoriesInt", "j" },
        { "DiceString", "k" },
        { "DiceInt", "l" },
        { "SketchString", "m" },
        { "SketchInt", "n" }
    };

    // To reduce the number of keys to evaluate every frame.
    private List<string> _screenFlowKeys = new List<string>();
    /// <summary>
    /// Key of SettingInt.InGamePlayerCount; a change to it makes OnRoomPropertiesUpdated rebuild
    /// _inGamePlayers.
    /// </summary>
    private string _inGameKey = string.Empty;

    // Queued Values
    private Hashtable _queuedProperties = new Hashtable();

    // We need two due to the flush being lazy
    private Hashtable _queuedPropertiesAlt = new Hashtable();

    // If true use queuedPropertiesAlt as the _properties
    private bool _isAlt = false;

    // Most of our keys will use -10 because they aren't indexed.
    public const int InvalidIndex = -10;

    /// <summary>
    /// Set by Join for room creators and consumed at the InRoom login step, where the creator makes
    /// itself driver.
    /// </summary>
    private bool _pendingCreate = false;
    #endregion Private Fields

    #region PublicProperties
    /// <summary>
    /// Looked up with FindObjectOfType on first use and cached; while none is found it returns null
    /// and searches again on the next access.
    /// </summary>
    public static FlowController instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType(typeof(FlowController)) as FlowController;
            }
            return _instance;
        }
    }

    public VerbotenFlow verbotenFlow
    {
        get
        {
            return _verbotenFlow;
        }
    }

    public CategoriesFlow categories
    {
        get
        {
            return _categories;
        }
    }

    public DiceFlow dice
    {
        get
        {
            return _dice;
        }
    }

    public SketchFlow sketch
    {
        get
        {
            return _sketch;
        }
    }

    public RegionData regionData
    {
        get
        {
            return _regionData;
        }
    }

    public IconData iconData
    {
        get
        {
            return _iconData;
        }
    }

    public GameDatas.GameDatas gameData
    {
        get
        {
            return _gameData;
        }
    }
    #endregion PublicProperties

    #region PublicSynchronousProperties
    /// <summary>
    /// Returns the value: PhotonManager.instance.inRoom
    /// </summary>
    public bool inRoom
    {
        get
        {
            return PhotonManager.instance.inRoom;
        }
    }

    /// <summary>
    /// Returns the value: PhotonManager.instance.roomName
    /// </summary>
    public string roomName
    {
        get
        {
            return PhotonManager.instance.roomName;
        }
    }

    /// <summary>
    /// Returns the value: PhotonManager.instance.isOfflineMode
    /// </summary>
    public bool isOfflineMode
    {
        get
        {
            return PhotonManager.instance.isOfflineMode;
        }
    }

    public int serverTime
    {
        get
        {
            return PhotonManager.instance.serverTime;
        }
    }

    public int playerId
    {
        get
        {
            return _playerId;
        }
    }

    /// <summary>
    /// Write target for QueueProperty; Update flips _isAlt so the table just handed to Photon is
    /// not the one receiving new writes.
    /// </summary>
    private Hashtable _properties
    {
        get
        {
            return (_isAlt == false) ? _queuedProperties : _queuedPropertiesAlt;
        }
    }
    #endregion PublicSynchronousProperties

    #region PublicMethods
    /// <summary>
    /// Creates the SettingKey string.
    /// </summary>
    public string SettingToKey(GameType game, Enum enumValue, int index = InvalidIndex)
    {
        // The key is the game's int value, the enum type's letter code, the member's value padded
        // to two digits, then the index if one is given. For a game whose value is 2,
        // SettingInt.Flow with no index gives "2d01", and with index 3 gives "2d013".
        string retValue = string.Empty;
        string lookup;
        if (_enumHashLookup.TryGetValue(enumValue.GetType().Name, out lookup))
        {
            string prefix = ((int)game).ToString();
            string enumDigits = Convert.ToInt32(enumValue).ToString("D2");
            retValue = prefix + lookup + enumDigits;
            if (index != InvalidIndex)
            {
                retValue += index;
            }
        }
        else
        {
            // An enum type without a code yields an empty key after this error is logged.
            Debug.LogErrorFormat("Missing enum lookup for type [{0}]", enumValue.GetType().Name);
        }

        return retValue;
    }

    /// <summary>
    /// Update the room properties with a value.
    /// This will not occur until the user is in a context where the pending property is viewable.
    /// </summary>
    private void QueueProperty<T>(Enum enumVal, T val, int index = InvalidIndex)
    {
        // Overloads without a game use GameType.None, which is how all controller-level settings
        // are keyed.
        QueueProperty(GameType.None, enumVal, val, index);
    }

    /// <summary>
    /// Update the room properties with a value.
    /// This will not occur until the user is in a context where the pending property is viewable.
    /// </summary>
    public void QueueProperty<T>(GameType game, Enum enumVal, T val, int index = InvalidIndex)
    {
        string key = SettingToKey(game, enumVal, index);
        // Local settings never reach the room: they go to _localValues and, for string or int
        // values only, to PlayerPrefs under the same key; values of other types live only in
        // memory.
        if (IsLocalProperty(enumVal) == true)
        {
            _localValues[key] = val;
            Type valueType = val.GetType();
            if (valueType == typeof(string))
            {
                PlayerPrefs.SetString(key, val as string);
            }
            else if (valueType == typeof(int))
            {
                PlayerPrefs.SetInt(key, Convert.ToInt32(val));
            }
        }
        else
        {
            // Room values wait in the current queue table until the next Update sends them;
            // writing the same key twice before then keeps only the last value.
            if (_properties.ContainsKey(key))
            {
                _properties[key] = val;
            }
            else
            {
                _properties.Add(key, val);
            }
        }
    }

    /// <summary>
    /// Get a property from photon.
    /// </summary>
    private T GetProperty<T>(Enum enumVal, T defaultValue, int index = InvalidIndex)
    {
        return GetProperty(GameType.None, enumVal, defaultValue, index);
    }

    public T GetProperty<T>(GameType game, Enum enumVal, T defaultValue, int index = InvalidIndex)
    {
        T retValue;
        // The out overload decides whether a value exists; defaultValue replaces it only when that
        // overload reports false.
        if (GetProperty(game, enumVal, out retValue, index) == false)
        {
            retValue = defaultValue;
        }

        return retValue;
    }

    private bool GetProperty<T>(Enum enumVal, out T retValue, int index = InvalidIndex)
    {
        return GetProperty(GameType.None, enumVal, out retValue, index);
    }

    public bool GetProperty<T>(GameType game, Enum enumVal, out T retValue, int index)
    {
        bool retBool = false;
        string key = SettingToKey(game, enumVal, index);
        // Local reads look only at _localValues. A stored value of another type still makes this
        // return true, but the out value is default(T).
        if (IsLocalProperty(enumVal) == true)
        {
            object storedValue;
            retBool = _localValues.TryGetValue(key, out storedValue);
            if (retBool == true && storedValue is T)
            {
                retValue = (T)storedValue;
            }
            else
            {
                retValue = default(T);
            }
        }
        else
        {
            // Room reads go to PhotonManager and do not see values still waiting in the queue
            // tables.
            retBool = PhotonManager.instance.GetRoomProperty(key, out retValue);
        }
        return retBool;
    }
    /// <summary>
    /// Only the two LocalSetting enums are device-local; every other enum is treated as a room
    /// property.
    /// </summary>
    private bool IsLocalProperty(Enum enumVal)
    {
        bool retValue = false;
        Type enumType = enumVal.GetType();
        if (enumType == typeof(LocalSettingString) || enumType == typeof(LocalSettingInt))
        {
            retValue = true;
        }

        return retValue;
    }

    /// <summary>
    /// Game and flow are stored as ints, so the defaults None and Lobby apply until a value is
    /// published.
    /// </summary>
    public GameType GetGame()
    {
        return (GameType)GetProperty(SettingInt.Game, (int)GameType.None);
    }

    public Flow GetFlow()
    {
        return (Flow)GetProperty(SettingInt.Flow, (int)Flow.Lobby);
    }

    /// <summary>
    /// Starts true outside a room and false inside one; once the local player is found in
    /// GetPlayers, the DriverName check decides instead.
    /// </summary>
    public bool IsDriver()
    {
        bool retBool = true;

        if (inRoom == true)
        {
            retBool = false;
        }

        PlayerData driver = GetPlayer(_playerId);
        if (driver != null)
        {
            retBool = IsDriver(driver);
        }

        return retBool;
    }

    /// <summary>
    /// With no DriverName property every player counts as driver; otherwise the stored name is
    /// hashed the same way as player ids, so letter case does not matter.
    /// </summary>
    public bool IsDriver(PlayerData player)
    {
        string driverName;
        bool retValue = true;
        if (GetProperty(SettingString.DriverName, out driverName) == true)
        {
            retValue = PlayerNameToHash(driverName) == player.id;
        }

        return retValue;
    }

    public bool IsPlayer(PlayerData player)
    {
        return (playerId == player.id);
    }

    public bool IsPlayerOnline(PlayerData player)
    {
        bool retBool = true;

        // While the live list is empty, every player counts as online. A player missing from the
        // in-game list (null from GetPlayer) is not.
        if (_livePlayers.Count > 0)
        {
            retBool = false;

            for (int loop = 0; loop < _livePlayers.Count; loop++)
            {
                if (player != null && player.id == _livePlayers[loop].id)
                {
                    retBool = true;
                    break;
                }
            }
        }

        return retBool;
    }

    /// <summary>
    /// Lobby and GameSelect always publish GameType.None; every later flow keeps the current game.
    /// </summary>
    public void SetFlow(Flow flow, bool overrideDriver = false)
    {
        GameType game = GetGame();
        switch (flow)
        {
            case Flow.Lobby:
            case Flow.GameSelect:
                game = GameType.None;
                break;
        }

        SetFlow(flow, game, overrideDriver);
    }

    public void SetFlow(Flow flow, GameType game, bool overrideDriver = false)
    {
        // Non-drivers are ignored unless overrideDriver is set; the flow and game keys go into the
        // same queue batch.
        if (IsDriver() == true || overrideDriver == true)
        {
            QueueProperty(SettingInt.Flow, (int)flow);
            QueueProperty(SettingInt.Game, (int)game);
            // Entering Game also has that game's GameFlow queue its round, step, started and
            // start-time keys.
            if (flow == Flow.Game)
            {
                GameFlow gFlow = GetGameFlow(game);
                if (gFlow != null)
                {
                    gFlow.StartGame();
                }
            }
        }
    }

    private GameFlow GetGameFlow(GameType game)
    {
        GameFlow retValue = null;
        switch (game)
        {
            case GameType.Verboten:
                retValue = verbotenFlow;
                break;

            case GameType.Categories:
                retValue = categories;
                break;

            case GameType.Dice:
                retValue = dice;
                break;

            case GameType.Sketch:
                retValue = sketch;
                break;
        }

        return retValue;
    }

    /// <summary>
    /// Runs when the flow, game or driver keys change and rebuilds the screen from room state
    /// alone.
    /// </summary>
    private void RefreshScreenStack()
    {
        string driver = GetProperty(SettingString.DriverName, (string)null);

        // A party in a room with no driver ends the current game, and everyone is sent to driver
        // selection.
        if (inRoom == true && string.IsNullOrEmpty(driver) == true)
        {
            EndGame();
            PopAllAndPushIfNotOnTop<ScreenUI_SelectDriver>();
        }
        else
        {
            Flow flow = GetFlow();
            // While a game snapshot exists, a player who joined after it is missing from it and is
            // shown the waiting screen.
            bool isLive = IsPlayerOnline(GetPlayer());
            // During GameSelect and GamePrep only the driver sees the menus; everyone else waits.
            if (isLive == true && (flow == Flow.GameSelect || flow == Flow.GamePrep) && IsDriver() == false)
            {
                isLive = false;
            }
            if (isLive == false)
            {
                PopAllAndPushIfNotOnTop<ScreenUI_Waiting>();
            }
            else
            {
                switch (flow)
                {
                    case Flow.Lobby:
                        PopAllAndPushIfNotOnTop<ScreenUI_Lobby>();
                        break;
                    case Flow.GameSelect:
                        PopAllAndPushIfNotOnTop<ScreenUI_GameSelect>();
                        break;
                    case Flow.GamePrep:
                        PopAllAndPushIfNotOnTop<ScreenUI_PrepMenu>();
                        break;
                    case Flow.TeamSelect:
                        PopAllAndPushIfNotOnTop<ScreenUI_TeamSelect>();
                        break;
                    case Flow.Countdown:
                        PopAllAndPushIfNotOnTop<ScreenUI_Countdown>();
                        break;
                    case Flow.Game:
                        {
                            PopAllAndPushIfNotOnTopGame();
                        }
                        break;
                    case Flow.WrapUp:
                        PopAllAndPushIfNotOnTop<ScreenUI_Wrapup>();
                        break;
                    case Flow.Results:
                        PopAllAndPushIfNotOnTop<ScreenUI_Results>();
                        break;
                }
            }
        }



    }

    /// <summary>
    /// Picks the game screen from the published game; GameType.None or any other value pushes
    /// nothing.
    /// </summary>
    private void PopAllAndPushIfNotOnTopGame()
    {
        switch (GetGame())
        {
            case GameType.Verboten:
                PopAllAndPushIfNotOnTop<ScreenUI_TabooGame>();
                break;


            case GameType.Categories:
                PopAllAndPushIfNotOnTop<ScreenUI_CategoryGame>();
                break;

            case GameType.Dice:
                PopAllAndPushIfNotOnTop<ScreenUI_DiceGame>();
                break;

            case GameType.Sketch:
                PopAllAndPushIfNotOnTop<BralaRia.ScreenUI_SketchGame>();
                break;
        }
    }

    /// <summary>
    /// Replaces the whole stack only when Peek&lt;T&gt; reports false, so repeated refreshes with
    /// the same flow leave the screen alone; returns true when the stack was replaced.
    /// </summary>
    private bool PopAllAndPushIfNotOnTop<T>() where T : ScreenUI
    {
        bool retBool = false;
        if (ScreenManager.instance.Peek<T>() == false)
        {
            ScreenManager.instance.PopAllScreens();
            ScreenManager.instance.PushScreen<T>();
            ScreenManager.instance.Flush();
            retBool = true;
        }

        return retBool;
    }

    public void EnterLobby(bool isOffline)
    {
        if (isOffline == true)
        {
            PhotonManager.instance.ConnectOffline();
        }
        else
        {
            // Region comes from the in-memory local settings, falling back to an empty string when
            // none was queued this session.
            string region = GetProperty(LocalSettingString.Region, string.Empty);
            PhotonManager.instance.Connect(region);
        }
    }

    /// <summary>
    /// Names are hashed lowercased, so two names that differ only in case share one id.
    /// </summary>
    private void OnPlayerNameUpdated(string playerName)
    {
        QueueProperty(LocalSettingString.PlayerName, playerName);
        _playerId = PlayerNameToHash(playerName);
    }
    
    public void Disconnect()
    {
        PhotonManager.instance.Disconnect();
    }

    /// <summary>
    /// This is a lazy update since we want to be positive we are connected to photon.
    /// </summary>
    public void Join(string playerName, string roomName, bool isCreator)
    {
        // The room name is remembered on this device only for rooms created online.
        if (isCreator == true && isOfflineMode == false)
        {
            QueueProperty(LocalSettingString.PlayerRoomName, roomName);
        }

        // Read by OnLoginStep once the room has been entered.
        _pendingCreate = isCreator;

        if (isCreator == true)
        {
            PhotonManager.instance.CreateRoom(playerName, roomName);
        }
        else
        {
            PhotonManager.instance.JoinRoom(playerName, roomName);
        }
    }

    /// <summary>
    /// Rebuilds from the indexed InGamePlayerName keys 0 to count minus one; a count of 0 leaves
    /// the list empty, so GetPlayers falls back to the live list.
    /// </summary>
    private void RefreshGameList()
    {
        int gameTotal = GetProperty(SettingInt.InGamePlayerCount, 0);

        _inGamePlayers.Clear();

        if (gameTotal > 0)
        {
            for (int loop = 0; loop < gameTotal; loop++)
            {
                var playerName = GetProperty(SettingString.InGamePlayerName, string.Empty, loop);
                if (string.IsNullOrEmpty(playerName) == true)
                {
                    Debug.LogError("Encounted empty player name - skipping entry");
                }
                else
                {
                    _inGamePlayers.Add(new PlayerData(playerName));
                }
            }
        }
    }

    /// <summary>
    /// Returns the stored list itself, not a copy, so callers see later rebuilds and any change
    /// they make alters controller state.
    /// </summary>
    public List<PlayerData> GetPlayers()
    {
        var players = _inGamePlayers;



        if (players.Count == 0)
        {
            players = _livePlayers;
        }
        return players;
    }

    public PlayerData GetPlayer()
    {
        return GetPlayer(_playerId);
    }

    public PlayerData GetPlayer(int id)
    {
        PlayerData retValue = null;
        List<PlayerData> players = GetPlayers();
        for (int loop = 0; loop < players.Count; loop++)
        {
            if (id == players[loop].id)
            {
                retValue = players[loop];
                break;
            }
        }

        return retValue;
    }

    /// <summary>
    /// Rebuilds the live player list when the Photon players change and clears the driver if they left.
    /// </summary>
    private void OnPhotonPlayersChanged()
    {
        // Players are compared by name hash; any id that appears or vanishes counts as a change.
        bool hasPlayerListChanged = false;

        // Easier to compare integers
        List<int> ids = new List<int>();

        List<int> oldIds = new List<int>();

        for (int loop = 0; loop < _livePlayers.Count; loop++)
        {
            oldIds.Add(_livePlayers[loop].id);
        }

        for (int loop = 0; loop < PhotonManager.instance.players.Length; loop++)
        {
            int idHash = PlayerNameToHash(PhotonManager.instance.players[loop].NickName);
            ids.Add(idHash);

            // Any join or leave sets the flag; it triggers a rebuild of the list and a fresh
            // driver check.
            if (oldIds.Contains(idHash) == false)
            {
                hasPlayerListChanged = true;
            }
        }

        // This second pass catches players who left, which the first pass cannot see.
        for (int loop = 0; loop < oldIds.Count; loop++)
        {
            if (ids.Contains(oldIds[loop]) == false)
            {
                hasPlayerListChanged = true;
                break;
            }
        }

        if (hasPlayerListChanged == true)
        {
            // Refresh Player Names (Also will help us pickup PlayerPrefs for local player)
            _livePlayers.Clear();
            for (int loop = 0; loop < PhotonManager.instance.players.Length; loop++)
            {
                string playerName = PhotonManager.instance.players[loop].NickName;
                _livePlayers.Add(new PlayerData(playerName));
            }

            // Update Driver if they left.
            bool hasDriver = false;
            for (int loop = 0; loop < _livePlayers.Count; loop++)
            {
                // IsDriver(player) is true for everyone while no DriverName exists, so the driver
                // is cleared only when a name is stored and no live player matches it.
                if (IsDriver(_livePlayers[loop]) == true)
                {
                    hasDriver = true;
                    break;
                }
            }

            // Delete Driver to trigger a new flow.
            if (hasDriver == false)
            {
                // An empty DriverName is a screen-flow key change, so every client's
                // RefreshScreenStack moves to driver selection.
                QueueProperty(SettingString.DriverName, string.Empty);
            }
        }

        // Raised on every call, even without a change; the empty list matches no state key in
        // Contains.
        OnRoomUpdated(new List<string>());
    }

    public string GetLocalSettingDefault(LocalSettingString enumVal)
    {
        return GetLocalSettingDefault(GameType.None, enumVal);
    }

    /// <summary>
    /// PlayerPrefs.GetString returns an empty string when the key was never saved.
    /// </summary>
    public string GetLocalSettingDefault(GameType game, LocalSettingString enumVal)
    {
        return PlayerPrefs.GetString(SettingToKey(game, enumVal));
    }

    public int GetLocalSettingDefault(LocalSettingInt enumVal, int defaultValue)
    {
        return GetLocalSettingDefault(GameType.None, enumVal, defaultValue);
    }

    /// <summary>
    /// The HasKey check lets defaultValue stand when nothing was saved, because a stored 0 is a
    /// valid value.
    /// </summary>
    public int GetLocalSettingDefault(GameType game, LocalSettingInt enumVal, int defaultValue)
    {
        int retValue = defaultValue;
        string key = SettingToKey(game, enumVal);
        if (PlayerPrefs.HasKey(key) == true)
        {
            retValue = PlayerPrefs.GetInt(key);
        }
        return retValue;
    }

    /// <summary>
    /// This will show the dialog on all instances of this application.
    /// </summary>
    public void RequestDialog(bool isShow, bool isError = false, string message = "")
    {
        // Raises OnDialog on this instance; OnPhotonDialog forwards Photon's dialogs through the
        // same event.
        OnDialog(isShow, isError, message);
    }
    #endregion PublicMethods

    #region EventListeners
    #region PhotonEventListeners
    private void OnPhotonDialog(bool isShow, bool isError, string message)
    {
        OnDialog(isShow, isError, message);
    }

    /// <summary>
    /// Rebuilds the in-game list before refreshing screens, so the online check in
    /// RefreshScreenStack sees the new snapshot; every changed key is then passed on to
    /// OnRoomUpdated listeners such as GameFlow.
    /// </summary>
    private void OnRoomPropertiesUpdated(Hashtable propertiesThatChanged)
    {
        bool needRefreshScreen = false;
        for (int index = 0; index < _screenFlowKeys.Count; index++)
        {
            if (propertiesThatChanged.ContainsKey(_screenFlowKeys[index]) == true)
            {
                needRefreshScreen = true;
                break;
            }
        }

        if (propertiesThatChanged.ContainsKey(_inGameKey) == true)
        {
            RefreshGameList();
        }

        if (needRefreshScreen == true)
        {
            RefreshScreenStack();
        }

        var keys = new List<string>();
        foreach (var realKey in propertiesThatChanged.Keys)
        {
            keys.Add((string)realKey);
        }
        OnRoomUpdated(keys);
    }
    #endregion PhotonEventListeners
    #endregion EventListeners

    #region Unity
    private void Awake()
    {
        // Keys are computed once here so each room update compares against ready strings; OnStart
        // waits for the ScreenManager to start.
        ScreenManager.instance.OnManagerStarted += OnStart;

        _screenFlowKeys.Add(SettingToKey(GameType.None, SettingInt.Game, InvalidIndex));
        _screenFlowKeys.Add(SettingToKey(GameType.None, SettingInt.Flow, InvalidIndex));
        _screenFlowKeys.Add(SettingToKey(GameType.None, SettingString.DriverName, InvalidIndex));

        _inGameKey = SettingToKey(GameType.None, SettingInt.InGamePlayerCount, InvalidIndex);
    }

    private void OnStart()
    {
        // Handlers are attached before Init so that events raised during initialisation reach
        // them.
        PhotonManager.instance.OnDialog += OnPhotonDialog;
        PhotonManager.instance.OnLoginStep += OnLoginStep;
        PhotonManager.instance.OnRoomPropertiesUpdated += OnRoomPropertiesUpdated;
        PhotonManager.instance.OnPlayersChanged += OnPhotonPlayersChanged;
        PhotonManager.instance.OnPlayerNameUpdated += OnPlayerNameUpdated;

        PhotonManager.instance.Init();
    }

    private void OnLoginStep(PhotonManager.Login loginStep)
    {
        switch (loginStep)
        {
            case PhotonManager.Login.Disconnected:
                {
                    // A party that was left takes its in-game list along.
                    _inGamePlayers.Clear();
                }
                break;

            case PhotonManager.Login.InLobby:
            case PhotonManager.Login.InRoomBegin:
                {
                    // Reaching the lobby or starting to enter a room resets the flow to Lobby,
                    // which is published only if IsDriver allows it.
                    SetFlow(Flow.Lobby);
                }
                break;

            case PhotonManager.Login.InRoom:
                {
                    // Publishes this player's icon and colour indexed by their name hash; the
                    // values come from _localValues and default to 0.
                    QueueProperty(SettingInt.PlayerIcon, GetProperty(LocalSettingInt.PlayerIcon, 0), _playerId);
                    QueueProperty(SettingInt.PlayerColor, GetProperty(LocalSettingInt.PlayerColor, 0), _playerId);

                    if (_pendingCreate == true)
                    {
                        // The creator names itself driver; the override is needed because the
                        // queued DriverName is not yet in the room, so IsDriver cannot confirm it.
                        QueueProperty(SettingString.DriverName, PhotonManager.instance.playerName);
                        SetFlow(Flow.GameSelect, true);
                        _pendingCreate = false;
                    }
                }
                break;
        }

        // Runs for every login step, including ones the switch does not handle.
        RefreshLobby(loginStep);
    }

    private void RefreshLobby(PhotonManager.Login loginStep)
    {
        if (ScreenManager.instance.StackContains<ScreenUI_Lobby>() == true)
        {
            ScreenManager.instance.GetScreen<ScreenUI_Lobby>().RefreshUi(loginStep);
        }
    }

    private void Update()
    {
        // Hands the filled table to Photon and flips to the other one, then clears that new
        // target, which is the table sent one flush earlier; the table just sent stays intact
        // until the following flush.
        if (_properties.Count > 0)
        {
            // Copy data over.
            Hashtable toProcess = _properties;

            // Clear original.
            _isAlt = !_isAlt;
            _properties.Clear();

            // Update data.
            PhotonManager.instance.UpdateRoomProperties(toProcess);
        }
    }
    #endregion Unity

    #region Static Methods
    /// <summary>
    /// Tiny helper to determine if we should be doing something with a key.
    /// </summary>
    public static bool Contains(string key, List<string> changed)
    {
        // A null list means every key changed; an empty list means none did.
        bool retBool = false;
        if (changed == null || changed.Contains(key) == true)
        {
            retBool = true;
        }

        return retBool;
    }

    public static int PlayerNameToHash(string playerName)
    {
        // Lowercases first, so ids ignore letter case.
        return Animator.StringToHash(playerName.ToLower());
    }
    #endregion Static Methods

    /// <summary>
    /// Allows a class to encapsulate the data for easier access.
    /// </summary>
    public class PlayerData
    {
        #region Members
        private int _id;
        private string _name;
        #endregion Members

        #region PublicProperties
        public int id
        {
            get
            {
                return _id;
            }
        }

        public string name
        {
            get
            {
                return _name;
            }
        }
        #endregion PublicProperties

        #region PublicMethods

        #region Static
        /// <summary>
        /// The id is fixed at construction from the name, using the same hash as PlayerNameToHash.
        /// </summary>
        public PlayerData(string name)
        {
            _name = name;
            _id = PlayerNameToHash(_name);
        }
        #endregion Static

        #endregion PublicMethods
    }
    /// <summary>
    /// Verboten, Categories and Sketch go through Countdown first; Dice and any other game go
    /// straight to Game, which also starts the matching GameFlow if there is one.
    /// </summary>
    public void StartGame()
    {
        Flow flow = Flow.Game;

        switch (GetGame())
        {
            case GameType.Verboten:
            case GameType.Categories:
            case GameType.Sketch:
                flow = Flow.Countdown;
                break;

            case GameType.Dice:
                flow = Flow.Game;
                break;
        }

        SetFlow(flow);

        // The driver snapshots the party: the count comes from the live list and each name from
        // Photon's player array at the same position, stored as InGamePlayerName index 0, 1, 2 and
        // so on.
        if (IsDriver() == true)
        {
            int total = _livePlayers.Count;
            QueueProperty(SettingInt.InGamePlayerCount, total);

            for (int loop = 0; loop < total; loop++)
            {
                QueueProperty(SettingString.InGamePlayerName, PhotonManager.instance.players[loop].NickName, loop);
            }
        }
    }

    public void EndGame()
    {
        // Driver only: a count of 0 empties the in-game list on every client once it arrives, and
        // the game's Started flag and its own keys are reset.
        if (IsDriver() == true)
        {
            QueueProperty(SettingInt.InGamePlayerCount, 0);

            GameType game = GetGame();
            QueueProperty(game, GameFlow.GameInt.Started, 0, InvalidIndex);
            GameFlow gameFlow = GetGameFlow(game);
            if (gameFlow != null)
            {
                gameFlow.ClearKeys();
            }
        }
    }

    /// <summary>
    /// Matches the current Photon region against either token of each entry; returns an empty
    /// string when none matches.
    /// </summary>
    public string GetRegionName()
    {
        string retValue = string.Empty;
        string token = PhotonManager.instance.region;
        for (int loop = 0; loop < regionData.regions.Length; loop++)
        {
            if (regionData.regions[loop].token == token || regionData.regions[loop].tokenAdj == token)
            {
                retValue = regionData.regions[loop].name;
                break;
            }
        }

        return retValue;
    }
}
