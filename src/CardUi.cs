/*
 * Animates a pooled word card through separate interpolators for X, Y, flip and scale, each
 * reporting through an update callback that writes the matching transform. SetPosition only sets
 * goals; the callbacks do the visible work and, when asked, pool the card once it arrives.
 */
using TMPro;
using UnityEngine;

public class CardUi : PoolableUI {
    [SerializeField] TextMeshProUGUI _wordTextUi = default;
    [SerializeField] TextMeshProUGUI[] _clueTextUis = default;

    [SerializeField] Transform _moveHandle = default;
    [SerializeField] BaseInterper _moveInterperX = default;
    [SerializeField] BaseInterper _moveInterperY = default;
    bool _poolOnMoveEnded;

    [SerializeField] Transform _rotateHandle = default;
    [SerializeField] BaseInterper _rotateInterper = default;
    [SerializeField] GameObject _frontEnableHandle = default;
    [SerializeField] GameObject _backEnableHandle = default;

    [SerializeField] Transform _scaleHandle = default;
    [SerializeField] BaseInterper _scaleInterper = default;
    [SerializeField] float _minScale = 0.66f;
    [SerializeField] CanvasGroup _shadeGroup = default;

    VerbotenCardData _data;

    public override void OnFirstInit() {
        base.OnFirstInit();

        _moveInterperX.OnInterpUpdated += OnMoveUpdated;
        _moveInterperY.OnInterpUpdated += OnMoveUpdated;
        _rotateInterper.OnInterpUpdated += OnRotationUpdate;
        _scaleInterper.OnInterpUpdated += OnScaleUpdated;
    }

    public void SetData(VerbotenCardData data) {
        _data = data;
        if (_data != null) {
            _wordTextUi.text = _data.word;
            for (int i = 0; i < _clueTextUis.Length; i++) {
                // Clues are read by text slot index, so the data must hold at least as many clues
                // as there are clue texts.
                _clueTextUis[i].text = _data.clues[i];
            }
        }
    }

    /**********************************
     * OVERRIDES
     *********************************/
    public override void OnPooled() {
        base.OnPooled();

        _poolOnMoveEnded = false;
        // Null data leaves the old texts on screen until the next SetData.
        SetData(null);
    }


    /**********************************
     * FUNCTIONS
     *********************************/
    void OnMoveUpdated(float interpValue) {
        // Both axis callbacks rebuild the whole position from current values, keeping the parent's
        // depth.
        Vector3 position = new Vector3(_moveInterperX.value, _moveInterperY.value, _moveHandle.parent.position.z);
        _moveHandle.position = position;

        if (_poolOnMoveEnded) {
            Vector3 offset = position - new Vector3(_moveInterperX.goal, _moveInterperY.goal, 0);
            offset.z = 0;
            // A squared distance of 0.1 means the card pools itself once within about 0.32 units
            // of its goal.
            if (offset.sqrMagnitude <= 0.1f) {
                UtilsGameObjects.Pool(this);
            }
        }
    }

    void OnRotationUpdate(float interpValue) {
        float degrees = interpValue * 180;
        _rotateHandle.localRotation = Quaternion.Euler(Vector3.down * degrees);

        // Interp 0 is face up and 1 face down; the faces swap at half way.
        bool isFacingFront = degrees < 90;
        _frontEnableHandle.SetActive(isFacingFront);
        _backEnableHandle.SetActive(!isFacingFront);
    }

    void OnScaleUpdated(float interpValue) {
        // Interp 0 gives full size and no shade; with the default 0.66 minimum, 0.33 gives scale
        // about 0.89 and shade 0.33.
        float scale = Mathf.LerpUnclamped(1, _minScale, interpValue);
        _scaleHandle.localScale = Vector3.one * scale;

        float shade = Mathf.Lerp(0, 1, interpValue);
        _shadeGroup.alpha = shade;
        _shadeGroup.enabled = shade > 0;
    }

    public void SetPosition(Vector3 position, bool isFaceUp, float scaleInterp, bool instant, bool poolOnMoveEnded = false) {
        _moveInterperX.SetGoal(position.x, instant);
        _moveInterperY.SetGoal(position.y, instant);
        _rotateInterper.SetGoal(isFaceUp ? 0 : 1, instant);
        _scaleInterper.SetGoal(scaleInterp, instant);

        // Each call overwrites the flag, so a later move without it cancels pending pooling.
        _poolOnMoveEnded = poolOnMoveEnded;
    }
}
