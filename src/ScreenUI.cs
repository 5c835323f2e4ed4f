using UnityEngine;

/// <summary>
/// Base for the game's screens: routes the presses of the buttons under the screen to
/// OnButtonPressed, and runs OnUpdate each frame while the screen is shown.
/// </summary>
public class ScreenUI : ScreenBase
{
	#region Functions (Unity)
	/// <summary>
	/// Runs every frame, shown or not; OnUpdate only while shown.
	/// </summary>
	void Update()
	{
		if (_isEnabled)
		{
			OnUpdate(UtilsTime.AdjustDeltaTime(Time.deltaTime, GameConstants.TimeTypes.Global));
		}
	}
	#endregion

	#region Functions (Protected)
	/// <summary>
	/// The buttons under the screen when it wakes are hooked up here. Buttons added later are
	/// hooked up only by a later RegisterButtons(true).
	/// </summary>
	protected override void ScreenAwake()
	{
		base.ScreenAwake();
		RegisterButtons(true);
	}

	/// <summary>
	/// Subscribes (or unsubscribes) OnButtonPressed to the press event of every button under the
	/// screen, inactive ones included. A button is never subscribed twice.
	/// </summary>
	protected void RegisterButtons(bool doRegister)
	{
		CustomButtonUI[] buttons = GetComponentsInChildren<CustomButtonUI>(true);
		for (int i = 0; i < buttons.Length; i++)
		{
			buttons[i].OnPressed -= OnButtonPressed;
			if (doRegister)
			{
				buttons[i].OnPressed += OnButtonPressed;
			}
		}
	}

	/// <summary>
	/// Called every frame while the screen is shown, with the frame's global time.
	/// </summary>
	protected virtual void OnUpdate(float deltaTime)
	{
	}
	#endregion

	#region Functions (Public)
	/// <summary>
	/// A press of a registered button, with the button's name as CustomButtonUI reports it.
	/// </summary>
	public virtual void OnButtonPressed(string buttonName)
	{
	}
	#endregion
}
