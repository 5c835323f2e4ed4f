using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Hands out clones of prefabs and keeps the ones given back, under its own transform and
/// inactive, for the next request of the same prefab.
/// </summary>
public class PoolManager : MonoBehaviour
{
	#region Variables (Private)
	private static PoolManager _instance = null;

	/// <summary>
	/// The prefab each clone was made from.
	/// </summary>
	private Dictionary<Poolable, Poolable> _cloneToPrefab = new Dictionary<Poolable, Poolable>();
	/// <summary>
	/// The clones waiting in the pool, per prefab.
	/// </summary>
	private Dictionary<Poolable, List<Poolable>> _prefabToPooled = new Dictionary<Poolable, List<Poolable>>();
	private HashSet<Poolable> _pooled = new HashSet<Poolable>();
	#endregion

	#region Properties (Public)
	/// <summary>
	/// Lazily found in the scene on first access and cached after that.
	/// </summary>
	public static PoolManager instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = FindObjectOfType(typeof(PoolManager)) as PoolManager;
			}
			return (_instance);
		}
	}
	#endregion

	#region Functions (Public)
	/// <summary>
	/// Returns an active clone of the prefab, parented under this manager until the caller moves
	/// it. A pooled clone of the same prefab is reused; otherwise a new one is made, and a new
	/// PoolableUI gets OnFirstInit once.
	/// </summary>
	public T GetPoolable<T>(T prefab) where T : Poolable
	{
		T retValue = null;
		bool isNew = false;

		List<Poolable> pooled = null;
		if (_prefabToPooled.TryGetValue(prefab, out pooled) && pooled.Count > 0)
		{
			int last = pooled.Count - 1;
			retValue = pooled[last] as T;
			pooled.RemoveAt(last);
			_pooled.Remove(retValue);
		}

		if (retValue == null)
		{
			retValue = Instantiate<T>(prefab, transform);
			_cloneToPrefab[retValue] = prefab;
			isNew = true;
		}

		// A prefab kept inactive gives inactive clones, and a pooled clone is inactive, so the
		// clone is switched on here; it wakes now if it has not yet.
		retValue.gameObject.SetActive(true);

		if (isNew)
		{
			PoolableUI poolableUI = retValue as PoolableUI;
			if (poolableUI != null)
			{
				poolableUI.OnFirstInit();
			}
		}

		return (retValue);
	}

	/// <summary>
	/// Records that the object goes back to the pool and returns true, or returns false when it is
	/// already there. A clone made here is kept for reuse and moved under this manager; any other
	/// object is only let through. UtilsGameObjects.Pool then raises OnPooled and deactivates it.
	/// </summary>
	public bool TakeBack(Poolable poolable)
	{
		bool retValue = false;
		if (!_pooled.Contains(poolable))
		{
			retValue = true;
			Poolable prefab = null;
			if (_cloneToPrefab.TryGetValue(poolable, out prefab))
			{
				_pooled.Add(poolable);

				List<Poolable> pooled = null;
				if (!_prefabToPooled.TryGetValue(prefab, out pooled))
				{
					pooled = new List<Poolable>();
					_prefabToPooled.Add(prefab, pooled);
				}
				pooled.Add(poolable);

				poolable.cachedTransform.SetParent(transform, false);
			}
		}
		return (retValue);
	}
	#endregion
}
