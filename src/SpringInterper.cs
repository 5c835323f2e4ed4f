using UnityEngine;
using System.Collections;

/// <summary>
/// A damped spring pulls the value toward its goal, so it can overshoot and settle. Nudge kicks the
/// value with extra speed.
/// </summary>
public class SpringInterper : BaseInterper {

  public float springStrength = 150f;
  public float springDamping = 12f;
  /// <summary>
  /// The run ends once both the distance to the goal and the speed are below this.
  /// </summary>
  public float restThreshold = 0.001f;

  private float _springVelocity;

  /// <summary>
  /// The value's speed, in units per second.
  /// </summary>
  public float springVelocity {
    get { return _springVelocity; }
  }

  /// <summary>
  /// Adds speed to the value and makes sure the spring is running.
  /// </summary>
  public void Nudge (float strength) {
    _springVelocity += strength;

    if (gameObject.activeInHierarchy) {
      UpdateGoal();
    }
  }

  protected override void StopInterper () {
    _springVelocity = 0f;
    base.StopInterper();
  }

  protected override IEnumerator ExecuteInterp () {
    bool isResting = false;
    while (!isResting) {
      yield return null;

      float deltaTime = UtilsTime.AdjustDeltaTime(Time.deltaTime, timeType);

      // Semi-implicit Euler: the speed is updated first and then moves the value.
      float acceleration = (_goal - _value) * springStrength - _springVelocity * springDamping;
      _springVelocity += acceleration * deltaTime;
      _value += _springVelocity * deltaTime;
      UpdatePosition();

      isResting = Mathf.Abs(_goal - _value) < restThreshold && Mathf.Abs(_springVelocity) < restThreshold;
    }

    StopInterper();
  }
}
