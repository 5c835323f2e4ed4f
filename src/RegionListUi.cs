/*
 * Builds one option button per region from FlowController's region data and tracks the selected
 * region by its token. Each button's name is the region token and its label is the region name.
 * Selecting a button marks it and queues the token as the Region setting. Show pools and rebuilds
 * the list on each call.
 */
using System.Collections.Generic;
using UnityEngine;

public class RegionListUi : MonoBehaviour
{
	[SerializeField]
	private OptionButtonUi _buttonPrefab = null;
	[SerializeField]
	private Transform _buttonParentHandle = null;

	private List<OptionButtonUi> _cachedButtons = new List<OptionButtonUi>();

	public void Show(bool isVisible)
    {
		for (int i = 0; i < _cachedButtons.Count; i++)
        {
			_cachedButtons[i].buttonUi.OnPressed -= OnSelection;
        }
		UtilsGameObjects.Pool(_cachedButtons);
		_cachedButtons.Clear();

		if (isVisible)
        {
			RegionData data = FlowController.instance.regionData;
			
			for (int i = 0; i < data.regions.Length; i++)
            {
				OptionButtonUi button = PoolManager.instance.GetPoolable(_buttonPrefab);
				button.cachedTransform.SetParent(_buttonParentHandle, false);
				_cachedButtons.Add(button);

				button.buttonUi.buttonName = data.regions[i].token;
				button.buttonUi.SetText(data.regions[i].name);

				button.buttonUi.OnPressed += OnSelection;
			}

			// The current Region property is read with an empty default, so when no region is
			// stored, no button with a non-empty token is marked.
			string current = FlowController.instance.GetProperty(
				GameType.None,
				FlowController.LocalSettingString.Region,
				string.Empty,
				FlowController.InvalidIndex
			);
			MarkButton(current);
		}
	}

	private void MarkButton(string buttonName)
    {
		for (int i = 0; i < _cachedButtons.Count; i++)
        {
			// Buttons are matched by exact token, not by the displayed region name.
			bool select = (_cachedButtons[i].buttonUi.buttonName == buttonName);
			_cachedButtons[i].Select(select);
        }
    }

	private void OnSelection(string buttonName)
    {
		MarkButton(buttonName);
		FlowController.instance.QueueProperty(GameType.None, FlowController.LocalSettingString.Region, buttonName, FlowController.InvalidIndex);
    }
}
