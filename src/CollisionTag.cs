/*
 * Marks a GameObject with a back-reference to the CollisionTagOwner that claimed it, set by that
 * owner's CacheTags.
 */
using UnityEngine;

public class CollisionTag : MonoBehaviour 
{
	#region Variables (Private)
	private CollisionTagOwner _owner = null;
	#endregion

	#region Properties (Public)
	public CollisionTagOwner owner		{ get { return (_owner); } }
	#endregion

	#region Functions (Public)
	public void SetOwner(CollisionTagOwner owner)
	{
		_owner = owner;
	}
	#endregion
}
