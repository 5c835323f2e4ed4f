using UnityEngine;

public class AnimateFadeUI : AnimateFade {

  public CanvasGroup fadeGroup;

  private bool _interactive;
  private bool _blocksRaycasts;

  protected override void OnAwake () {
    base.OnAwake();

    if (fadeGroup != null) {
      // Saved once, so a fade-in restores the group's own interactable and raycast settings
      // instead of forcing them on.
      _interactive = fadeGroup.interactable;
      _blocksRaycasts = fadeGroup.blocksRaycasts;
    }
  }

  protected override void ApplyAlpha (float alpha) {
    fadeGroup.alpha = alpha;
    // At zero alpha the group's object is deactivated as well as made transparent, unless it is
    // the fader's own object, which must stay active to run its fades.
    if (fadeGroup.gameObject != gameObject) {
      fadeGroup.gameObject.SetActive(alpha>0);
    }

    bool hasAlpha = alpha > 0f;
    fadeGroup.interactable = hasAlpha && _interactive;
    fadeGroup.blocksRaycasts = hasAlpha && _blocksRaycasts;
  }
}
