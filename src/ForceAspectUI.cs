/*
 * At Start, gives each direct child of every CanvasScaler found in the scene a new
 * AspectRatioFitter that derives width from height at the set aspect; children added later are not
 * affected.
 */
using UnityEngine;
using UnityEngine.UI;

public class ForceAspectUI : MonoBehaviour
{
	#region Variables (Private)
	private CanvasScaler[] _scalers = null;
	#endregion

	#region Variables (Public)
	public float aspect = 1.7777778f; // 16:9.
	#endregion

	#region Functions (Unity)
	void Start()
	{
		_scalers = FindObjectsOfType<CanvasScaler>();
		for (int j = 0; j < _scalers.Length; j++)
		{
			CanvasScaler scaler = _scalers[j];
			for (int i = 0; i < scaler.transform.childCount; i++)
			{
				Transform child = scaler.transform.GetChild(i);
				AspectRatioFitter arf = child.gameObject.AddComponent<AspectRatioFitter>();
				arf.aspectMode = AspectRatioFitter.AspectMode.HeightControlsWidth;
				arf.aspectRatio = aspect;
			}
		}
	}
	#endregion
}
