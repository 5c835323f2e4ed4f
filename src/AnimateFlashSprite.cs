/*
 * Points the shared flash animation at one SpriteRenderer; setting alpha keeps its RGB and
 * disables the renderer whenever alpha reaches zero.
 */
using UnityEngine;

public class AnimateFlashSprite : AnimateFlashBase{

  public SpriteRenderer flashSprite;


  protected override Color GetColor () {
    return flashSprite.color;
  }

  protected override void SetColor (Color color) {
    flashSprite.color = color;
  }

  protected override void SetAlpha (float alpha) {
    Color flashColor = flashSprite.color;
    flashColor.a = alpha;
    flashSprite.color = flashColor;

    flashSprite.enabled = alpha > 0;
  }
}
