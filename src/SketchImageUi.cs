/*
 * Shows a square sketch grid as a black-and-white texture and, when interactable, lets finger
 * input draw or erase cells. SetSketch must come first, since input, clearing and encoding all
 * read the stored data. Every change marks the sketch pending until Encode is called.
 */
using UnityEngine;
using UnityEngine.UI;

public class SketchImageUi : MonoBehaviour {
    [SerializeField] RawImage _sketchImageUi = default;
    [SerializeField] Transform _sketchLL = default;
    [SerializeField] Transform _sketchUR = default;
    Texture2D _sketchTexture;
    SketchData _sketchData;
    Color32[] _colors;
    [SerializeField] bool _isInteractable;
    [SerializeField] WorldFingerCatcher _fingerCatcherUi = default;
    bool _isDrawing = true;
    bool _hasChange;


    public bool isPending { get { return _hasChange; } }



    void Awake() {
        if (_isInteractable) {
            _fingerCatcherUi.OnInput += OnInput;
        }
    }

    public void SetSketch(SketchData data) {
        _sketchData = data;

        // A new texture and color buffer are made only when the grid size changes.
        if (_sketchTexture == null || _sketchTexture.width != _sketchData.size) {
            _sketchTexture = new Texture2D(_sketchData.size, _sketchData.size, UnityEngine.Experimental.Rendering.DefaultFormat.LDR, UnityEngine.Experimental.Rendering.TextureCreationFlags.None);
            _sketchImageUi.texture = _sketchTexture;
            _colors = new Color32[_sketchData.size * _sketchData.size];
        }

        UpdateDisplay();
    }

    void UpdateDisplay() {
        for (int x = 0; x < _sketchData.size; x++) {
            for (int y = 0; y < _sketchData.size; y++) {
                bool val = _sketchData.vals[x, y];
                // SketchData decides how a cell maps into the pixel buffer.
                int index = _sketchData.VectorToIndex(x, y);
                _colors[index] = val ? Color.black : Color.white;
            }
        }

        _sketchTexture.SetPixels32(_colors);
        _sketchTexture.Apply();
    }

    void OnInput(int fingerID, Vector2 pos0, Vector2 pos1, bool isTouchDown) {
        Vector2 interp0 = ScreenToInterp(pos0);
        Vector2 interp1 = ScreenToInterp(pos1);

        if (isTouchDown) {
            // A new touch stamps one cell; _isDrawing true paints black cells, false erases them.
            Stamp(interp1, _isDrawing);
        } else {
            const int CONNECTING_STAMP_COUNT = 16;
            for (int i = 0; i < CONNECTING_STAMP_COUNT; i++) {
                // Sixteen samples from 0 to 1 cover both ends of the drag segment so fast strokes
                // stay connected.
                float linInterp = i / (CONNECTING_STAMP_COUNT - 1f);
                Vector2 interp = Vector2.Lerp(interp0, interp1, linInterp);
                Stamp(interp, _isDrawing);
            }
        }

        UpdateDisplay();
    }

    void Stamp(Vector2 interp, bool val) {
        // Points off the canvas clamp to edge cells; with size 33, an x of 0.25 maps to cell 8.
        Vector2Int index = new Vector2Int(Mathf.RoundToInt(Mathf.Clamp01(interp.x) * (_sketchData.size - 1)), Mathf.RoundToInt(Mathf.Clamp01(interp.y) * (_sketchData.size - 1)));
        if (_sketchData.vals[index.x, index.y] != val) {
            // Only a real cell change marks the sketch pending.
            _hasChange = true;
            _sketchData.vals[index.x, index.y] = val;
        }
    }

    Vector2 ScreenToInterp(Vector2 screenPosition) {
        Vector2 worldPosition = CameraManager.instance.uiCamera.ScreenToWorldPoint(screenPosition);
        Vector2 localPosition = worldPosition - (Vector2)_sketchLL.position;
        Vector2 size = _sketchUR.position - _sketchLL.position;
        // The lower-left corner maps to (0,0) and the upper-right to (1,1).
        return new Vector2(localPosition.x / size.x, localPosition.y / size.y);
    }

    public void SetDrawing(bool isDrawing) {
        _isDrawing = isDrawing;
    }

    public void ClearAll() {
        for (int x = 0; x < _sketchData.size; x++) {
            for (int y = 0; y < _sketchData.size; y++) {
                if (_sketchData.vals[x, y]) {
                    _sketchData.vals[x, y] = false;
                    _hasChange = true;
                }
            }
        }

        UpdateDisplay();
    }

    public string Encode() {
        // Clearing the flag here makes isPending mean changed since the last encode.
        _hasChange = false;
        return _sketchData.Encode();
    }
}
