/*
 * Builds a row of option buttons for player icons or for player colors, chosen by _isIcon, and
 * keeps the chosen index in FlowController's local settings. Each button's name is its list index
 * as text, and OnSelection parses it back to mark the button and queue the new PlayerIcon or
 * PlayerColor value. Show tears down and rebuilds the whole row on every call.
 */
using System.Collections.Generic;
using UnityEngine;

public class IconListUi : MonoBehaviour
{
	[SerializeField]
	private OptionButtonUi _buttonPrefab = null;
	[SerializeField]
	private Transform _buttonParentHandle = null;
	[SerializeField]
	private Sprite _colorSprite = null;

	private List<OptionButtonUi> _cachedButtons = new List<OptionButtonUi>();

	[SerializeField]
	private bool _isIcon = true;

	public void Show(bool isVisible)
    {
		// Handlers are removed before pooling so that a reused button no longer calls this list.
		for (int i = 0; i < _cachedButtons.Count; i++)
        {
			_cachedButtons[i].buttonUi.OnPressed -= OnSelection;
        }
		UtilsGameObjects.Pool(_cachedButtons);
		_cachedButtons.Clear();

		if (isVisible)
        {
			IconData data = FlowController.instance.iconData;
			int count = data.icons.Length;

			// In color mode the count comes from the color table, so five colors give five buttons
			// named "0" to "4".
			if (!_isIcon)
            {
				count = data.colors.Length;
            }

			for (int i = 0; i < count; i++)
            {
				OptionButtonUi button = PoolManager.instance.GetPoolable(_buttonPrefab);
				button.cachedTransform.SetParent(_buttonParentHandle, false);
				_cachedButtons.Add(button);

				button.buttonUi.buttonName = i.ToString();

				if (_isIcon)
                {
					button.buttonUi.SetSprite(data.icons[i]);
                }
				else
                {
					// Color buttons share one sprite and differ only by their tint.
					button.buttonUi.SetSprite(_colorSprite);
					button.SetColor(data.colors[i].color);
				}

				button.buttonUi.OnPressed += OnSelection;
            }

			FlowController.LocalSettingInt setting = FlowController.LocalSettingInt.PlayerIcon;

			if (!_isIcon)
            {
				setting = FlowController.LocalSettingInt.PlayerColor;
			}

			// The stored value, or 0 when none is stored, is queued back unchanged and its button
			// is marked.
			int currentIndex = FlowController.instance.GetLocalSettingDefault(GameType.None, setting, 0);
			FlowController.instance.QueueProperty(GameType.None, setting, currentIndex, FlowController.InvalidIndex);

			MarkButton(currentIndex);
        }
    }

	private void MarkButton(int index)
    {
		for (int i = 0; i < _cachedButtons.Count; i++)
        {
			bool select = (i == index);
			_cachedButtons[i].Select(select);
        }
    }

	private void OnSelection(string buttonName)
    {
		// Names that do not parse as an integer are ignored. Pressing "3" marks button 3 and
		// queues 3 for the matching setting.
		bool success = int.TryParse(buttonName, out int index);

		if (success)
        {
			MarkButton(index);

			FlowController.LocalSettingInt setting = FlowController.LocalSettingInt.PlayerIcon;

			if (!_isIcon)
			{
				setting = FlowController.LocalSettingInt.PlayerColor;
			}

			FlowController.instance.QueueProperty(GameType.None, setting, index, FlowController.InvalidIndex);
		}
    }
}
