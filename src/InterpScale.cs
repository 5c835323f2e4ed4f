using UnityEngine;

/// <summary>
/// Squash and stretch: scales scaleTransform from a spring's velocity, or from how far a curve
/// interper's value leads its trailing spring.
/// </summary>
public class InterpScale : MonoBehaviour {

  public Transform scaleTransform;
  private Vector3 _originalPosition = Vector3.zero;

  private Transform[] _relocateTransforms;
  private Vector3[] _originalRelocatePositions;

  private Vector3 _originalScale = Vector3.one;

  public Vector3 scaleDirection = Vector3.right;
  public float scaleRadius;
  public Vector3 scaleStrength = new Vector3(0.25f, 0.25f, 0f);
  public Vector3 scaleMask = new Vector3(1f, -1f, 0f);

  public float maxDelta = 1f;
  public float overMaxFactor = 0.33f;

  private bool _isFlipped;

  public BaseInterper scaleInterper;

  private CurveInterper _curveInterper;
  private SpringInterper _springInterper;

  // Use this for initialization
  void Awake () {
    _originalPosition = scaleTransform.localPosition;
    _originalScale = scaleTransform.localScale;

    // Direct children are captured once here, so children added later are not relocated.
    _relocateTransforms = new Transform[scaleTransform.childCount];
    _originalRelocatePositions = new Vector3[_relocateTransforms.Length];
    for (int c=0, cCount=_relocateTransforms.Length; c<cCount; ++c) {
      _relocateTransforms[c] = scaleTransform.GetChild(c);
      _originalRelocatePositions[c] = _relocateTransforms[c].localPosition;
    }

    Relocate();


    // Check interper setup.
    _curveInterper = scaleInterper as CurveInterper;
    // For a curve interper, only its trailing spring is listened to. The delta is read as the
    // curve's lead over that spring.
    if (_curveInterper != null && _curveInterper.guishSpring != null) {
      _curveInterper.guishSpring.OnInterpUpdated += new BaseInterper.InterpChangedHandler(OnCurveInterpUpdated);
    }

    _springInterper = scaleInterper as SpringInterper;
    if (_springInterper != null) {
      _springInterper.OnInterpUpdated += new BaseInterper.InterpChangedHandler(OnSpringInterpUpdated);
    }
  }

  void OnDestroy () {
    // The interpers may outlive this component, so the handlers added in Awake are removed.
    if (_curveInterper != null && _curveInterper.guishSpring != null) {
      _curveInterper.guishSpring.OnInterpUpdated -= OnCurveInterpUpdated;
    }
    if (_springInterper != null) {
      _springInterper.OnInterpUpdated -= OnSpringInterpUpdated;
    }
  }


  /// <summary>
  /// Moves scaleTransform by -offset and its children by +offset. At the original scale the
  /// children keep their places, while the scaling pivot moves scaleRadius against scaleDirection.
  /// The flip mirrors the pivot.
  /// </summary>
  public void Relocate (bool flip=false) {
    _isFlipped = flip;

    // Define offset.
    Vector3 offset = scaleDirection * scaleRadius;

    if (flip) {
      offset *= -1;
    }

    // Apply to anchored scale transform.
    scaleTransform.localPosition = _originalPosition - offset;

    // Apply to additional relocated transforms.
    for (int c=0, cCount=_relocateTransforms.Length; c<cCount; ++c) {
      _relocateTransforms[c].localPosition = _originalRelocatePositions[c] + offset;
    }
   
  }


  private void OnCurveInterpUpdated (float interpValue) {
    ApplyScaleDelta(_curveInterper.guishDelta);
  }

  private void OnSpringInterpUpdated (float interpValue) {
    float delta = _springInterper.springVelocity;

    // A mirrored pivot reverses the velocity, so the stretch follows the mirrored side.
    if (_isFlipped) {
      delta *= -1f;
    }

    ApplyScaleDelta(delta);
  }


  private void ApplyScaleDelta (float delta) {
    // We're going to get our distance past the max delta as the excess.
    float maxExcess = Mathf.Max( 0f, Mathf.Abs(delta)-maxDelta );

    // Use the excess to create our ratio.
    // We're going to 'over clamp' to increase the animation for faster deltas.
    // Excess contributes 'less' and less to the total factor.
    float normalized = (
      Mathf.Clamp(delta, -maxDelta, maxDelta) + maxExcess * overMaxFactor * Mathf.Sign(delta)
    ) / maxDelta;

    // Calc our masked offset per our strength.
    Vector3 maskedOffset = Vector3.Scale(scaleMask, scaleStrength) * normalized;

    // Apply our scale to our handle.
    scaleTransform.localScale = _originalScale + maskedOffset;
  }
}
