/*
 * Base for UI screens: Show turns the canvas and the optional enableHandle on or off together,
 * SetLayer sets the canvas draw order, and GetScreenID identifies a screen by its concrete
 * subclass type.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public abstract class ScreenBase : MonoBehaviour 
{
	#region Variables (Protected)
	protected bool _isEnabled = false;
	#endregion

	#region Variables (Public)
	public Canvas screenCanvas = null;
	public GameObject enableHandle = null;
	#endregion

	#region Functions (Unity)
	void Awake()
	{
		ScreenAwake();
	}
	#endregion

	#region Functions (Protected)
	protected virtual void ScreenAwake()
	{
		if (screenCanvas == null)
		{
			// Falls back to a Canvas on the same object when none is assigned in the inspector.
			screenCanvas = GetComponent<Canvas>();
		}
	}
	#endregion

	#region Functions (Public)
	public virtual void Show(bool doShow)
	{
		_isEnabled = doShow;
		screenCanvas.enabled = doShow;

		if (enableHandle)
		{
			enableHandle.SetActive(doShow);
		}
	}

	public void SetLayer(int layer)
	{
		screenCanvas.sortingOrder = layer;
	}

	public System.Type GetScreenID()
	{
		return (GetType());
	}

	protected IEnumerator ExecuteWait(float duration)
	{
		float animT = 0;
		// Waits on globally adjusted time; a duration of zero or less finishes without yielding a
		// frame.
		while (animT < duration)
		{
			yield return (null);

			float deltaTime = UtilsTime.AdjustDeltaTime(Time.deltaTime, GameConstants.TimeTypes.Global);
			animT += deltaTime;
		}
	}
	#endregion
}
