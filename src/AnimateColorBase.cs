/*
 * Fades a color from its current value to a new one over fadeDuration seconds, or sets it at once,
 * reading and writing it only through the subclass's GetColor and ApplyColor.
 */
using UnityEngine;
using System.Collections;

public abstract class AnimateColorBase : MonoBehaviour {

  public float fadeDuration = 1f; 

  private Coroutine activeRoutine;

  protected abstract Color GetColor();
  protected abstract void ApplyColor(Color color);

  public void SetColor (Color newColor, bool instant = false) {

    // Stopping the running fade first means only the newest request drives the color.
    if (activeRoutine != null) {
      StopCoroutine(activeRoutine);
      activeRoutine = null;
    }

    if (instant) {
      ApplyColor(newColor);
    }
    else {
      activeRoutine = StartCoroutine(ExecuteSetColor(newColor));
    }
  }

  IEnumerator ExecuteSetColor (Color newColor) {
    Color fromColor = GetColor();
    float animT = 0f;

    while (animT < fadeDuration) {
      float blendT = Mathf.Clamp( (animT/fadeDuration), 0, 1f);
      Color blendedColor = Color.Lerp(fromColor, newColor, blendT);
      ApplyColor(blendedColor);

      yield return null;

      float deltaTime = UtilsTime.AdjustDeltaTime(Time.deltaTime, GameConstants.TimeTypes.Global);
      animT += deltaTime;
    }

    // The last frame inside the loop blends short of the target, and with fadeDuration at or below
    // zero the loop never runs, so the exact color is set here.
    ApplyColor(newColor);
    activeRoutine = null;
  }
}
