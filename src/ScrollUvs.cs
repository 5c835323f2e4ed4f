using UnityEngine;

public class ScrollUvs : MonoBehaviour
{
	//=============================================================================
	// Members
	//============================================================================	

	[SerializeField] private Vector2 _scrollSpeed = Vector2.one;

	[SerializeField] private Renderer _renderer = null;

	private Material _mat;

	private Vector2 _offset = Vector2.zero;
	private Vector2 _max = Vector2.one;



	//=============================================================================
	// Inheritance
	//=============================================================================	

	private void Start()
	{
		// Works on a private copy of the shared material so the scrolling offset does not reach
		// other renderers that share it; the copy is destroyed with this component.
		_mat = new Material(_renderer.sharedMaterial);
		_renderer.material = _mat;
		// The offset wraps at the texture scale, so one full tile scrolls with no visible jump.
		_max = _mat.mainTextureScale;
	}

	private void Update()
	{
		float deltaTime = UtilsTime.AdjustDeltaTime(Time.deltaTime);
		_offset += _scrollSpeed * deltaTime;
		// Wrapping keeps the offset within the range 0 to the scale, so it stays small and precise
		// however long the scroll runs.
		_offset.x = UtilsMath.Mod(_offset.x, _max.x);
		_offset.y = UtilsMath.Mod(_offset.y, _max.y);

		_mat.mainTextureOffset = _offset;
	}

	private void OnDestroy()
	{
		if (_mat != null)
		{
			Destroy(_mat);
		}
	}
}
