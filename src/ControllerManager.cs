/*
 * Merges every IController found under this object into one set of named controls. Each update,
 * while enabled, it feeds each controller the adjusted delta time, raises OnFrameReportComplete,
 * then raises OnDirectionChanged when the dpad direction differs from the last update. Queries
 * combine controllers: held checks OR them, press and release checks also require that no
 * controller is in Stay, and axes take the first controller with a non-zero value.
 */
using UnityEngine;

public class ControllerManager : MonoBehaviour
{
    private static ControllerManager _instance;
    /// <summary>
    /// Looked up in the scene on first use and cached; stays null if none exists.
    /// </summary>
    public static ControllerManager instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = GameObject.FindObjectOfType(typeof(ControllerManager)) as ControllerManager;
            }
            return _instance;
        }
    }

    public enum ControlTypes
    {
        Left,
        Right,
        Up,
        Down,
        Digital0,
        Digital1,
        Digital2,
        Digital3,
        Shoulder0,
        Shoulder1,
        SIZE
    }

    /// <summary>
    /// SIZE sits last in ControlTypes, so this equals the number of controls, 10.
    /// </summary>
    public const int CONTROL_COUNT = (int)ControlTypes.SIZE;

    public enum JoystickTypes
    {
        Left,
        Right,
        SIZE
    }

    private bool _isEnabled = true;

    public IController[] controllers;

    public bool reportJoystickAsDpad;

    void Start()
    {
        // Controllers are gathered once in Start; ones added later are not seen.
        controllers = GetComponentsInChildren<IController>();
        for (int i = 0; i < controllers.Length; i++)
        {
            controllers[i].Init();
        }
    }

    public delegate void DirectionHandler(Vector2 dpadDirection);
    /// <summary>
    /// Both events start with an empty handler so Update can raise them without a null check.
    /// </summary>
    public event DirectionHandler OnDirectionChanged = delegate { };
    public delegate void FrameReportHandler();
    public event FrameReportHandler OnFrameReportComplete = delegate { };

    void Update()
    {
        if (_isEnabled)
        {
            float gameDeltaTime = UtilsTime.AdjustDeltaTime(Time.deltaTime, GameConstants.TimeTypes.Global);

            for (int i = 0; i < controllers.Length; i++)
            {
                controllers[i].UpdateInput(gameDeltaTime);
            }

            OnFrameReportComplete();

            // Compared with the last reported value so handlers fire only on a change, including a
            // change back to zero.
            Vector2 currentDirection = GetDpadDirection();
            if (currentDirection != _lastDirection)
            {
                _lastDirection = currentDirection;
                OnDirectionChanged(currentDirection);
            }
        }
    }

    public void SetEnabled(bool isEnabled)
    {
        if (isEnabled != _isEnabled)
        {
            _isEnabled = isEnabled;
            // Only disabling touches the controllers; enabling just lets Update run again.
            if (_isEnabled == false)
            {
                for (int i = 0; i < controllers.Length; i++)
                {
                    controllers[i].Disable();
                }
            }
        }
    }

    public bool GetControlDown(ControlTypes type)
    {
        bool result = false;

        bool stateDown = false;
        bool stateStay = false;

        for (int i = 0; i < controllers.Length; i++)
        {
            stateDown |= controllers[i].GetControlData(type).isEventDown;
            stateStay |= controllers[i].GetControlData(type).isEventStay;
        }

        // A Stay on any controller vetoes the press, so pressing a control on a second controller
        // while the first still holds it does not report a new Down.
        if (stateDown == true &&
            stateStay == false)
        {
            result = true;
        }

        return result;
    }

    public bool GetControlUp(ControlTypes type)
    {
        bool result = false;

        bool stateUp = false;
        bool stateStay = false;

        for (int i = 0; i < controllers.Length; i++)
        {
            stateUp |= controllers[i].GetControlData(type).isEventUp;
            stateStay |= controllers[i].GetControlData(type).isEventStay;
        }

        // Same veto as GetControlDown: a release on one controller is ignored while another still
        // holds the control.
        if (stateUp == true &&
            stateStay == false)
        {
            result = true;
        }

        return result;
    }

    public bool GetControl(ControlTypes type)
    {
        bool result = false;
        for (int i = 0; i < controllers.Length; i++)
        {
            // IsDown also counts the Up update, so this stays true on the release update.
            result |= controllers[i].GetControlData(type).IsDown();
        }
        return result;
    }

    public bool GetControl(ControlTypes type, float minDuration)
    {
        bool result = false;
        for (int i = 0; i < controllers.Length; i++)
        {
            result |= controllers[i].GetControlData(type).IsDown(minDuration);
        }
        return result;
    }

    #region === INPUT BEHAVIORS ===
    private Vector2 _lastDirection = Vector2.zero;

    public Vector2 GetDpadDirection()
    {
        Vector2 result = Vector2.zero;
        // Right wins over Left and Up wins over Down when both are held.
        if (GetControl(ControlTypes.Right) == true)
        {
            result.x = 1f;
        }
        else if (GetControl(ControlTypes.Left) == true)
        {
            result.x = -1f;
        }

        if (GetControl(ControlTypes.Up) == true)
        {
            result.y = 1f;
        }
        else if (GetControl(ControlTypes.Down) == true)
        {
            result.y = -1f;
        }

        //If the left joystick exceeds the 8 snap angles + reportJoystick is true,
        //  we have this entire system default to reporting the "snapped-to" dpad direction
        //  Could be full behavior enabled for the right joystick as well, if necessary
        if (reportJoystickAsDpad == true)
        {
            Vector2 joystickLeftAxis = GetAxis(JoystickTypes.Left, false);
            // The stick replaces the dpad only when its squared length is larger; dpad results
            // have squared length 0, 1 or 2.
            if (joystickLeftAxis.sqrMagnitude > result.sqrMagnitude)
            {
                //Find the closest dpad output for their joystick value (Dot product comparisons)
                float closest = -2f;
                Vector2 closestGuess = Vector2.right;
                Vector2 normalizedAxis = joystickLeftAxis.normalized;
                // closest starts at -2, below any dot product of unit vectors, which ranges from
                // -1 to 1, so the first of the eight directions always replaces it.
                for (int x = -1; x <= 1; x++)
                {
                    for (int y = -1; y <= 1; y++)
                    {
                        if (!(x == 0 && y == 0))
                        {
                            Vector2 dpadGuess = new Vector2(x, y);
                            // Picks the largest dot product; stick (0.6, 0.3) scores 0.89 for
                            // right and 0.95 for (1, 1), so it snaps to the diagonal. Strict >
                            // keeps the first of tied candidates.
                            float currentDot = Vector2.Dot(dpadGuess.normalized, normalizedAxis);
                            if (currentDot > closest)
                            {
                                closest = currentDot;
                                closestGuess = dpadGuess;
                            }
                        }
                    }
                }
                // The snapped value is not normalized, so diagonals come out as (1, 1).
                result = closestGuess;
            }
        }

        return result;
    }

    public Vector2 GetAxis(JoystickTypes type = JoystickTypes.Left)
    {
        bool isJoystickDpad = reportJoystickAsDpad;
        if (type != JoystickTypes.Left)
        {
            // Only the left stick follows reportJoystickAsDpad.
            isJoystickDpad = false;
        }
        return GetAxis(type, isJoystickDpad);
    }

    public Vector2 GetAxis(JoystickTypes type, bool isJoystickDpad)
    {
        Vector2 result = Vector2.zero;
        for (int i = 0; i < controllers.Length; i++)
        {
            Vector2 axis = controllers[i].GetAxis(type, isJoystickDpad);
            // The first controller in array order with a non-zero value wins; values are not
            // summed.
            if (axis != Vector2.zero)
            {
                result = axis;
                break;
            }
        }
        return result;
    }

    //A dpad axis implementation
    public static Vector2 DpadToDirection(ControlData left, ControlData right, ControlData up, ControlData down, bool clampAsJoystick = false)
    {
        Vector2 result = Vector2.zero;
        // Priority here is the reverse of GetDpadDirection: Left beats Right and Down beats Up.
        if (left.IsDown())
        {
            result.x = -1f;
        }
        else if (right.IsDown())
        {
            result.x = 1f;
        }

        if (down.IsDown())
        {
            result.y = -1f;
        }
        else if (up.IsDown())
        {
            result.y = 1f;
        }

        if (clampAsJoystick == true &&
            result != Vector2.zero)
        {
            // Scales diagonals to unit length, so (1, 1) becomes about (0.71, 0.71) like a
            // joystick.
            result = result.normalized;
        }

        return result;
    }

    #endregion
}
