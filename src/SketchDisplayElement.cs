using UnityEngine;

/// <summary>
/// Represents a single player-hosted interactable circle which determines our input to the game
/// This doesn't care about the value of that input!
/// </summary>
public class SketchDisplayElement : MonoBehaviour
{
    #region events
    /// <summary>
    /// Definition for enabled change
    /// </summary>
    public delegate void EnableHandle(bool isEnabled);

    /// <summary>
    /// Definition for indexed change
    /// </summary>
    public delegate void IndexHandler(int index, bool instant);

    /// <summary>
    /// Definition for interactable change
    /// </summary>
    public delegate void InteractHandler(bool isInteractable);

    /// <summary>
    /// Definition for sketch change
    /// </summary>
    public delegate void SketchHandler(SketchData data);

    /// <summary>
    /// Enabling change
    /// </summary>
    public event EnableHandle OnEnableUpdated = delegate {};

    /// <summary>
    /// Interactable change
    /// </summary>
    public event InteractHandler OnInteractUpdated = delegate {};

    /// <summary>
    /// Index change (tell the index card to update based on this team state if needed)
    /// </summary>
    public event IndexHandler OnIndexUpdated = delegate {};

    /// <summary>
    /// Sketch change (tell the index card to update based on this team state if needed)
    /// </summary>
    public event SketchHandler OnSketchUpdated = delegate { };
    #endregion

    #region internal
    [SerializeField] 
    GameObject _enableHandle;

    [SerializeField]
    CustomButtonUI[] _buttonsUis;

    [SerializeField]
    SketchFlow.Team[] _validTeams;

    bool _enabledFlag = false;

    /// <summary>
    /// Starts as true so the first SetTeam that matches no team still hides the element.
    /// </summary>
    bool _isEnabled = true;
    #endregion

    /// <summary>
    /// Toggle visibility state among non/active players
    /// </summary>
    public void SetTeam(SketchFlow.Team team)
    {
        bool show = false;

        for (int t = 0; t < _validTeams.Length; t++)
        {
            if (team == _validTeams[t])
            {
                show = true;
                break;
            }
        }

        // Events fire only on a real change, so repeated calls with the same team do nothing.
        if (show != _isEnabled)
        {
            _isEnabled = show;

            // The player was enabled on this round!
            _enabledFlag = _isEnabled;

            OnEnableUpdated(_isEnabled);

            _enableHandle.SetActive(_isEnabled);
        }
    }

    /// <summary>
    /// Set whether or not tapping is enabled
    /// </summary>
    public void SetInteractable(bool isInteractable)
    {
        for (int i = 0; i < _buttonsUis.Length; i++)
        {
            _buttonsUis[i].interactable = isInteractable;
        }

        OnInteractUpdated(isInteractable);
    }

    /// <summary>
    /// Card index
    /// </summary>
    public void SetIndex(int index)
    {
        if (_isEnabled)
        {
            // The first index after being enabled is flagged instant, and later ones are not.
            OnIndexUpdated(index, _enabledFlag);
            _enabledFlag = false;
        }
    }

    /// <summary>
    /// Update card content
    /// </summary>
    public void RefreshSketch(SketchData data)
    {
        // Hidden elements pass on no sketch updates.
        if (_isEnabled)
        {
            OnSketchUpdated(data);
        }
    }
}
