/*
 * Lets the shared color fade drive a Light's color.
 */
using UnityEngine;

public class AnimateColorLight : AnimateColorBase {

  public Light mLight;

  protected override Color GetColor () {
    return mLight.color;
  }

  protected override void ApplyColor (Color color) {
    mLight.color = color;
  }
}
