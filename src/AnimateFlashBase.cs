using UnityEngine;
using System.Collections;

/// <summary>
/// Flashes from maximumFlashAlpha down to zero while scaling, once or in a loop until Stop. The
/// alpha is zeroed in Awake so nothing shows before the first flash.
/// </summary>
public abstract class AnimateFlashBase : MonoBehaviour {

  public float flashDuration = 1f;
  public float maximumFlashAlpha = 1f;

  public Transform scaleHandle;
  public Vector2 scaleFactorRange = new Vector2(1f, 2f);
  private Vector3 _originalScale = Vector3.one;

  private Color _originalColor = Color.white;
  private Coroutine _flashRoutine;

  public AnimationCurve flashCurve;
  public AnimationCurve scaleCurve;

  public bool isLoop;
  public float loopDelayDuration; // A delay period at the end of each loop.
  private bool _stopLoopFlag; // Don't exit until the current loop has ended.

  protected abstract Color GetColor();
  protected abstract void SetColor(Color color);

  protected abstract void SetAlpha(float alpha);

  void Awake () {
    OnAwake();
  }

  protected virtual void OnAwake () {
    // The colour at Awake becomes the colour used by the argument-less Flash().
    _originalColor = GetColor();

    // Save original scale.
    if (scaleHandle) {
      _originalScale = scaleHandle.localScale;
    }

    // Ensure we're faded out to start.
    SetAlpha(0);
  }


  public void Flash () {
    Flash(_originalColor);
  }

  public void Flash (Color color) {
    // Only run if enabled.
    if (gameObject.activeInHierarchy) {

      // Kill the routine, if it's running.
      if (_flashRoutine != null) {
        StopCoroutine(_flashRoutine);
        _flashRoutine = null;
      }

      // Only the RGB of the passed colour lasts; SetAlpha overwrites its alpha on the first frame.
      SetColor(color);
      _flashRoutine = StartCoroutine( ExecuteFlash() );
    }
  }


  public void Stop (bool immediate=false) {
    if (immediate) {
      // Kill the routine, if it's running.
      if (_flashRoutine != null) {
        StopCoroutine(_flashRoutine);
        _flashRoutine = null;
      }
      SetAlpha(0f);
    }
    else {
      // Set stopping flag.
      _stopLoopFlag = true;
    }
  }


  private IEnumerator ExecuteFlash () {
    // A new flash clears any pending Stop request.
    _stopLoopFlag = false;
    float animT = 0f;

    while (animT < flashDuration) {

      float useT = Mathf.Clamp01(animT/flashDuration);

      // Alpha.
      float alphaFactor = UtilsMath.EvaluateCurve(useT, flashCurve); // Alpha is flipped from scale.
      // A curve value of 0 gives maximumFlashAlpha and 1 gives zero. With a maximum of 0.8 and a
      // curve value of 0.25, the alpha is 0.6.
      float alphaVal = Mathf.Lerp(maximumFlashAlpha, 0f, alphaFactor);
      SetAlpha(alphaVal);

      // Scale.
      if (scaleHandle) {
        float scaleFactor = UtilsMath.EvaluateCurve(useT, scaleCurve);
        float scaleVal = Mathf.Lerp(scaleFactorRange.x, scaleFactorRange.y, scaleFactor);
        SetScale(scaleVal);
      }

      yield return null; 

      float deltaTime = UtilsTime.AdjustDeltaTime(Time.deltaTime, GameConstants.TimeTypes.Global);
      animT += deltaTime;

      if (isLoop && !_stopLoopFlag) {
        // Loop duration value while clamping the overflow.
        bool doRemoveLoopDelay = false;
        // The while loop also absorbs frames longer than one pass. With a duration of 1, animT 1.2
        // becomes 0.2. With a loopDelayDuration of 0.5 it then becomes -0.3. Negative time clamps
        // to 0, so the first curve frame is held for 0.3s.
        while (animT >= flashDuration) {
          animT -= flashDuration;
          doRemoveLoopDelay = true;
        }

        // Remove the loop delay if we looped over.
        if (doRemoveLoopDelay && loopDelayDuration > 0f) {
          animT -= loopDelayDuration;
        }
      }
    }

    // Zero out.
    SetAlpha(0);

    _flashRoutine = null;
  }

  protected virtual void SetScale (float scaleFactor) {
    scaleHandle.localScale = _originalScale * scaleFactor;
  }

}
