/*
 * Fills a pooled player badge from FlowController data. The player's chosen color tints the
 * graphics, a contrasting overlay color is picked, the chosen icon sprite is set, and the name,
 * score lines and winner crowns are written. Each part runs only when its inspector references are
 * present, so one prefab can show any subset of them. Display also records the name it used, both
 * plain and colorized, which other code reads back through the two getters.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class PlayerIconUi : PoolableUI
{
#pragma warning disable 0649 // Field is never assigned

    [SerializeField] private Graphic[] _colorableGraphics = null;
    [SerializeField] private Graphic[] _colorableGraphicsOverlays = null;
    [Space, SerializeField] private Image[] _iconImageUis = null;
    [Space, SerializeField, Tooltip("Include {0} for pouring in name.")] 
    private string _nameFormatString = "{0}";
    [SerializeField] private TextMeshProUGUI[] _nameTextUis = null;
    [Space, SerializeField] private GameObject _otherEnableHandle = null;
    [SerializeField, Tooltip("Include {0} for pouring totalscore and {1} for last round score.")]
    private string _otherFormatString0 = "Total: {0}";
    [SerializeField] private TextMeshProUGUI[] _otherTextUis0 = null;
    [SerializeField, Tooltip("Include {0} for pouring totalscore and {1} for last round score.")] 
    private string _otherFormatString1 = "Round: {1}";
    [SerializeField] private TextMeshProUGUI[] _otherTextUis1 = null;
    [Space, SerializeField] private GameObject[] _crownEnableHandles = null;

#pragma warning restore 0649 // Field assigned to null

    public string nameFormatString
    {
        set{ _nameFormatString = value; }
    }

    /// <summary>
    /// These stay empty until a Display call runs with name text objects present.
    /// </summary>
    private string _lastName = string.Empty;
    private string _lastNameWithColor = string.Empty;
    public string lastNameUsed
    {
        get { return _lastName; }
    }
    public string lastNameUsedWithColor
    {
        get { return _lastNameWithColor; }
    }

    public void Display(FlowController.PlayerData player, GameType game, 
        bool nameUseYou, string overrideOther0, string overrideOther1)
    {
        // Color and icon settings are looked up under GameType.None, with 0 as the fallback index,
        // so they are shared across games. Scores and the winner flag are looked up under the game
        // passed in.
        var id = player.id;

        //sync ui
        var colorIndex = FlowController.instance.GetProperty<int>(GameType.None,
            FlowController.SettingInt.PlayerColor, 0, id);
        {
            //graphics
            var colorData = FlowController.instance.iconData.colors[colorIndex];

            if (_colorableGraphics != null || _colorableGraphicsOverlays != null)
            {
                for (int i = 0; i < _colorableGraphics.Length; i++)
                {
                    _colorableGraphics[i].color = colorData.color;
                }

                var overlayColor = Color.white;
                // Colors flagged as dark-text get black overlays and all others get white, so the
                // overlays contrast with the tint.
                if (colorData.isDarkText)
                { overlayColor = Color.black; }
                for (int i = 0; i < _colorableGraphicsOverlays.Length; i++)
                {
                    _colorableGraphicsOverlays[i].color = overlayColor;
                }
            }
        }
        if (_iconImageUis != null && _iconImageUis.Length > 0)
        {
            var iconIndex = FlowController.instance.GetProperty<int>(GameType.None, 
                FlowController.SettingInt.PlayerIcon, 0, id);
            var iconSprite = FlowController.instance.iconData.icons[iconIndex];
            for (int i = 0; i < _iconImageUis.Length; i++)
            {
                _iconImageUis[i].sprite = iconSprite;
            }
        }
        if (_nameTextUis != null && _nameTextUis.Length > 0)
        {
            var playerName = player.name;
            // The "You" replacement applies only when it is requested and FlowController.IsPlayer
            // returns true for this entry. In that case the recorded last name is "You" as well.
            if (nameUseYou && FlowController.instance.IsPlayer(player))
            { playerName = "You"; }
            var formattedName = string.Format(_nameFormatString, playerName);
            for (int i = 0; i < _nameTextUis.Length; i++)
            {
                _nameTextUis[i].text = formattedName;
            }
            _lastName = playerName;
            _lastNameWithColor = FlowController.instance.iconData.Colorize(playerName, colorIndex, false);
        }
        if (_otherEnableHandle != null)
        {
            // Score lines show only for a real game. Passing GameType.None hides them without
            // reading any scores.
            var isOtherVisible = (GameType.None != game);
            _otherEnableHandle.SetActive(isOtherVisible);

            if (isOtherVisible)
            {
                var totalScore = FlowController.instance.GetProperty<int>(game,
                    FlowController.SettingInt.TotalScore, 0, id);
                var latest = FlowController.instance.GetProperty<int>(game,
                    FlowController.SettingInt.LastestScore, 0, id);

                AssignString(_otherTextUis0, _otherFormatString0, overrideOther0,
                    totalScore, latest);

                AssignString(_otherTextUis1, _otherFormatString1, overrideOther1,
                    totalScore, latest);
            }
        }
        if (_crownEnableHandles != null && _crownEnableHandles.Length > 0)
        {
            var isWinner = FlowController.instance.GetProperty<int>(game, 
                FlowController.SettingInt.PlayerWinner, 0, id) == 1;

            for (int i = 0; i < _crownEnableHandles.Length; i++)
            {
                _crownEnableHandles[i].SetActive(isWinner);
            }
        }
    }

    private void AssignString(TextMeshProUGUI[] textUis, string format, 
        string overrideFormat, int score, int latest)
    {
        if (textUis != null && textUis.Length > 0)
        {
            var scoreFormat = format;
            // A non-blank override replaces the inspector format; a blank or whitespace override
            // keeps the inspector format. Example: with total 12 and latest 3, "Round: {1}" gives
            // "Round: 3" and "Total: {0}" gives "Total: 12".
            if (!string.IsNullOrWhiteSpace(overrideFormat))
            { scoreFormat = overrideFormat; }

            var finalString = string.Format(scoreFormat, score, latest);
            for (int i = 0; i < textUis.Length; i++)
            {
                textUis[i].text = finalString;
            }
        }
    }
}
