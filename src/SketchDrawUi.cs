using TMPro;
using UnityEngine;

/// <summary>
/// Individual UI for supporting individual selection elsehwere on the UI
/// </summary>
public class SketchDrawUi : MonoBehaviour
{
    /// <summary>
    /// The values are used as indexes into _optionButtonUis, so their order must match that array.
    /// </summary>
    public enum Option
    {
        Draw = 0,
        Erase,
        Clear
    }

    #region internal
    [SerializeField]
    SketchDisplayElement _displayElement;

    [SerializeField]
    TextMeshProUGUI _headerTextUi;

    /// <summary>
    /// The header text set up in the editor is read once in Awake and reused as the format: {0} is
    /// the one-based card number and {1} the word.
    /// </summary>
    string _headerFormatString = string.Empty;


    [SerializeField]
    SketchImageUi _sketchImageUi;

    [SerializeField]
    float _updateFrequency = 0.5f;
    float _updateT = 0f;
    #endregion

    #region options
    [SerializeField]
    OptionButtonUi _drawButtonUi;

    [SerializeField]
    OptionButtonUi _eraseButtonUi;

    [SerializeField]
    OptionButtonUi _clearButtonUi;

    OptionButtonUi[] _optionButtonUis;
    #endregion

    /// <summary>
    /// Awake
    /// </summary>
    private void Awake()
    {
        // Cache the format string
        _headerFormatString = _headerTextUi.text;

        // List our buttons for interaction
        _optionButtonUis = new OptionButtonUi[] {_drawButtonUi, _eraseButtonUi, _clearButtonUi};

        // Blank sketch
        SketchData data = new SketchData();
        // Decoding only the size gives a blank sketch of that size.
        data.Decode(SketchFlow.SketchSize.ToString());

        _sketchImageUi.SetSketch(data);


        // Listen for index change
        _displayElement.OnIndexUpdated += OnIndex;
    }

    /// <summary>
    /// Index update
    /// </summary>
    void OnIndex(int index, bool instant)
    {
        // Update the text right away
        WordData card = FlowController.instance.sketch.GetCardData(index);
        // index is zero-based, so card 0 shows as 1; a step past the downloaded cards shows no word.
        _headerTextUi.text = string.Format(_headerFormatString, index + 1, (card != null) ? card.word : string.Empty);
        
        // Each new card starts with an empty drawing.
        _sketchImageUi.ClearAll();
    }

    /// <summary>
    /// Change sketching tool
    /// </summary>
    public void OnOptionSelected(Option option)
    {
        for (int o = 0; o < _optionButtonUis.Length; o++)
        {
            // Check if True/False
            bool isSelected = (o == (int)option);

            _optionButtonUis[o].Select(isSelected);
        }

        // Clear control
        switch (option)
        {
            case Option.Draw: _sketchImageUi.SetDrawing(true); break;
            case Option.Erase: _sketchImageUi.SetDrawing(false); break;
            case Option.Clear: _sketchImageUi.ClearAll(); break;
        }
    }

    /// <summary>
    /// Update
    /// </summary>
    private void Update()
    {
        // The timer goes up by the Global time-scaled delta, so it runs at that scale.
        float adjustedDelta = UtilsTime.AdjustDeltaTime(Time.deltaTime, GameConstants.TimeTypes.Global);

        _updateT += adjustedDelta;
        if (_updateT >= _updateFrequency)
        {
            // The timer resets to zero instead of carrying over the extra time, so sends are
            // spaced at least _updateFrequency apart.
            _updateT = 0f;

            // A drawing is sent only when it has changed since the last send, which limits network
            // traffic to one update per interval.
            if (_sketchImageUi.isPending)
            {
                // Apply properties
                FlowController.instance.QueueProperty<string>(GameType.Sketch, SketchFlow.SketchString.DrawingData, _sketchImageUi.Encode(), FlowController.InvalidIndex);
            }
        }
    }
}
