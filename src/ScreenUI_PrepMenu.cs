/*
 * Builds the pre-game settings panel for the currently selected game. On each show it returns the
 * old value setters to the pool and creates one pooled ValueSetterUi for each setting the game
 * uses. Each setter starts from a stored per-game value or from a default. Back or menu saves the
 * values per game and returns to game selection. Play or next saves them and then passes the same
 * values to the chosen game's Prep. The play button stays disabled while fewer players are present
 * than the game's minimum, and this is rechecked on each room update while enabled.
 */
using UnityEngine;
using System.Collections.Generic;
using TMPro;
using GameDatas;

public class ScreenUI_PrepMenu : ScreenUI
{
    [SerializeField] private TextMeshProUGUI _headerTextUi = null;
    [SerializeField] private ValueSetterUi _setterPrefab = null;
    [SerializeField] private Transform _setterParent = null;
    [SerializeField] private GameObject _offlineEnableHandle = null;
    [SerializeField] private CustomButtonUI _playButtonUi = null;

    private List<ValueSetterUi> _setterUis = new List<ValueSetterUi>();
    private string _defaultPlayText = string.Empty;

    /// <summary>
    /// Holds -1 until the first show. Any value of 0 or less turns the player-count check off.
    /// </summary>
    private int _minPlayerCount = -1;

    protected override void ScreenAwake()
    {
        base.ScreenAwake();
        FlowController.instance.OnRoomUpdated += OnRoomUpdated;
    }

    private void OnRoomUpdated(List<string> keys)
    {
        if(_isEnabled) {
            RefreshNextButton();
        }
    }

    public override void Show(bool doShow)
    {
        base.Show(doShow);
        if(doShow)
        {
            // Setters from the previous show go back to the pool first, so showing the screen
            // again or switching games does not pile up rows.
            UtilsGameObjects.Pool<ValueSetterUi>(_setterUis);
            _setterUis.Clear();
            GameData data = FlowController.instance.gameData.GetData(FlowController.instance.GetGame());
            _headerTextUi.text = data.name;

            _minPlayerCount = data.minimumPlayerCount;

            switch(data.game)
            {
                case GameType.Verboten:
                    // The random 0 to 999 is only the default; a value stored for this game takes
                    // its place.
                    AddButton(FlowController.LocalSettingInt.DefaultSeed, "Randomizer #", UnityEngine.Random.Range(0, 1000), 1);
                    AddButton(FlowController.LocalSettingInt.DefaultStartIndex, "Card #", 0, 1);
                    AddButton(FlowController.LocalSettingInt.DefaultTimer, "Timer <size=66%>(in seconds)</size>", VerbotenFlow.DefaultRoundDuration, 0);
                    _defaultPlayText = "Pick Teams";
                    break;

                case GameType.Categories:
                    AddButton(FlowController.LocalSettingInt.DefaultSeed, "Randomizer #", UnityEngine.Random.Range(0, 1000), 1);
                    AddButton(FlowController.LocalSettingInt.DefaultStartIndex, "Round #", 0, 1);
                    AddButton(FlowController.LocalSettingInt.DefaultTimer, "Timer <size=66%>(in seconds)</size>", CategoriesFlow.DefaultRoundDuration, 0);
                    _defaultPlayText = "Start Game";
                    break;

                case GameType.Dice:
                    // Dice keeps its dice count under the DefaultStartIndex key, so SaveValues and
                    // Next read the count from that key.
                    AddButton(FlowController.LocalSettingInt.DefaultStartIndex, "Dice Count", DiceFlow.DefaultDiceAmount, 0);
                    _defaultPlayText = "Start Game";
                    break;

                case GameType.Sketch:
                    AddButton(FlowController.LocalSettingInt.DefaultSeed, "Randomizer #", UnityEngine.Random.Range(0, 1000), 1);
                    AddButton(FlowController.LocalSettingInt.DefaultStartIndex, "Clue #", 0, 1);
                    AddButton(FlowController.LocalSettingInt.DefaultTimer, "Timer <size=66%>(in seconds)</size>", SketchFlow.DefaultRoundDuration, 0);
                    _defaultPlayText = "Pick Teams";
                    break;
            }
            _offlineEnableHandle.SetActive(FlowController.instance.isOfflineMode);
            RefreshNextButton();
        }
    }

