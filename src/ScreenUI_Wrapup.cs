using System.Collections;
using UnityEngine;

/// <summary>
/// Wrapped-screen is shown briefly between games - just an aesthetic place to pause and generate some suspense that the results are finally here!
/// </summary>
public class ScreenUI_Wrapup : ScreenUI
{
    #region internal
    [SerializeField]
    float _preDelay = 1f;

    [SerializeField]
    float _showDuration = 1f;

    [SerializeField]
    float _postDelay = 1f;

    [SerializeField]
    AnimateFade _fader;
    #endregion

    /// <summary>
    /// Show the screen
    /// </summary>
    public override void Show(bool doShow)
    {
        base.Show(doShow);

        if (doShow)
        {
            // The routine is not stopped on hide, so hiding mid-way still moves the flow on when
            // it finishes.
            StartCoroutine(ExecuteShow());
        }
    }

    /// <summary>
    /// Show then hide the screen
    /// </summary>
    IEnumerator ExecuteShow()
    {
        // Hide right now
        _fader.SetVisible(false, true);

        // Wait before showing starts
        yield return StartCoroutine(ExecuteWait(_preDelay));

        // Trigger the show
        _fader.SetVisible(true, false);

        // Waits until the fade-in is done so the show time counts from when the screen is fully
        // visible.
        while (_fader.isAnimating)
        {
            yield return null;
        }

        // How long do we show
        yield return StartCoroutine(ExecuteWait(_showDuration));

        // Trigger the hide
        _fader.SetVisible(false, false);

        while (_fader.isAnimating)
        {
            yield return null;
        }

        yield return StartCoroutine(ExecuteWait(_postDelay));

        // Proceed
        GameType game = FlowController.instance.GetGame();
        // Categories hands control to its own flow when the pause ends; every other game goes
        // straight to results.
        if (game == GameType.Categories)
        {
            FlowController.instance.categories.WrapupExpired();
        }
        else
        {
            FlowController.instance.SetFlow(FlowController.Flow.Results, false);
        }
    }
}
