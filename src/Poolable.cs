using UnityEngine;

/// <summary>
/// Base for objects that PoolManager hands out and UtilsGameObjects.Pool takes back.
/// </summary>
public class Poolable : MonoBehaviour
{
	#region Variables (Private)
	private Transform _cachedTransform = null;
	#endregion

	#region Properties (Public)
	/// <summary>
	/// The object's transform, looked up once on first use.
	/// </summary>
	public Transform cachedTransform
	{
		get
		{
			if (_cachedTransform == null)
			{
				_cachedTransform = transform;
			}
			return (_cachedTransform);
		}
	}
	#endregion
}
