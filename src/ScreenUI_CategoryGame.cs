/*
 * Screen for the categories game that switches its display elements between no round, the game
 * round and the results round. Entry reads go to the game panel and submit counts go to the
 * results panel. The skip, flag and warning buttons call the categories flow. A force-skip control
 * appears after a delay: SetForceSkipEnabled starts a timer, OnUpdate advances it, and the control
 * is shown once the delay is reached.
 */
using System;
using Photon.Pun;
using UnityEngine;

public class ScreenUI_CategoryGame : ScreenUI
{
	[SerializeField]
	private CategoryDisplayElement[] _displayElements = null;

	[SerializeField]
	private CategoryGameUi _gameUi = null;
	[SerializeField]
	private CategoryResultsUi _resultsUi = null;

	[SerializeField]
	private GameObject _forceSkipEnableHandle = null;
	[SerializeField]
	private float _forceSkipDelay = 1f;
	/// <summary>
	/// A negative value means the timer is idle; zero or more is the seconds elapsed since it
	/// started.
	/// </summary>
	private float _forceSkipT = -1f;

	[SerializeField]
	private GameObject _flagEnableHandle = null;
	[SerializeField]
	private GameObject _flagOverlayEnableHandle = null;
	[SerializeField]
	private TMPro.TextMeshProUGUI _flagTextUi = null;

	public override void Show(bool doShow)
    {
        base.Show(doShow);
		ClearScreen();
    }

    private void ClearScreen()
    {
		for (int i = 0; i < _displayElements.Length; i++)
        {
			_displayElements[i].SetRound(CategoriesFlow.Rounds.None);
        }

		_forceSkipEnableHandle.SetActive(false);
		_flagEnableHandle.SetActive(false);
		_flagOverlayEnableHandle.SetActive(false);
	}

	public void SetGame()
    {
		for (int i = 0; i < _displayElements.Length; i++)
        {
			_displayElements[i].SetRound(CategoriesFlow.Rounds.Game);
			// The game round always uses index 0; the results round uses the index passed to
			// SetResults.
			_displayElements[i].SetIndex(0);
		}

		_forceSkipEnableHandle.SetActive(false);
		_flagEnableHandle.SetActive(false);
		_flagOverlayEnableHandle.SetActive(false);
	}

	public void SetResults(int index)
    {
		for (int i = 0; i < _displayElements.Length; i++)
        {
			_displayElements[i].SetRound(CategoriesFlow.Rounds.Results);
			_displayElements[i].SetIndex(index);
		}

		_forceSkipEnableHandle.SetActive(false);
		// During results, the flag control is offered only when the local client is the driver.
		_flagEnableHandle.SetActive(FlowController.instance.IsDriver());
		_flagOverlayEnableHandle.SetActive(false);
	}

	public string GetEntry(int index)
    {
		return _gameUi.GetEntry(index, true);
    }

	public void UpdateSubmitCount(int submitted, int total, string overrideString)
    {
		_resultsUi.UpdateSubmitCount(submitted, total, overrideString);
    }

	public void SetForceSkipEnabled(bool isEnabled)
    {
		if (!isEnabled)
		{
			_forceSkipT = -1f;
			_forceSkipEnableHandle.SetActive(isEnabled);
		}
		else
        {
			// The timer starts only when idle, so repeated enable calls do not restart the wait.
			if (_forceSkipT < 0f)
            {
				_forceSkipT = 0f;
            }
        }
    }

	public void SetFlagStatus()
	{
		// Shows the flag overlay with placeholder text until SetFlagOutcome supplies the result.
		_flagOverlayEnableHandle.SetActive(true);
		_flagTextUi.text = "Connecting...";
	}

	public void SetFlagOutcome(string result)
	{
		_flagTextUi.text = result;
	}

	public override void OnButtonPressed(string buttonName)
	{
		base.OnButtonPressed(buttonName);

		// Names are compared in lower case, so "Skip" and "skip" both force a skip. Flag passes
		// true and warning passes false.
		switch (buttonName.ToLower())
		{
			case "skip":
				FlowController.instance.categories.ForceSkip();
				break;
			case "flag":
				FlowController.instance.categories.Flag(true);
				break;
			case "warning":
				FlowController.instance.categories.Flag(false);
				break;
		}
	}

	protected override void OnUpdate(float deltaTime)
    {
        base.OnUpdate(deltaTime);

		if (_forceSkipT >= 0f)
        {
			_forceSkipT += deltaTime;

			// With a delay of 1 second, the control appears on the first update where the summed
			// frame times reach 1, and the timer goes back to idle.
			if (_forceSkipT >= _forceSkipDelay)
            {
				_forceSkipT = -1f;
				_forceSkipEnableHandle.SetActive(true);
            }
        }
    }
}
