using UnityEngine;

/// <summary>
/// Switches the target frame rate between 60 and 30 frames a second.
/// </summary>
public class SixtyFrames : MonoBehaviour
{
	#region Variables (Private)
	private const int FRAMES_HIGH = 60;
	private const int FRAMES_LOW = 30;
	private bool _is60Frames = true;
	#endregion

	#region Functions (Public)
	public void Set(bool is60Frames)
	{
		_is60Frames = is60Frames;
		Application.targetFrameRate = (_is60Frames ? FRAMES_HIGH : FRAMES_LOW);
	}

	/// <summary>
	/// Flips between the two rates and returns true when the new rate is 60.
	/// </summary>
	public bool Toggle()
	{
		Set(!_is60Frames);
		return (_is60Frames);
	}
	#endregion
}
