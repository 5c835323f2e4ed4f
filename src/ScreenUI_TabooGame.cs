using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;

/// <summary>
/// Game screen
/// </summary>
public class ScreenUI_TabooGame : ScreenUI
{
    #region internal
    [SerializeField]
    VerbotenDisplayElement[] _displayElements;

    [SerializeField]
    TimerUi _timerUi;

    [SerializeField] 
    BuzzerUi _buzzerUi;

    [SerializeField]
    CardUi _cardPrefabUi;

    [SerializeField] 
    GameObject _skipEnableHandle;

    [SerializeField]
    TextMeshProUGUI _skipTextUi;

    [SerializeField]
    GameObject _flagEnableHandle;

    [SerializeField]
    TextMeshProUGUI _flagTextUi;

    [SerializeField]
    float _flagDuration = 1f;

    List<CardUi> _cardUis = new List<CardUi>();

    bool _isBuzzing = true;

    bool _isTimeUp;
    #endregion

    /// <summary>
    /// Awake
    /// </summary>
    protected override void ScreenAwake()
    {
        base.ScreenAwake();
    }

    /// <summary>
    /// Show the menu remotely
    /// </summary>
    public override void Show(bool doShow)
    {
        base.Show(doShow);

        // Cleared on both show and hide, so each round starts with no cards, no teams and no flag
        // message.
        ClearScreen();
    }

    /// <summary>
    /// Clear UI
    /// </summary>
    void ClearScreen()
    {
        UtilsGameObjects.Pool<CardUi>(_cardUis);
        _cardUis.Clear();

        // Disable all interactable slots
        for (int d = 0; d < _displayElements.Length; d++)
        {
            _displayElements[d].SetTeam(VerbotenFlow.Team.None);
        }

        // Cancel animations
        if (_flagRoutine != null)
        {
            StopCoroutine(_flagRoutine);
            _flagRoutine = null;
        }

        _flagEnableHandle.SetActive(false);
        _isTimeUp = false;
    }

    /// <summary>
    /// Set the round card pack
    /// </summary>
    public void SetIndex(int index, VerbotenFlow.Team team)
    {
        // Every display element gets the team and index; elements not meant for that team react to
        // this themselves.
        for (int d = 0; d < _displayElements.Length; d++)
        {
            _displayElements[d].SetTeam(team);
            _displayElements[d].SetIndex(index);

            _displayElements[d].SetInteractable(true);
        }

        // Final card info?
        RefreshSkipText();
    }

    
    /// <summary>
    /// Detect stepping
    /// </summary>
    public void OnStep()
    {
        // Input is locked after a move until SetIndex deals the next card.
        for (int d = 0; d < _displayElements.Length; d++)
        {
            _displayElements[d].SetInteractable(false);
        }
    }

    
    /// <summary>
    /// Update this screen each frame
    /// </summary>
    protected override void OnUpdate(float deltaTime)
    {
        // Refresh returns false once the round timer runs out, which ends the round once; the
        // room shows the end only frames later online.
        if (!_timerUi.Refresh(GameType.Verboten) && !_isTimeUp)
        {
            _isTimeUp = true;
            FlowController.instance.verbotenFlow.OnTimeExpired();
        }
    }

    /// <summary>
    /// Set buzzing status
    /// </summary>
    public void SetBuzzing(bool isBuzzing)
    {
        // The buzzer view is told only when the state actually changes.
        if (isBuzzing != _isBuzzing)
        {
            _isBuzzing = isBuzzing;
            _buzzerUi.SetBuzzing(isBuzzing);
        }
    }


    /// <summary>
    /// Optional per-button behaviour
    /// </summary>
    public override void OnButtonPressed(string buttonName)
    {
        base.OnButtonPressed(buttonName);

        switch (buttonName.ToLower())
        {
            // Two names map to each move so differently labelled buttons share one action.
            case "buzz": case "buzzed": FlowController.instance.verbotenFlow.LogVerbotenMove(VerbotenFlow.History.Lose); break;
            case "correct": FlowController.instance.verbotenFlow.LogVerbotenMove(VerbotenFlow.History.Win); break;
            case "skip": case "next": FlowController.instance.verbotenFlow.LogVerbotenMove(VerbotenFlow.History.Pass); break;
            case "flag": FlowController.instance.verbotenFlow.Flag(true); break;
            case "warning": FlowController.instance.verbotenFlow.Flag(false); break;
        }
    }

    /// <summary>
    /// Get a card
    /// </summary>
    public CardUi GetCard()
    {
        CardUi ui = PoolManager.instance.GetPoolable<CardUi>(_cardPrefabUi);
        
        _cardUis.Add(ui);

        return ui;
    }

    #region final Card
    /// <summary>
    /// Refresh skip count and UI
    /// </summary>
    void RefreshSkipText()
    {
        int usedSkips = FlowController.instance.verbotenFlow.GetHistoryCount(VerbotenFlow.History.Pass);
        // For example with 3 free skips and 1 pass used, 2 remain; at 0 or below the skip counter
        // is hidden.
        int freeSkips = VerbotenFlow.FreeSkipCount - usedSkips;

        bool showCard = (freeSkips > 0);
        _skipEnableHandle.SetActive(showCard);

        if (showCard)
        {
            _skipTextUi.text = string.Format("<b>{0}</b> free", freeSkips);
        }
    }
    #endregion

    #region flag
    Coroutine _flagRoutine;

    /// <summary>
    /// Flag feature has been enabled
    /// </summary>
    public void SetFlagStatus()
    {
        _flagEnableHandle.SetActive(true);

        _flagTextUi.text = "Connecting...";
    }

    /// <summary>
    /// Flag test & feature has resulted in something
    /// </summary>
    public void SetFlagOutcome(string result)
    {
        _flagTextUi.text = result;
        // An older outcome's routine is stopped, so it cannot hide the panel early.
        if (_flagRoutine != null)
        {
            StopCoroutine(_flagRoutine);
        }
        _flagRoutine = StartCoroutine(ExecuteFlag());
    }

    /// <summary>
    /// Show a timed elemenet
    /// </summary>
    IEnumerator ExecuteFlag()
    {
        yield return StartCoroutine(ExecuteWait(_flagDuration));

        _flagEnableHandle.SetActive(false);
        _flagRoutine = null;
    }
    #endregion

}
