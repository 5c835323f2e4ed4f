/*
 * Runs the scoring screen for one category. On each index update it fills the header, puts the
 * local player's entry into the toggleable _playerMarkUi, and lists every other player's entry as
 * pooled read-only rows. While the Next button is interactable, Update relabels it with the count
 * of words that are still enabled. Pressing the button sends that count to the flow and locks the
 * word buttons, after which the button shows the waiting text from UpdateSubmitCount.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class CategoryResultsUi : MonoBehaviour
{
	[SerializeField]
	private CategoryDisplayElement _element;
	[SerializeField]
	private CategoryMarkUi _playerMarkUi;
	[SerializeField]
	private CategoryMarkUi_Simple _categoryPrefabUi;
	[SerializeField]
	private Transform _categoryParentHandle;
	[SerializeField]
	private TextMeshProUGUI _categoryHeaderTextUi;
	[SerializeField]
	private TextMeshProUGUI _categorySubheaderTextUi;
	[SerializeField]
	private CustomButtonUI _nextButtonUi;
	private int _lastCount = -1;
	private string _lastSubmitString = string.Empty;
	private List<CategoryMarkUi_Simple> _categoryUis = new List<CategoryMarkUi_Simple>();

	private void Awake()
	{
		_element.OnEnableUpdated += OnEnableUpdated;
		_element.OnIndexUpdated += OnIndexUpdated;
		_nextButtonUi.OnPressed += OnNext;
	}

	private void OnEnableUpdated(bool isEnabled)
	{
		UtilsGameObjects.Pool(_categoryUis);
		_categoryUis.Clear();
	}

	private void OnIndexUpdated(int index, bool instant)
	{
		CategoryCategoryData categoryData = FlowController.instance.categories.GetCategoryData(index);
		_categoryHeaderTextUi.text = string.Format("{0}. {1}", index + 1, categoryData.category);
		_categorySubheaderTextUi.text = string.Format("Category {0} of {1}", index + 1, CategoriesFlow.CategoriesPerRound);
		UtilsGameObjects.Pool(_categoryUis);
		_categoryUis.Clear();
		string selectedCharacter = FlowController.instance.categories.GetSelectedCharacter();
		List<CategoriesFlow.PlayerEntry> entries = FlowController.instance.categories.GetEntries(index);
		for (int i = 0; i < entries.Count; i++) 
        {
			bool isPlayer = FlowController.instance.playerId == entries[i].playerId;
			if (isPlayer) 
            {
				_playerMarkUi.SetEntry(entries[i].playerId, entries[i].playerEntry, selectedCharacter[0], true, isPlayer);
				continue;
			}
			CategoryMarkUi_Simple poolable = PoolManager.instance.GetPoolable(_categoryPrefabUi);
			poolable.cachedTransform.SetParent(_categoryParentHandle, false);
			// Striping uses the count of rows already added, so the local player's skipped entry
			// does not shift the alternation.
			poolable.SetEntry(entries[i].playerId, entries[i].playerEntry, _categoryUis.Count % 2 == 1);
			_categoryUis.Add(poolable);
		}
		_nextButtonUi.interactable = true;
		// Resetting to -1 forces the next Update to relabel the button even if the count matches
		// the previous category's count.
		_lastCount = -1;
	}

	private void Update()
	{
		if (_nextButtonUi.interactable) 
        {
			int validCount = _playerMarkUi.GetValidCount();
			if (validCount != _lastCount) 
            {
				_lastCount = validCount;
				// For example, 1 gives "Add 1 Point", while 0 and 2 give "Add 0 Points" and "Add 2
				// Points".
				_nextButtonUi.SetText(string.Format("Add {0} Point{1}", _lastCount, (_lastCount != 1) ? "s" : ""));
			}
		}
	}

	private void OnNext(string buttonName) 
    {
		FlowController.instance.categories.PlayerRequestNext(_lastCount);
		_playerMarkUi.SetInteractable(false);
		_nextButtonUi.interactable = false;
		// The button is made non-interactable first, so RefreshNextButton replaces the points
		// label with the latest waiting text.
		RefreshNextButton();
	}

	public void UpdateSubmitCount(int submitted, int total, string overrideString) 
    {
		if (!string.IsNullOrWhiteSpace(overrideString)) 
        {
			_lastSubmitString = overrideString;
		} 
        else 
        {
			// For example, 3 submitted of 5 shows "Waiting on 2 players".
			_lastSubmitString = string.Format("Waiting on {0} players", total - submitted);
		}
		RefreshNextButton();
	}

	private void RefreshNextButton() 
    {
		if (!_nextButtonUi.interactable) 
        {
			_nextButtonUi.SetText(_lastSubmitString);
		}
	}
}
