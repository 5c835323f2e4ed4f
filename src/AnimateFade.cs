using UnityEngine;
using System.Collections;

/// <summary>
/// Fades an element in or out, optionally scaling it. Subclasses map the 0..1 alpha onto their
/// renderers. OnTransitionComplete fires after every finished, instant or interrupted fade.
/// </summary>
public abstract class AnimateFade : MonoBehaviour {

  public delegate void TransitionCompleteHandler();
  public event TransitionCompleteHandler OnTransitionComplete = delegate {};

  public AnimationCurve fadeCurve;

  public float fadeDuration = 1f;

  public Transform scaleHandle;
  public float fadeInScale = 0.5f;
  public float fadeOutScale = 1.5f;
  private Vector3 _originalScale = Vector3.one;

  public bool hideOnStart;

  // We need to track this to prevent overlapping transitions.
  private int _fadeDirection;

  private Coroutine _activeRoutine;
  public GameConstants.TimeTypes timeScale;
  /// <summary>
  /// Set by any SetVisible call, so hideOnStart cannot override a state requested before Start.
  /// </summary>
  private bool _inited;  

  protected abstract void ApplyAlpha(float alpha);

  public bool isVisible {
    get { return _fadeDirection > 0 || _activeRoutine != null; } // Not completely accurate without intra-frame checks
  }

  public bool isAnimating {
    get { return _activeRoutine != null; }
  }

  void Awake () {
    OnAwake();
  }

  protected virtual void OnAwake () {
    // Save original scale.
    if (scaleHandle) {
      _originalScale = scaleHandle.localScale;
    }
  }

  void Start () {
    if (hideOnStart && !_inited) {
      SetVisible(false, true);
    }
  }

  public void SetVisible (bool isVisible, bool instant=false) {
    _inited = true;

    // Coroutines cannot start on an inactive object, so an inactive object always snaps to its
    // goal.
    if (!gameObject.activeInHierarchy) {
      instant = true;
    }

    int modifier = isVisible ? 1 : -1;

    if (instant) {
      // Kill the routine, if it's running.
      if (_activeRoutine != null) {
        StopCoroutine(_activeRoutine);
        _activeRoutine = null;
      }

      // Set values immediately.
      _fadeDirection = modifier;
      SetInterp(GetGoalInterp());

      // broadcast that we're done.
      OnTransitionComplete();
    }
    else {
      // If our request differs from our current direction
      // update our direction to match the request.
      if (modifier != _fadeDirection) {
        _fadeDirection = modifier;

        // Start the animation routine if we haven't already.
        if (_activeRoutine == null) {
          _activeRoutine = StartCoroutine( FadeAnimated() );
        }
      }
    }
  }

  IEnumerator FadeAnimated () {
    // Because we could be reversing direction mid-fade,
    // we should fade along our current remainder.
    float fadeT = 0f;

    // A fresh fade-out counts down from fadeDuration until it drops below zero. A fade-in counts
    // up from zero until it passes fadeDuration.
    if (_fadeDirection < 0) {
      fadeT = fadeDuration;
    }

    while (fadeT >= 0f && fadeT <= fadeDuration) {
      // 'Clamping' evalT is done to give the ANIMATION CURVE an endpoint.
      // 'Clamping' fadeT is done to ensure we know when to end the loop.
      float evalT = Mathf.Clamp01(fadeT/fadeDuration);
      SetInterp(evalT);

      yield return null;

      float deltaTime = UtilsTime.AdjustDeltaTime(Time.deltaTime, timeScale);
      // A reversal from SetVisible flips the sign here, so the fade reverses from its current
      // point instead of jumping.
      fadeT += deltaTime * _fadeDirection;
    }

    SetInterp(GetGoalInterp());

    // Clear the handle since we're done with it.
    _activeRoutine = null;

    // broadcast that we're done.
    OnTransitionComplete();
  }

  private float GetGoalInterp () {
    return _fadeDirection > 0 ? 1 : 0;
  }

  private void SetInterp (float interp) {
    // Convert interp into a fade 'alpha'.
    float alphaEval = UtilsMath.EvaluateCurve(interp, fadeCurve);
    float alphaVal = Mathf.Lerp(0, 1, alphaEval);
    ApplyAlpha(alphaVal);

    if (scaleHandle) {
      // The scale runs from scaleVal at alpha 0 to the original size at alpha 1. With fadeInScale
      // 0.5 and alpha 0.5, the scale is 0.75 of the original. A fade-out ends at fadeOutScale.
      float scaleVal = _fadeDirection > 0 ? fadeInScale : fadeOutScale;
      float scaleFactor = Mathf.Lerp(scaleVal, 1, alphaEval);
      scaleHandle.localScale = _originalScale * scaleFactor;
    }
  }


   void OnDisable () {
    // Avoid zombie coroutines by making sure we kill our
    // routine when we get disabled. Ensure correct end visual
    // state so fades start from the correct point after disable.
    // Set visual state.
    if (_activeRoutine != null) {
      StopCoroutine(_activeRoutine);
      _activeRoutine = null;
      SetInterp(GetGoalInterp());
      OnTransitionComplete();
    }
  }

}
