/*
 * Applies the shared fade's alpha to the SpriteRenderers gathered under fadeHandle once at awake,
 * keeping each one's RGB.
 */
using UnityEngine;

public class AnimateFadeSprite : AnimateFade {

  public Transform fadeHandle;
  private SpriteRenderer[] sprites;

  protected override void OnAwake () {
    base.OnAwake();

    sprites = fadeHandle.GetComponentsInChildren<SpriteRenderer>();
  }

  protected override void ApplyAlpha (float alpha) {
    // Iterate through and apply.
    for (int i=0, n=sprites.Length; i<n; ++i) {
      Color color = sprites[i].color;
      color.a = alpha;

      // Set and check for deactivation.
      sprites[i].color = color;
      // A renderer at zero alpha is switched off, and any positive alpha turns it back on.
      sprites[i].enabled = alpha > 0;
    }
  }
}
