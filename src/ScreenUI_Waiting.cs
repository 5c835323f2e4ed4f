using UnityEngine;
using TMPro;

/// <summary>
/// The waiting screen
/// </summary>
public class ScreenUI_Waiting : ScreenUI
{
    #region internal
    [SerializeField]
    TextMeshProUGUI _messageTextUi;

    [SerializeField]
    TextMeshProUGUI _regionTextUi;

    [SerializeField] 
    TextMeshProUGUI _partyTextUi;

    [SerializeField]
    string[] _quips;
    #endregion

    /// <summary>
    /// Awake
    /// </summary>
    protected override void ScreenAwake()
    {
        base.ScreenAwake();

        FlowController.instance.OnRoomUpdated += OnRoomUpdated;
    }

    /// <summary>
    /// Room is changed (e.g, does our driver to stay valid?)
    /// </summary>
    void OnRoomUpdated(System.Collections.Generic.List<string> keys)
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
        // Server label
        string server = FlowController.instance.GetRegionName();
        _regionTextUi.text = string.Format("Region <b>{0}</b>", server);

        // Party label
        string party = FlowController.instance.roomName;
        _partyTextUi.text = string.Format("In Party <b>\"{0}\"</b>", party);

        // Find game name
        GameDatas.GameData data = FlowController.instance.gameData.GetData(FlowController.instance.GetGame());

        // For the player doing setup (main zone), show specific waiting text
        if (FlowController.instance.IsPlayerOnline(FlowController.instance.GetPlayer()))
        {
            // Placeholders: {0} quip, {1} driver name, {2} game name.
            string content = "<b>{0}</b>\n\n{1} is setting up {2}";

            FlowController.Flow currentFlow = FlowController.instance.GetFlow();
            if (currentFlow == FlowController.Flow.GameSelect)
            {
                // During game select no game is chosen yet, so the message names none.
                content = "<b>{0}</b>\n\n{1} is picking a game to play";
            }

            // _quips must not be empty, or the index is out of range.
            string quip = _quips[Random.Range(0, _quips.Length)];

            string driver = FlowController.instance.GetProperty<string>(GameType.None, FlowController.SettingString.DriverName, string.Empty, FlowController.InvalidIndex);
            _messageTextUi.text = string.Format(content, quip, driver, data.name);
        }
        else
        {
            string content = "<b>Welcome!</b>\n\nThe party is in the middle of {0} - you'll be joining in next round.";

            FlowController.Flow currentFlow = FlowController.instance.GetFlow();
            if (currentFlow == FlowController.Flow.Results)
            {
                content = "<b>Almost there!</b>\n\nThe party is wrapping up their game of {0}.";
            }

            _messageTextUi.text = string.Format(content, data.name);
        }
    }
}