    private void RefreshNextButton()
    {
        bool canBePressed = true;
        string text = _defaultPlayText;
        // Example: a minimum of 4 with 3 players gives 4 - 3 = 1 > 0, so the button is disabled
        // and reads "4 Player minimum". At 4 or more players the default text returns.
        if(_minPlayerCount > 0 && _minPlayerCount - FlowController.instance.GetPlayers().Count > 0) {
            canBePressed = false;
            text = string.Format("{0} Player minimum", _minPlayerCount);
        }
        _playButtonUi.interactable = canBePressed;
        _playButtonUi.SetText(text);
    }

    private void AddButton(FlowController.LocalSettingInt setting, string displayName, int defaultVal = 0, int valOffset = 0)
    {
        int storedVal = FlowController.instance.GetLocalSettingDefault(FlowController.instance.GetGame(), setting, defaultVal);
        ValueSetterUi setterUi = PoolManager.instance.GetPoolable<ValueSetterUi>(_setterPrefab);
        setterUi.cachedTransform.SetParent(_setterParent, false);
        // Each new setter goes above the earlier ones, so the hierarchy order is the reverse of
        // the AddButton calls.
        setterUi.cachedTransform.SetAsFirstSibling();
        // The key is the enum name, which GetButtonValue matches through ToString.
        setterUi.Set(setting.ToString(), displayName, storedVal, valOffset);
        _setterUis.Add(setterUi);
    }

    private int GetButtonValue(System.Enum enumVal)
    {
        return GetButtonValue(enumVal.ToString());
    }

    /// <summary>
    /// Linear search by key. A setting with no setter on this panel returns 0; for Dice, for
    /// example, the timer and seed both come back as 0.
    /// </summary>
    private int GetButtonValue(string settingName)
    {
        int found = 0;
        for(int i = 0; i < _setterUis.Count; i++) {
            if(_setterUis[i].key == settingName) {
                found = _setterUis[i].GetValue();
                break;
            }
        }
        return found;
    }

    public override void OnButtonPressed(string buttonName)
    {
        base.OnButtonPressed(buttonName);
        switch(buttonName.ToLower())
        {
            case "back":
            case "menu":
            case "toolmenu":
                SaveValues();
                FlowController.instance.SetFlow(FlowController.Flow.GameSelect, false);
                break;

            case "play":
            case "next":
                SaveValues();
                Next();
                break;
        }
    }

    private void SaveValues()
    {
        // All three values are read for every game, but only the settings each game actually shows
        // are queued. This keeps the 0 placeholders from overwriting stored values.
        int timer = GetButtonValue(FlowController.LocalSettingInt.DefaultTimer);
        int startIndex = GetButtonValue(FlowController.LocalSettingInt.DefaultStartIndex);
        int randSeed = GetButtonValue(FlowController.LocalSettingInt.DefaultSeed);
        GameType game = FlowController.instance.GetGame();
        switch(game)
        {
            case GameType.Verboten:
            case GameType.Categories:
            case GameType.Sketch:
                FlowController.instance.QueueProperty<int>(game, FlowController.LocalSettingInt.DefaultTimer, timer, FlowController.InvalidIndex);
                FlowController.instance.QueueProperty<int>(game, FlowController.LocalSettingInt.DefaultStartIndex, startIndex, FlowController.InvalidIndex);
                FlowController.instance.QueueProperty<int>(game, FlowController.LocalSettingInt.DefaultSeed, randSeed, FlowController.InvalidIndex);
                break;

            case GameType.Dice:
                FlowController.instance.QueueProperty<int>(game, FlowController.LocalSettingInt.DefaultStartIndex, startIndex, FlowController.InvalidIndex);
                break;

            case GameType.Dadgummit:
                break;

            case GameType.Videophone:
                break;
        }

    }

    private void Next()
    {
        int timer = GetButtonValue(FlowController.LocalSettingInt.DefaultTimer);
        int startIndex = GetButtonValue(FlowController.LocalSettingInt.DefaultStartIndex);
        int randSeed = GetButtonValue(FlowController.LocalSettingInt.DefaultSeed);
        // Each game's Prep gets the values straight from the setters. Dice receives only its dice
        // count, read from the DefaultStartIndex setter.
        switch(FlowController.instance.GetGame())
        {
            case GameType.Verboten:
                FlowController.instance.verbotenFlow.Prep(timer, startIndex, randSeed);
                break;

            case GameType.Categories:
                FlowController.instance.categories.Prep(timer, startIndex, randSeed);
                break;

            case GameType.Dice:
                FlowController.instance.dice.Prep(startIndex);
                break;

            case GameType.Sketch:
                FlowController.instance.sketch.Prep(timer, startIndex, randSeed);
                break;

            case GameType.Dadgummit:
                break;

            case GameType.Videophone:
                break;
        }
    }
}
