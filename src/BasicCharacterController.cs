/*
 * Moves a pooled object each physics step: FixedUpdate gets a globally adjusted step,
 * PerformFixedUpdate (overridable) advances _position from _velocity, and ApplyPosition copies
 * _position onto the transform.
 */
using UnityEngine;

public class BasicCharacterController : Poolable
{
	#region Variables (Protected)
	protected bool _isUpdating = true;
	protected Vector3 _position = Vector3.zero;
	protected Vector3 _velocity = Vector3.zero;
	#endregion

	#region Properties (Public)
	public bool isUpdating				{ get { return (_isUpdating); } }

	public Vector3 velocity				{ get { return (_velocity); } }
	#endregion

	#region Functions (Unity)
	void FixedUpdate()
	{
		if (_isUpdating)
		{
			float adjFixedDeltaTime = UtilsTime.AdjustDeltaTime(Time.fixedDeltaTime, GameConstants.TimeTypes.Global);
			// A zero adjusted step skips both the move and the transform write.
			if (adjFixedDeltaTime != 0)
			{
				PerformFixedUpdate(adjFixedDeltaTime);
				ApplyPosition();
			}
		}
	}
	#endregion

	#region Functions (Protected)
	protected virtual void PerformFixedUpdate(float adjFixedDeltaTime)
	{
		// Example: a velocity of (2,0,0) over a 0.02 step adds 0.04 to x.
		_position += (_velocity * adjFixedDeltaTime);
	}
	#endregion

	#region Functions (Public)
	protected void ApplyPosition(bool isLocal = false)
	{
		if (isLocal)
		{
			cachedTransform.localPosition = _position;
		}
		else
		{
			cachedTransform.position = _position;
		}
	}
	#endregion
}
