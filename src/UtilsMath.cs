using UnityEngine;

/// <summary>
/// Small maths helpers shared by the game and its general components.
/// </summary>
public static class UtilsMath
{
	#region Functions (Public)
	/// <summary>
	/// Modulo that never goes negative for a positive divisor: Mod(-1, 4) is 3.
	/// </summary>
	public static int Mod(int value, int divisor)
	{
		int retValue = ((value % divisor) + divisor) % divisor;
		return (retValue);
	}

	/// <summary>
	/// Float modulo that never goes negative for a positive divisor: Mod(-0.25, 1) is 0.75.
	/// </summary>
	public static float Mod(float value, float divisor)
	{
		float retValue = value - divisor * Mathf.Floor(value / divisor);
		return (retValue);
	}

	/// <summary>
	/// The number of members an enum declares.
	/// </summary>
	public static int Size<TEnum>() where TEnum : System.Enum
	{
		int retValue = System.Enum.GetValues(typeof(TEnum)).Length;
		return (retValue);
	}

	/// <summary>
	/// Reads the curve at time t. A missing or empty curve is the straight line, so t comes back
	/// as it went in. Before the first key and after the last the end values hold; between two keys
	/// the value follows the cubic Hermite spline given by their tangents.
	/// </summary>
	public static float EvaluateCurve(float t, AnimationCurve curve)
	{
		float retValue = t;
		Keyframe[] keys = null;
		if (curve != null)
		{
			keys = curve.keys;
		}

		if (keys != null && keys.Length > 0)
		{
			Keyframe first = keys[0];
			Keyframe last = keys[keys.Length - 1];
			if (t <= first.time)
			{
				retValue = first.value;
			}
			else if (t >= last.time)
			{
				retValue = last.value;
			}
			else
			{
				int next = 1;
				while (keys[next].time < t)
				{
					next++;
				}
				Keyframe from = keys[next - 1];
				Keyframe to = keys[next];
				retValue = EvaluateSegment(t, from, to);
			}
		}

		return (retValue);
	}

	/// <summary>
	/// Hex digits of the colour's red, green and blue, without a leading '#': white is "FFFFFF".
	/// Channels are clamped to 0..1 first; alpha is left out.
	/// </summary>
	public static string ColorToHex(Color color)
	{
		string retValue = string.Format("{0:X2}{1:X2}{2:X2}", ChannelToByte(color.r), ChannelToByte(color.g), ChannelToByte(color.b));
		return (retValue);
	}
	#endregion

	#region Internal
	private static float EvaluateSegment(float t, Keyframe from, Keyframe to)
	{
		float retValue = from.value;
		float duration = to.time - from.time;
		if (duration > 0f)
		{
			float s = (t - from.time) / duration;
			float s2 = s * s;
			float s3 = s2 * s;
			float h00 = 2f * s3 - 3f * s2 + 1f;
			float h10 = s3 - 2f * s2 + s;
			float h01 = -2f * s3 + 3f * s2;
			float h11 = s3 - s2;
			retValue = h00 * from.value + h10 * duration * from.outTangent + h01 * to.value + h11 * duration * to.inTangent;
		}
		return (retValue);
	}

	private static int ChannelToByte(float channel)
	{
		int retValue = Mathf.RoundToInt(Mathf.Clamp01(channel) * 255f);
		return (retValue);
	}
	#endregion
}
