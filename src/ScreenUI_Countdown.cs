/*
 * Plays a countdown before a game and then switches the flow to the game. Show hides all three
 * faders at once, picks a tip for the current game and starts a sequence. Verboten and Sketch fade
 * a ready prompt in over a random time, while Categories spins through letters and lands on the
 * selected one. Both sequences end in ExecuteGo, which shows and hides the go prompt, waits a last
 * delay and calls SetFlow. Each step waits through ExecuteWait or on a fader's isAnimating.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ScreenUI_Countdown : ScreenUI
{
	[SerializeField]
	private float _preDelay = 1f;
	[SerializeField]
	private AnimateFade _readyFader = null;
	[SerializeField]
	private Vector2 _readyDurationRange = new Vector2(1f, 2f);
	[SerializeField]
	private AnimateFade _letterFader = null;
	[SerializeField]
	private TMPro.TextMeshProUGUI _letterTextUi = null;
	[SerializeField]
	private AnimationCurve _letterSpinCurve = null;
	[SerializeField]
	private int _letterSpinCount = 30;
	[SerializeField]
	private Vector2 _letterSpinDurationRange = new Vector2(1f, 2f);
	[SerializeField]
	private float _letterDuration = 1f;
	[SerializeField]
	private AnimateFade _goFader = null;
	[SerializeField]
	private float _goDuration = 1f;
	/// <summary>
	/// Filled in ScreenAwake with the three faders so they can be hidden together.
	/// </summary>
	private AnimateFade[] _faders = null;
	[SerializeField]
	private float _postDelay = 1f;
	[SerializeField]
	private TMPro.TextMeshProUGUI _tipTextUi = null;

	protected override void ScreenAwake()
    {
        base.ScreenAwake();

		_faders = new AnimateFade[]
		{
			_readyFader,
			_letterFader,
			_goFader
		};
	}

    public override void Show(bool doShow)
    {
        base.Show(doShow);

        if (doShow)
        {
			// The hide is instant so faders left from an earlier countdown do not fade out over
			// the new one.
			ShowAllFaders(false, true);
			string tip = string.Empty;
			int playerId = FlowController.instance.playerId;
			GameType game = FlowController.instance.GetGame();

			switch (game)
            {
				case GameType.Verboten:
					// Team is read for the local player; the Verboten tip appears only for the
					// teams that buzz: Buzzer, BuzzerLocal and Shared.
					VerbotenFlow.Team team = (VerbotenFlow.Team)FlowController.instance.GetProperty(GameType.Verboten, FlowController.SettingInt.Team, 0, playerId);

					switch (team)
                    {
						case VerbotenFlow.Team.Buzzer:
						case VerbotenFlow.Team.BuzzerLocal:
						case VerbotenFlow.Team.Shared:
							tip = "You can \"buzz\" by pressing any key";
							break;
                    }

					StartCoroutine(ExecuteVerboten());
					break;
				case GameType.Categories:
					tip = "Press \"Tab\" to quickly move between Categories";
					StartCoroutine(ExecuteCategories());
					break;
				case GameType.Sketch:
					StartCoroutine(ExecuteVerboten());
					break;
			}

			// The tip line is hidden when there is no tip, as for Sketch or for a Verboten team
			// that does not buzz.
			_tipTextUi.enabled = !string.IsNullOrEmpty(tip);

			if (_tipTextUi.enabled)
            {
				_tipTextUi.text = string.Format("<b>Protip:</b> {0}", tip);
			}
		}
    }

	private void ShowAllFaders(bool doShow, bool instant)
    {
		for (int i = 0; i < _faders.Length; i++)
        {
			_faders[i].SetVisible(doShow, instant);
        }
    }

	private IEnumerator ExecuteVerboten()
    {
		yield return StartCoroutine(ExecuteWait(_preDelay));

		// The ready prompt's fade-in length is random within the range, so the moment it finishes
		// varies between rounds.
		_readyFader.fadeDuration = Random.Range(_readyDurationRange.x, _readyDurationRange.y);
		_readyFader.SetVisible(true, false);
		
		while (_readyFader.isAnimating)
        {
			yield return null;
        }

		// The fade-out is short, and the fade duration is set again at the start of each run.
		_readyFader.fadeDuration = 0.1f;
		_readyFader.SetVisible(false, false);

		// ExecuteGo is started rather than yielded, so this coroutine ends while the go step runs
		// on its own.
		StartCoroutine(ExecuteGo());
	}

	private IEnumerator ExecuteCategories()
    {
		string allLetters = FlowController.instance.categories.allLetterString;
		string finalLetter = FlowController.instance.GetProperty(
			GameType.Categories,
			CategoriesFlow.CategoriesString.SelectedCharacter,
			"a"
		);

		List<char> allLetterList = new List<char>();

		for (int i = 0; i < allLetters.Length; i++)
        {
			allLetterList.Add(allLetters[i]);
        }

		// Only the first character of the selected property is used; it defaults to "a" when the
		// property is unset.
		char cappedFinalLetter = finalLetter[0];

		yield return StartCoroutine(ExecuteWait(_preDelay));

		_letterFader.SetVisible(true, false);

		int lastIndex = -1;
		float t = 0f;
		float spinDuration = Random.Range(_letterSpinDurationRange.x, _letterSpinDurationRange.y);

		while (t < spinDuration)
        {
			// Spin progress is mapped through the curve, so the curve shapes how fast the letters
			// change. With a spin count of 30, 26 letters and a curve value of 0.5, the index is
			// floor(15) % 26 = 15, the sixteenth letter. The modulo needs a non-empty letter
			// string.
			float curveT = UtilsMath.EvaluateCurve(Mathf.Clamp01(t / spinDuration), _letterSpinCurve);
			int index = Mathf.FloorToInt(_letterSpinCount * curveT) % allLetterList.Count;

			// The text is rewritten only when the index moves to a new letter.
			if (index != lastIndex)
            {
				lastIndex = index;
				char caseLetter = allLetterList[index];
				_letterTextUi.text = caseLetter.ToString().ToUpper();
            }

			yield return null;

			// Time advances after each frame by the global time type's adjusted delta rather than
			// the raw frame time.
			float deltaTime = UtilsTime.AdjustDeltaTime(Time.deltaTime, GameConstants.TimeTypes.Global);
			t += deltaTime;
        }

		_letterTextUi.text = cappedFinalLetter.ToString().ToUpper();

		yield return StartCoroutine(ExecuteWait(_letterDuration));
		
		_letterFader.SetVisible(false, false);

		StartCoroutine(ExecuteGo());
	}

	private IEnumerator ExecuteGo()
	{
		_goFader.SetVisible(true, false);

		yield return StartCoroutine(ExecuteWait(_goDuration));

		_goFader.SetVisible(false, false);

		// Waits for the fade-out to finish before the post delay and the switch to the game flow.
		while (_goFader.isAnimating)
        {
			yield return null;
        }

		yield return StartCoroutine(ExecuteWait(_postDelay));

		FlowController.instance.SetFlow(FlowController.Flow.Game, false);
	}
}
