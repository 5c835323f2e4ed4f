/*
 * Shows the local player's own entry on the results screen, split on spaces into pooled widgets.
 * When isPlayer is set, words starting with the round's letter become toggle buttons; all other
 * words become plain labels. GetValidCount counts the buttons that are still enabled, and the
 * results screen uses this count as the points to claim. SetEntry first returns any widgets from
 * the previous entry to the pool.
 */
using System.Collections.Generic;
using UnityEngine;

public class CategoryMarkUi : PoolableUI
{
	[SerializeField]
	private PlayerIconUi _playerIconUi;
	[SerializeField]
	private GameObject _oddEnableHandle;
	[SerializeField]
	private Transform _buttonParentHandle;
	[SerializeField]
	private CategoryButtonUi _buttonPrefab;
	[SerializeField]
	private CategoryLabelUi _labelPrefab;
	private List<CategoryButtonUi> _buttonUis = new List<CategoryButtonUi>();
	private List<CategoryLabelUi> _labelUis = new List<CategoryLabelUi>();

	public void SetEntry(int playerId, string entry, char startingCharacter, bool isOdd, bool isPlayer) 
    {
		FlowController.PlayerData player = FlowController.instance.GetPlayer(playerId);
		_playerIconUi.Display(player, GameType.Categories, true, string.Empty, string.Empty);
		_oddEnableHandle.SetActive(isOdd);
		UtilsGameObjects.Pool(_buttonUis);
		_buttonUis.Clear();
		UtilsGameObjects.Pool(_labelUis);
		_labelUis.Clear();
		int wordCount = 0;
		// Splitting on single spaces yields empty pieces for repeated spaces; each piece goes
		// through NormalizeString, and only null results are skipped.
		string[] words = entry.Split(' ');
		for (int i = 0; i < words.Length; i++) 
        {
			string text = LocalGameConstants.NormalizeString(words[i]);
			if (text == null) 
            {
				continue;
			}
			if (LocalGameConstants.IsFirstChar(text, startingCharacter) & isPlayer) 
            {
				AddButton(text);
			} 
            else 
            {
				AddLabel(text);
			}
			wordCount++;
		}
		// An entry with no usable words shows a dash placeholder label, which counts for no
		// points.
		if (wordCount <= 0) 
        {
			AddLabel("---");
		}
		SetInteractable(true);
	}

	private void AddButton(string text) 
    {
		CategoryButtonUi poolable = PoolManager.instance.GetPoolable(_buttonPrefab);
		poolable.SetText(text);
		_buttonUis.Add(poolable);
		poolable.cachedTransform.SetParent(_buttonParentHandle, false);
	}

	private void AddLabel(string text) 
    {
		CategoryLabelUi poolable = PoolManager.instance.GetPoolable(_labelPrefab);
		poolable.SetText(text);
		_labelUis.Add(poolable);
		poolable.cachedTransform.SetParent(_buttonParentHandle, false);
	}

	public int GetValidCount() 
    {
		int count = 0;
		for (int i = 0; i < _buttonUis.Count; i++) 
        {
			if (_buttonUis[i].isEnabled) 
            {
				count++;
			}
		}
		return count;
	}

	public void SetInteractable(bool isInteractable) 
    {
		for (int i = 0; i < _buttonUis.Count; i++) 
        {
			_buttonUis[i].SetInteractable(isInteractable);
		}
	}
}
