using UnityEngine;
using System.Collections;

/// <summary>
/// Moves a value toward a goal over frames and reports each new value through OnInterpUpdated.
/// Subclasses decide how the value travels in ExecuteInterp.
/// </summary>
public abstract class BaseInterper : MonoBehaviour {

  public delegate void InterpChangedHandler(float interpValue);
  public event InterpChangedHandler OnInterpUpdated = delegate {};

  public GameConstants.TimeTypes timeType = GameConstants.TimeTypes.Global;

  protected float _value;
  protected float _goal;
  protected Coroutine _interpRoutine;

  public float value {
    get { return _value; }
  }

  public float goal {
    get { return _goal; }
  }

  /// <summary>
  /// An instant goal, or any goal on an inactive object (which can run no coroutine), is reached
  /// at once and reported.
  /// </summary>
  public virtual void SetGoal (float goal, bool instant=false) {
    _goal = goal;

    if (instant || !gameObject.activeInHierarchy) {
      StopInterper();
    }
    else {
      UpdateGoal();
    }
  }

  /// <summary>
  /// Reports the current value to the listeners.
  /// </summary>
  protected void UpdatePosition () {
    OnInterpUpdated(_value);
  }

  /// <summary>
  /// Starts the routine when none runs; a running one reads the new goal as it goes.
  /// </summary>
  protected virtual void UpdateGoal () {
    if (_interpRoutine == null) {
      _interpRoutine = StartCoroutine(ExecuteInterp());
    }
  }

  /// <summary>
  /// Ends the run at the goal: the routine stops, the value becomes the goal and is reported.
  /// </summary>
  protected virtual void StopInterper () {
    if (_interpRoutine != null) {
      StopCoroutine(_interpRoutine);
      _interpRoutine = null;
    }

    _value = _goal;
    UpdatePosition();
  }

  protected abstract IEnumerator ExecuteInterp ();

  /// <summary>
  /// Deactivation stops the routine, so its handle is dropped and the next goal starts a new one
  /// from the current value.
  /// </summary>
  void OnDisable () {
    _interpRoutine = null;
  }
}
