using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Returning pooled objects, and a small pool kept in a caller's own list.
/// </summary>
public static class UtilsGameObjects
{
	#region Functions (Public)
	/// <summary>
	/// Returns every object in the list to the pool. The list itself is left as it is; callers
	/// clear it.
	/// </summary>
	public static void Pool<T>(List<T> poolables) where T : Poolable
	{
		for (int i = 0; i < poolables.Count; i++)
		{
			Pool(poolables[i]);
		}
	}

	/// <summary>
	/// Returns the object to the pool: a PoolableUI gets OnPooled, then the object is deactivated.
	/// Pooling an object that is already in the pool does nothing.
	/// </summary>
	public static void Pool(Poolable poolable)
	{
		if (PoolManager.instance.TakeBack(poolable))
		{
			PoolableUI poolableUI = poolable as PoolableUI;
			if (poolableUI != null)
			{
				poolableUI.OnPooled();
			}
			poolable.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Reuses the first inactive object in the cache, or clones the prefab and adds the clone to
	/// the cache; either way the object comes back active under the parent.
	/// </summary>
	public static T GetPoolableObject<T>(ref List<T> cache, T prefab, Transform parent) where T : Poolable
	{
		T retValue = null;
		for (int i = 0; i < cache.Count; i++)
		{
			if (!cache[i].gameObject.activeSelf)
			{
				retValue = cache[i];
				break;
			}
		}

		if (retValue == null)
		{
			retValue = Object.Instantiate<T>(prefab, parent);
			cache.Add(retValue);
		}
		else
		{
			retValue.cachedTransform.SetParent(parent, false);
		}

		retValue.gameObject.SetActive(true);
		return (retValue);
	}
	#endregion
}
