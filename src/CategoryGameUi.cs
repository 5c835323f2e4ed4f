/*
 * Drives the entry screen of the categories game. When the display element reports a new index, it
 * rebuilds one pooled CategoryUi row per category from FlowController, shows the selected letter
 * and focuses the first row. Each frame it refreshes the timer, tells the flow when the timer has
 * expired, and moves focus with Tab or Shift+Tab. GetEntry reads a row's typed text, and after the
 * rows are pooled it can fall back to the text saved just before pooling.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class CategoryGameUi : MonoBehaviour
{
	[SerializeField]
	private CategoryDisplayElement _element;
	[SerializeField]
	private TimerUi _timerUi;
	[SerializeField]
	private CategoryUi _categoryPrefabUi;
	[SerializeField]
	private Transform _categoryParentHandle;
	[SerializeField]
	private TextMeshProUGUI _letterTextUi;
	private List<CategoryUi> _categoryUis = new List<CategoryUi>();
	private List<string> _cachedEntries = new List<string>();
	/// <summary>
	/// Index of the highlighted row; -1 means none, so the next Select(0) always applies.
	/// </summary>
	private int _lastIndex = -1;

	private void Awake()
	{
		_element.OnEnableUpdated += OnEnableUpdated;
		_element.OnIndexUpdated += OnIndexUpdated;
	}

	private void OnEnableUpdated(bool isEnabled)
	{
		PoolEntries();
	}

	private void PoolEntries()
	{
		// Texts are saved only when rows exist, so pooling an empty list keeps the earlier cache.
		if (_categoryUis.Count > 0)
		{
			_cachedEntries.Clear();
			for (int i = 0; i < _categoryUis.Count; i++)
			{
				_cachedEntries.Add(GetEntry(i, false));
			}
		}
		UtilsGameObjects.Pool(_categoryUis);
		_categoryUis.Clear();
		_lastIndex = -1;
	}

	private void OnIndexUpdated(int index, bool instant)
	{
		PoolEntries();
		string selectedCharacter = FlowController.instance.categories.GetSelectedCharacter();
		_letterTextUi.text = string.Format("\"{0}\"", selectedCharacter.ToUpper());
		for (int i = 0; i < CategoriesFlow.CategoriesPerRound; i++) 
        {
			CategoryCategoryData categoryData = FlowController.instance.categories.GetCategoryData(i);
			// Categories without data get no row, so row positions can differ from category
			// indexes.
			if (categoryData == null) 
            {
				continue;
			}
			CategoryUi poolable = PoolManager.instance.GetPoolable(_categoryPrefabUi);
			poolable.cachedTransform.SetParent(_categoryParentHandle, false);
			poolable.SetCategory(i, categoryData.category, true, Select);
			_categoryUis.Add(poolable);
		}
		Select(0);
	}

	private void Select(int index)
	{
		if (index != _lastIndex) 
        {
			_lastIndex = index;
			for (int i = 0; i < _categoryUis.Count; i++) 
            {
				_categoryUis[i].SetSelected(i == _lastIndex);
			}
		}
	}

	private void Update()
	{
		// A false result from Refresh is treated as timer expiry.
		if (!_timerUi.Refresh(GameType.Categories))
		{
			FlowController.instance.categories.GameTimerExpired();
		}
		if (Input.GetKeyDown(KeyCode.Tab)) 
        {
			for (int i = 0; i < _categoryUis.Count; i++) 
            {
				if (_categoryUis[i].IsSelected())
				{
					int direction = 1;
					if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
					{
						direction = -1;
					}
					// With 3 rows and row 1 focused, Tab gives index 2 and Shift+Tab gives index
					// 0.
					int index = UtilsMath.Mod(i + direction, _categoryUis.Count);
					Select(index);
					break;
				}
			}
		}
	}

	public string GetEntry(int index, bool allowCache = true)
	{
		string entry = string.Empty;
		if (_categoryUis.Count > index)
		{
			entry = _categoryUis[index].GetEntry();
			entry = LocalGameConstants.NormalizeString(entry);
		}
		else if (allowCache && _cachedEntries.Count > index)
		{
			entry = _cachedEntries[index];
		}
		return entry;
	}
}
