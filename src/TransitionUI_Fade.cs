using System.Collections;
using UnityEngine;

/// <summary>
/// A screen that fades a cover over the others, for ScreenManager.Flush&lt;T&gt;: the screens
/// change while it is opaque.
/// </summary>
public class TransitionUI_Fade : ScreenUI
{
	#region Variables (Private)
	[SerializeField] private CanvasGroup _fadeGroup = null;
	[SerializeField] private float _fadeDuration = 0.25f;
	#endregion

	#region Functions (Public)
	/// <summary>
	/// Fades the cover from clear to opaque (fadeIn) or back, on global time.
	/// </summary>
	public IEnumerator ExecuteFade(bool fadeIn)
	{
		float fromAlpha = (fadeIn ? 0f : 1f);
		float toAlpha = (fadeIn ? 1f : 0f);

		float animT = 0f;
		while (animT < _fadeDuration)
		{
			SetAlpha(Mathf.Lerp(fromAlpha, toAlpha, animT / _fadeDuration));

			yield return (null);

			float deltaTime = UtilsTime.AdjustDeltaTime(Time.deltaTime, GameConstants.TimeTypes.Global);
			animT += deltaTime;
		}

		SetAlpha(toAlpha);
	}
	#endregion

	#region Internal
	private void SetAlpha(float alpha)
	{
		_fadeGroup.alpha = alpha;
	}
	#endregion
}
