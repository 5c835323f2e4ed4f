/// <summary>
/// Turns the engine's frame time into the time of one of the game's clocks.
/// </summary>
public static class UtilsTime
{
	#region Functions (Public)
	/// <summary>
	/// Nothing in the game scales or pauses a clock, so every time type runs on frame time.
	/// </summary>
	public static float AdjustDeltaTime(float deltaTime, GameConstants.TimeTypes timeType = GameConstants.TimeTypes.Global)
	{
		return deltaTime;
	}
	#endregion
}
