/*
 * Writes each faded color to every sprite in fadeSprites, replacing its whole color.
 */
using UnityEngine;

public class InterpFadeSprite : InterpFadeBase {

  public SpriteRenderer[] fadeSprites;

  protected override void ApplyColor(Color color) {
    for (int i=0, iCount=fadeSprites.Length; i<iCount; ++i) {
      fadeSprites[i].color = color;
    }
  }
}
