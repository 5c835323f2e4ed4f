/*
 * Turns the local player's press into a networked buzzing flag and plays the buzz effects on
 * request. While the display element is enabled, Update polls the on-screen button and keys each
 * frame, and SetLocalDown queues the IsBuzzing property only when the pressed state changes.
 * SetBuzzing drives sound, particles and shake apart from local input.
 */
using UnityEngine;

public class BuzzerUi : MonoBehaviour {
    [SerializeField] CustomButtonUI _buttonUi = default;
    bool _isDown;
    [SerializeField] VerbotenDisplayElement _element = default;
    bool _isEnabled;
    [SerializeField] GameObject _buzzEffectEnableHandle = default;
    [SerializeField] AnimateShake _buzzEffectShaker = default;
    [SerializeField] AudioSource _buzzSound = default;
    [SerializeField] ParticleSystem _fxBuzz = default;

    void Awake() {
        _element.OnEnableUpdated += OnEnableUpdated;
    }

    void OnEnableUpdated(bool isEnabled) {
        _isEnabled = isEnabled;
        // Forces a release to be sent on every enable change, so a press held across the switch is
        // not left buzzing.
        SetLocalDown(false, true);
    }

    void Update() {
        bool isDown = false;
        if (_isEnabled) {
            isDown = _buttonUi.isHeld;
            if (!isDown) {
                if (Input.anyKey) {
                    // Input.anyKey also counts mouse buttons, so keys and other mouse buttons buzz
                    // only while the left button is not held.
                    if (!Input.GetMouseButton(0)) {
                        isDown = true;
                    }
                }
            }
        }
        SetLocalDown(isDown);
    }

    void SetLocalDown(bool isDown, bool force = false) {
        if (force || isDown != _isDown) {
            _isDown = isDown;
            FlowController.instance.QueueProperty(GameType.Verboten, VerbotenFlow.VerbotenInt.IsBuzzing, _isDown ? 1 : 0, FlowController.instance.playerId);
        }
    }

    public void SetBuzzing(bool isBuzzing) {
        _buzzEffectEnableHandle.SetActive(isBuzzing);
        if (isBuzzing) {
            _buzzSound.Play();
            _fxBuzz.Play();
            _buzzEffectShaker.Shake(1f);
        } else {
            _buzzSound.Stop();
            _fxBuzz.Stop();
            _buzzEffectShaker.StopShake();
        }
        
    }

}
