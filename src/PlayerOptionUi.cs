/*
 * Groups the player name entry with the icon list and the color list on the player options panel.
 */
using UnityEngine;

public class PlayerOptionUi : MonoBehaviour
{
	[SerializeField]
	private TextEntryUi _entryUi = null;
	[SerializeField]
	private IconListUi _iconListUi = null;
	[SerializeField]
	private IconListUi _colorListUi = null;

	public void SetVisible(bool isVisible)
    {
		_iconListUi.Show(isVisible);
		_colorListUi.Show(isVisible);

		// Both lists are rebuilt or cleared on every call, but the name field is only filled on
		// show, with the saved player name.
		if (isVisible)
        {
			string cachedName = FlowController.instance.GetLocalSettingDefault(FlowController.LocalSettingString.PlayerName);
			_entryUi.Setup(cachedName);
        }
    }

	public string GetEntry()
    {
		return _entryUi.GetEntry();
    }
}
