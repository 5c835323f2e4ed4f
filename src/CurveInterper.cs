/*
 * Moves a value from its current point toward a goal along an AnimationCurve, picking ascend or
 * descend settings by direction, after an optional delay. The optional guishSpring is nudged when
 * a move starts and then chases the value each frame, so guishDelta measures how far it lags. A
 * stretch state moves from Pre to Stretching once the curve output passes the lower threshold,
 * then to Post past the upper one; StopInterper also sets Post.
 */
using UnityEngine;
using System.Collections;

public class CurveInterper : BaseInterper {
  [System.Serializable]
  public class CurveInfo {
    public AnimationCurve curve;
    public float startDelay = 0f;
    public float duration = 1f;
    public float nudgeStrength = 1f;
  }
  public CurveInfo curveAscend;
  public CurveInfo curveDescend;
  public bool useAscendForBoth;

  /// <summary>
  /// This is +1 for ascending moves or when the ascend curve serves both ways, and −1 when the
  /// descend curve is used; guishDelta multiplies by it so a lagging spring reads positive in
  /// either direction.
  /// </summary>
  private int _guishSign = 1;
  public SpringInterper guishSpring;
  
  private enum StretchStates {Pre = 0, Stretching, Post}
  private StretchStates _stretchState;
  public Vector2 stretchThresholds = new Vector2(0.01f, 0.99f);

  public float guishDelta {
    get {
      float val = 0f;

      if (guishSpring != null) {
        float diff = _value - guishSpring.value;
        val = diff * _guishSign;
      }

      return val;
    }
  }
  public bool isGuishStretching {
    get { return _stretchState == StretchStates.Stretching; }
  }
  public bool isPostGuishStretch {
    get { return _stretchState == StretchStates.Post; }
  }

  public override void SetGoal (float goal, bool instant=false) {
    base.SetGoal(goal, instant);
    // An instant goal snaps the spring too, instead of leaving it to catch up.
    if (instant && guishSpring != null) {
      guishSpring.SetGoal(goal, true);
    }
  }

  protected override void UpdateGoal () {
    // Kill the routine, if it's running.
    if (_interpRoutine != null) {
      StopCoroutine(_interpRoutine);
      _interpRoutine = null;
    }

    // Start animating from our current value.
    _interpRoutine = StartCoroutine(ExecuteInterp()); 
  }

  protected override void StopInterper () {
    base.StopInterper();
    _stretchState = StretchStates.Post;
  }

  protected override IEnumerator ExecuteInterp () {
    float fromValue = _value;
    _stretchState = StretchStates.Pre;

    // Decide which curve to use for our 'goal' based on our 'from' value.
    float direction = _goal - fromValue;

    CurveInfo useInfo = curveAscend;
    _guishSign = 1;
    float guishFactor = 1f;
    if (direction < 0) {
      
      // When the ascend curve serves both ways, the nudge is flipped for a downward move; with a
      // separate descend curve, the sign flip lives in _guishSign instead.
      guishFactor *= useAscendForBoth ? -1 : 1;

      if (!useAscendForBoth) {
        useInfo = curveDescend;
        _guishSign = -1;
      }
    }

    if (guishSpring != null && useInfo.nudgeStrength != 0f) {
      guishSpring.Nudge(useInfo.nudgeStrength * guishFactor);
    }
    

    // Delay.
    if (useInfo.startDelay > 0f) {
      float delayT = 0f;
      while (delayT < useInfo.startDelay) {
        yield return null;

        float delayDelta = UtilsTime.AdjustDeltaTime(Time.deltaTime, timeType);
        delayT += delayDelta;
      }
    }


    float animT = 0f;
    while (animT < useInfo.duration) {

      float curveVal = UtilsMath.EvaluateCurve(Mathf.Clamp01(animT/useInfo.duration), useInfo.curve);
      // LerpUnclamped lets curve values above 1 or below 0 overshoot the goal; for example, from 0
      // to 10 a curve value of 1.2 gives 12.
      _value = Mathf.LerpUnclamped(fromValue, _goal, curveVal);
      UpdatePosition();

      if (guishSpring != null) {
        guishSpring.SetGoal(_value);
      }

      switch (_stretchState) {
        case StretchStates.Pre:
          if (curveVal > stretchThresholds.x) {
            _stretchState = StretchStates.Stretching;
          }
        break;

        case StretchStates.Stretching:
          if (curveVal > stretchThresholds.y) {
            _stretchState = StretchStates.Post;
          }
        break;
      }

      yield return null; 

      float deltaTime = UtilsTime.AdjustDeltaTime(Time.deltaTime, timeType);
      animT += deltaTime;
    }

    // Make sure our guish value is correct.
    if (guishSpring != null) {
      guishSpring.SetGoal(_goal);
    }

    StopInterper();
  }

}
