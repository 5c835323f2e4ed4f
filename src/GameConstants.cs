/// <summary>
/// Values shared by the general components.
/// </summary>
public static class GameConstants
{
	/// <summary>
	/// Marks "no pointer". Pointer ids are small numbers (the mouse uses negative ones, touches
	/// count up from zero), so the lowest int is never one of them.
	/// </summary>
	public const int INVALID_TOUCH_ID = int.MinValue;

	/// <summary>
	/// The clocks that UtilsTime can adjust a frame's delta time for.
	/// </summary>
	public enum TimeTypes
	{
		Global
	}
}
