/*
 * Points the shared flash animation at one UI Graphic; setting alpha keeps its RGB and disables
 * the Graphic at zero alpha, so it stops drawing.
 */
using UnityEngine;
using UnityEngine.UI;


public class AnimateFlashUI : AnimateFlashBase{

  public Graphic flashGraphicUI;


  protected override Color GetColor () {
    return flashGraphicUI.color;
  }

  protected override void SetColor (Color color) {
    flashGraphicUI.color = color;
  }

  protected override void SetAlpha (float alpha) {
    Color flashColor = flashGraphicUI.color;
    flashColor.a = alpha;
    flashGraphicUI.color = flashColor;

    flashGraphicUI.enabled = alpha > 0;
  }
}
