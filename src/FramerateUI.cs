/*
 * Shows a frame rate averaged over framesRead frames by summing each frame's whole-number
 * instantaneous rate, and rewrites the text only when that average changes.
 */
using UnityEngine;
using UnityEngine.UI;

public class FramerateUI : MonoBehaviour
{
	#region Variables (Private)
	private int total = 0;
	private int index = 0;
	private int framesRead = 30;
	private int lastFrameDisplayed = -1;
	#endregion

	#region Variables (Public)
	public Text textUI = null;
	#endregion

	#region Functions (Unity)
	void Update()
	{
		total += (int)(1f / Time.deltaTime);
		index++;

		if (index >= framesRead)
		{
			// Example: rates summing to 1770 over 30 frames give 59, while 1771 rounds up to 60.
			int currentFrame = Mathf.CeilToInt((total * 1f) / (framesRead * 1f));
			if (currentFrame != lastFrameDisplayed)
			{
				lastFrameDisplayed = currentFrame;
				textUI.text = "" + currentFrame;
			}

			total = 0;
			index = 0;
		}
	}
	#endregion
}
