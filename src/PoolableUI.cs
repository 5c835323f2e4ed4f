/// <summary>
/// A pooled widget with hooks for its first creation and for each return to the pool.
/// </summary>
public class PoolableUI : Poolable
{
	#region Functions (Public)
	/// <summary>
	/// Runs once per object, right after PoolManager creates it and it woke, before it is first
	/// handed out. Suits subscriptions that must not be added again on reuse.
	/// </summary>
	public virtual void OnFirstInit()
	{
	}

	/// <summary>
	/// Runs each time the object goes back to the pool, before it is deactivated.
	/// </summary>
	public virtual void OnPooled()
	{
	}
	#endregion
}
