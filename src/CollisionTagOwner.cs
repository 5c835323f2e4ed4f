/*
 * Makes sure its own GameObject carries a CollisionTag, then points every CollisionTag found in
 * its hierarchy back at itself.
 */
using UnityEngine;

public class CollisionTagOwner : MonoBehaviour 
{
	#region Variables (Private)
	private CollisionTag _thisTag = null;
	private CollisionTag[] _tags = null;
	#endregion

	#region Functions (Unity)
	void Awake()
	{
		CacheTags();
	}
	#endregion

	#region Functions (Public)
	public void CacheTags()
	{
		if (_thisTag == null)
		{
			_thisTag = transform.GetComponent<CollisionTag>();
			if (_thisTag == null)
			{
				_thisTag = gameObject.AddComponent<CollisionTag>();
			}
		}

		// The result includes the tag on this object; calling CacheTags again picks up tags added
		// since the last call.
		_tags = transform.GetComponentsInChildren<CollisionTag>();
		for (int i = 0; i < _tags.Length; i++)
		{
			_tags[i].SetOwner(this);
		}
	}
	#endregion
}
