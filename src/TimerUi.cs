/*
 * Draws a countdown as a fill bar and text, either from given values or from the game's start
 * time, duration and server time.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TimerUi : MonoBehaviour {
    [SerializeField] Image _fillImageUi = default;
    [SerializeField] TextMeshProUGUI _timerTextUi = default;

    public void Refresh(float interp, int secondsRemaining) {
        // 75 seconds gives 1:15, while 42 gives 42s.
        int minutesRemaining = Mathf.FloorToInt(secondsRemaining / 60);
        int displaySeconds = secondsRemaining % 60;
        if (minutesRemaining <= 0) {
            _timerTextUi.text = string.Format("{0}s", displaySeconds);
        } else {
            _timerTextUi.text = string.Format("{0}:{1:00}", minutesRemaining, displaySeconds);
        }
        _fillImageUi.fillAmount = interp;
    }

    public bool Refresh(GameType game) {
        int startTime = FlowController.instance.GetProperty(game, GameFlow.GameInt.StartTime, 0, FlowController.InvalidIndex);
        int serverTime = FlowController.instance.serverTime;
        int duration = FlowController.instance.GetProperty(game, GameFlow.GameInt.GameDuration, 10, FlowController.InvalidIndex);
        // With start 100, server 130 and duration 60, elapsed is 30, the bar half full, and true
        // is returned; a server time before the start counts as zero elapsed.
        int timeElapsed = Mathf.Clamp(serverTime - startTime, 0, duration);
        int timeRemaining = duration - timeElapsed;

        float interp = timeRemaining / (float)(duration);

        Refresh(interp, timeRemaining);

        return timeRemaining > 0;
    }

}
