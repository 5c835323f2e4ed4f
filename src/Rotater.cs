/*
 * Spins the assigned transform about its local Z axis each frame at _degreesPerSecond, scaled by
 * the step returned from UtilsTime.AdjustDeltaTime.
 */
using UnityEngine;

public class Rotater : MonoBehaviour
{
	//=============================================================================
	// Members
	//============================================================================	

	[SerializeField] private Transform _rotateHandle = null;
	[SerializeField] private float _degreesPerSecond = 10f;



	//=============================================================================
	// Inheritance
	//=============================================================================	

	private void Update()
	{
		float deltaTime = UtilsTime.AdjustDeltaTime(Time.deltaTime);

		var rotate = Quaternion.Euler(Vector3.forward * _degreesPerSecond * deltaTime);
		// Multiplying on the right rotates in local space; at 10 degrees per second a 0.5 second
		// step adds 5 degrees.
		_rotateHandle.localRotation *= rotate;
	}
}
