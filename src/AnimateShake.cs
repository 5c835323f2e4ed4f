using UnityEngine;
using System.Collections;

/// <summary>
/// Jitters shakeHandle around its resting local position, each frame by a random offset of up to
/// shakeRange times the strength, until StopShake puts it back.
/// </summary>
public class AnimateShake : MonoBehaviour {

  public Transform shakeHandle;
  public Vector3 shakeRange = new Vector3(5f, 5f, 0f);

  private Vector3 _originalPosition = Vector3.zero;
  private Coroutine _shakeRoutine;

  void Awake () {
    _originalPosition = shakeHandle.localPosition;
  }

  /// <summary>
  /// Starts shaking, or changes the strength of a running shake. Only runs while active.
  /// </summary>
  public void Shake (float strength) {
    StopShake();

    if (gameObject.activeInHierarchy) {
      _shakeRoutine = StartCoroutine(ExecuteShake(strength));
    }
  }

  public void StopShake () {
    if (_shakeRoutine != null) {
      StopCoroutine(_shakeRoutine);
      _shakeRoutine = null;
    }

    shakeHandle.localPosition = _originalPosition;
  }

  IEnumerator ExecuteShake (float strength) {
    while (true) {
      Vector3 offset = new Vector3(
        Random.Range(-1f, 1f) * shakeRange.x,
        Random.Range(-1f, 1f) * shakeRange.y,
        Random.Range(-1f, 1f) * shakeRange.z);
      shakeHandle.localPosition = _originalPosition + offset * strength;

      yield return null;
    }
  }

  /// <summary>
  /// Deactivation stops the routine; the handle goes back to rest.
  /// </summary>
  void OnDisable () {
    _shakeRoutine = null;
    shakeHandle.localPosition = _originalPosition;
  }
}
