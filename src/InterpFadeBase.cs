using UnityEngine;

/// <summary>
/// Fades with an interper: its value, clamped to 0..1, is the alpha of fadeColor. Subclasses apply
/// the colour to their renderers.
/// </summary>
public abstract class InterpFadeBase : MonoBehaviour {

  public BaseInterper fadeInterper;
  public Color fadeColor = Color.white;

  protected abstract void ApplyColor(Color color);

  void Awake () {
    fadeInterper.OnInterpUpdated += OnFadeUpdated;
  }

  private void OnFadeUpdated (float interpValue) {
    Color color = fadeColor;
    color.a *= Mathf.Clamp01(interpValue);
    ApplyColor(color);
  }
}
