/*
 * Drives the sketch round's screen. It copies one sketch index, team and drawing onto every
 * display element, forwards button presses to the sketch flow on FlowController, and reports timer
 * expiry once per showing. Show resets the screen through ClearScreen, so a new round starts with
 * no team, the draw tool selected and the expiry latch open. The flag panel follows a two-call
 * sequence: SetFlagStatus shows a pending message, then SetFlagOutcome shows the result and starts
 * a coroutine that hides the panel after _flagDuration seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;

namespace BralaRia
{
    public class ScreenUI_SketchGame : ScreenUI
    {
#pragma warning disable 0649 // Field is never assigned

        [SerializeField] private SketchDisplayElement[] _displayElements = null;
        [SerializeField] TimerUi _timerUi = null;
        [SerializeField] private SketchDrawUi _drawUi = null;
        [SerializeField] private GameObject _skipEnableHandle;
        [SerializeField] private TextMeshProUGUI _skipTextUi;
        [SerializeField] private GameObject _flagEnableHandle = null;
        [SerializeField] private TextMeshProUGUI _flagTextUi = null;
        [SerializeField] private float _flagDuration = 1f;

#pragma warning restore 0649 // Field assigned to null

        /// <summary>
        /// Holds the running hide-timer coroutine for the flag panel, or null. It is kept so that a
        /// newer outcome or ClearScreen can stop it.
        /// </summary>
        private Coroutine _flagRoutine = null;

        /// <summary>
        /// Latch so OnTimeExpired fires only once per showing; only ClearScreen sets it back to
        /// false.
        /// </summary>
        private bool _isTimeUp = false;

        protected override void ScreenAwake ()
        {
            base.ScreenAwake();
        }

        public override void Show(bool doShow)
        {
            base.Show(doShow);
            // Runs on both showing and hiding, so state left from one round does not carry into
            // the next.
            ClearScreen();
        }

        private void ClearScreen()
        {
            for (int i = 0; i < _displayElements.Length; i++)
            { _displayElements[i].SetTeam(SketchFlow.Team.None); }

            // Stopping the pending hide timer first keeps it from later hiding a panel that a new
            // round has shown.
            if (_flagRoutine != null)
            {
                StopCoroutine(_flagRoutine);
                _flagRoutine = null;
            }
            _flagEnableHandle.SetActive(false);

            // Resets the tool to drawing, so an eraser chosen last round is not active at the
            // start.
            _drawUi.OnOptionSelected(SketchDrawUi.Option.Draw);
            _isTimeUp = false;
        }

        /// <summary>
        /// Every display element gets the same team and index and is made interactable. The skip
        /// counter is refreshed here, so it reflects the passes logged up to the start of this
        /// index.
        /// </summary>
        public void SetIndex(int index, SketchFlow.Team team)
        {
            for (int i = 0; i < _displayElements.Length; i++)
            { 
                _displayElements[i].SetTeam(team);
                _displayElements[i].SetIndex(index);
                _displayElements[i].SetInteractable(true);
            }

            RefreshSkipText();
        }

        public void RefreshSketch(SketchData data)
        {
            for (int i = 0; i < _displayElements.Length; i++)
            { _displayElements[i].RefreshSketch(data); }
        }

        /// <summary>
        /// Locks all display elements; only SetIndex makes them interactable again.
        /// </summary>
        public void OnStep()
        {
            for (int i = 0; i < _displayElements.Length; i++)
            { _displayElements[i].SetInteractable(false); }
        }

        protected override void OnUpdate(float deltaTime)
        {
            // The round ends once: online the room shows the end only frames later, while the start
            // index is a local setting that moves at once.
            if (!_timerUi.Refresh(GameType.Sketch) && !_isTimeUp)
            {
                _isTimeUp = true;
                FlowController.instance.sketch.OnTimeExpired();
            }
        }

        public override void OnButtonPressed (string buttonName)
        {
            base.OnButtonPressed(buttonName);

            // Names are compared in lower case, so "Skip" and "skip" take the same branch. Unknown
            // names do nothing beyond the base handling.
            switch (buttonName.ToLower())
            {
                //success
                case "correct":
                    FlowController.instance.sketch.LogMove(SketchFlow.History.Win);
                    break;
                case "skip": case "next":
                    FlowController.instance.sketch.LogMove(SketchFlow.History.Pass);
                    break;
                case "flag":
                    FlowController.instance.sketch.Flag(true);
                    break;
                case "warning":
                    FlowController.instance.sketch.Flag(false);
                    break;
                case "ink": //draw
                    _drawUi.OnOptionSelected(SketchDrawUi.Option.Draw);
                    break;
                case "erase":
                    _drawUi.OnOptionSelected(SketchDrawUi.Option.Erase);
                    break;
                case "clear":
                    _drawUi.OnOptionSelected(SketchDrawUi.Option.Clear);
                    // Clear is a one-shot action, so the tool is set back to Draw right after it.
                    _drawUi.OnOptionSelected(SketchDrawUi.Option.Draw);
                    break;
            }
        }

        private void RefreshSkipText()
        {
            var passCount = FlowController.instance.sketch.GetHistoryCount(SketchFlow.History.Pass);
            // Example: with a FreeSkipCount of 3 and one pass logged, free is 2 and the label
            // reads "<b>2</b> free". At zero or below, the label is hidden and its text is left
            // unchanged.
            var free = SketchFlow.FreeSkipCount - passCount;
            var useText = (free > 0);
            _skipEnableHandle.SetActive(useText);
            if (useText)
            {
                _skipTextUi.text = string.Format("<b>{0}</b> free", free);
            }
        }

        public void SetFlagStatus()
        {
            _flagEnableHandle.SetActive(true);
            _flagTextUi.text = "Connecting...";
        }

        public void SetFlagOutcome(string result)
        {
            _flagTextUi.text = result;
            // Restarting the coroutine instead of stacking a second one keeps the panel up for a
            // full _flagDuration after the latest outcome.
            if (_flagRoutine != null)
            {
                StopCoroutine(_flagRoutine);
            }
            _flagRoutine = StartCoroutine(ExecuteFlag());
        }

        private IEnumerator ExecuteFlag()
        {
            yield return StartCoroutine(ExecuteWait(_flagDuration));

            _flagEnableHandle.SetActive(false);
            // Clearing the handle tells ClearScreen and SetFlagOutcome that there is nothing left
            // to stop.
            _flagRoutine= null;
        }
    }
}
