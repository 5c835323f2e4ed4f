/*
 * Gates a Verboten UI section by the local player's team and forwards enable, interactable and
 * index changes to listeners through events, which start with empty handlers so raising them needs
 * no null check.
 */
using UnityEngine;

public class VerbotenDisplayElement : MonoBehaviour {
    public delegate void EnableHandle(bool isEnabled);
    public delegate void InteractHandler(bool isInteractable);
    public delegate void IndexHandler(int index, bool instant);
    public event EnableHandle OnEnableUpdated = delegate { };
    public event InteractHandler OnInteractUpdated = delegate { };
    public event IndexHandler OnIndexUpdated = delegate { };

    [SerializeField] GameObject _enableHandle = default;
    [SerializeField] CustomButtonUI[] _buttonsUis = default;
    [SerializeField] VerbotenFlow.Team[] _validTeams = default;

    /// <summary>
    /// Starting enabled means a first SetTeam with a valid team raises nothing.
    /// </summary>
    bool _isEnabled = true;
    bool _enabledFlag;

    public void SetTeam(VerbotenFlow.Team team) {
        bool isEnabled = false;
        for (int i = 0; i < _validTeams.Length; i++) {
            if (team == _validTeams[i]) {
                isEnabled = true;
                break;
            }
        }

        if (isEnabled != _isEnabled) {
            _isEnabled = isEnabled;
            _enabledFlag = _isEnabled;
            // Listeners hear the change before the section is shown or hidden.
            OnEnableUpdated(_isEnabled);
            _enableHandle.SetActive(_isEnabled);
        }
    }

    public void SetInteractable(bool isInteractable) {
        for (int i = 0; i < _buttonsUis.Length; i++) {
            _buttonsUis[i].interactable = isInteractable;
        }

        OnInteractUpdated(isInteractable);
    }

    public void SetIndex(int index) {
        if (_isEnabled) {
            // The first index after becoming enabled is sent as instant so views snap into place
            // instead of animating.
            OnIndexUpdated(index, _enabledFlag);
            _enabledFlag = false;
        }
    }

}
