/*
 * A persistent overlay that reacts to FlowController dialog events by showing either a
 * pending-operation panel or an error message. If a pending panel stays up longer than
 * _timeoutDuration, a timeout hint appears. After each screen-stack flush it swaps the Menu and
 * Exit buttons depending on whether the menu is on top. It also shows a sound-status popup over
 * the waiting screen and over the lobby's Splash panel. _timeoutT is -1 while no timer runs and
 * counts up from 0 otherwise.
 */
using UnityEngine;
using TMPro;

public class ScreenUI_Perma : ScreenUI
{
    [SerializeField] private float _timeoutDuration = 10f;

    [SerializeField] private CustomButtonUI _menuButtonUi = null;
    [SerializeField] private CustomButtonUI _exitButtonUi = null;

    [SerializeField] private GameObject _pendingEnableHandle = null;
    [SerializeField] private TextMeshProUGUI _pendingTextUi = null;
    [SerializeField] private GameObject _pendingTimeoutEnableHandle = null;

    [SerializeField] private GameObject _messageEnableHandle = null;
    [SerializeField] private TextMeshProUGUI _messageHeaderTextUi = null;
    [SerializeField] private TextMeshProUGUI _messageTextUi = null;
    
    [SerializeField] private GameObject _popupEnableHandle = null;
    [SerializeField] private TextMeshProUGUI _popupTextUi = null;

    private float _timeoutT = -1f;
    
    private string _popupFormatString = string.Empty;

    protected override void ScreenAwake()
    {
        base.ScreenAwake();
        FlowController.instance.OnDialog += OnDialog;
        _exitButtonUi.gameObject.SetActive(false);
        _popupEnableHandle.SetActive(false);
        // The authored popup text is kept and used as a format string whose first argument becomes
        // ON or OFF.
        _popupFormatString = _popupTextUi.text;
        ScreenManager.instance.OnFlush += OnFlush;

        ScreenManager.instance.SetPermaScreen(this);
    }

    private void OnDialog(bool isShow, bool isError, string message)
    {
        // Every event first stops the timer and hides both panels, so an event with isShow false
        // simply clears them. An error shows the message panel with no timer, and anything else
        // shows the pending panel and starts the count at 0.
        _timeoutT = -1f;
        _pendingEnableHandle.SetActive(false);
        _messageEnableHandle.SetActive(false);
        if(isShow)
        {
            if(isError)
            {
                _messageEnableHandle.SetActive(true);
                _messageHeaderTextUi.text = "Error Occured";
                _messageTextUi.text = string.Format("Error description: [{0}]", message);
            }
            else
            {
                _pendingEnableHandle.SetActive(true);
                _pendingTextUi.text = message;
                _pendingTimeoutEnableHandle.SetActive(false);
                _timeoutT = 0f;
            }
        }
    }

    protected override void OnUpdate(float deltaTime)
    {
        base.OnUpdate(deltaTime);
        // Example with the default of 10: deltaTime adds up each update until _timeoutT reaches
        // 10. The hint is then shown once, and the timer stops at -1 until the next pending
        // dialog.
        if(_timeoutT >= 0f)
        {
            _timeoutT += deltaTime;
            if(_timeoutT >= _timeoutDuration)
            {
                _timeoutT = -1f;
                _pendingTimeoutEnableHandle.SetActive(true);
            }
        }
    }

    public override void OnButtonPressed(string buttonName)
    {
        base.OnButtonPressed(buttonName);
        switch(buttonName.ToLower())
        {
            case "disconnect":
                FlowController.instance.Disconnect();
                break;

            case "menu":
                ScreenManager.instance.PushScreen<ScreenUI_Menu>();
                ScreenManager.instance.Flush();
                break;

            case "exit":
                ScreenManager.instance.PopUntil<ScreenUI_Menu>(true);
                ScreenManager.instance.Flush();
                break;

            case "dismiss":
                // Dismiss hides only the error panel; the pending panel is left as it is.
                _messageEnableHandle.SetActive(false);
                break;
        }
    }

    private void OnFlush()
    {
        bool showMenu = true;
        // Exit replaces Menu only while the menu screen is on top of the stack.
        if(ScreenManager.instance.Peek() == typeof(ScreenUI_Menu)) {
            showMenu = false;
        }
        _menuButtonUi.gameObject.SetActive(showMenu);
        _exitButtonUi.gameObject.SetActive(!showMenu);
        RefreshPopup();
    }

    public void LobbyRefreshed()
    {
        RefreshPopup();
    }

    private void RefreshPopup()
    {
        bool found = false;
        // The popup shows over the waiting screen, or over the lobby only while its Splash panel
        // is active. Every other lobby panel leaves found false.
        if(ScreenManager.instance.Peek() == typeof(ScreenUI_Waiting)) {
            found = true;
        }
        else if(ScreenManager.instance.Peek() == typeof(ScreenUI_Lobby)) {
            ScreenUI_Lobby screen = ScreenManager.instance.GetScreen<ScreenUI_Lobby>();
            switch(screen.screen) {
                case ScreenUI_Lobby.Screen.Splash:
                    found = true;
                    break;
            }
        }

        _popupEnableHandle.SetActive(found);
        if(found) {
            // Uses the same convention as the menu: a Mute value of 1 means sound on, and 1 is the
            // default.
            bool isSoundOn = FlowController.instance.GetLocalSettingDefault(FlowController.LocalSettingInt.Mute, 1) == 1;
            _popupTextUi.text = string.Format(_popupFormatString, (isSoundOn ? "ON" : "OFF"));
        }
    }
}
