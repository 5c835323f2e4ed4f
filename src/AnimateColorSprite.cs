/*
 * Lets the shared color fade drive a SpriteRenderer's tint.
 */
using UnityEngine;

public class AnimateColorSprite : AnimateColorBase {

  public SpriteRenderer mSprite;

  protected override Color GetColor () {
    return mSprite.color;
  }

  protected override void ApplyColor (Color color) {
    mSprite.color = color;
  }
}
