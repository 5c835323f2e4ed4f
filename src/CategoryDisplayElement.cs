/*
 * Decides whether a category view is active for the current round, and passes round,
 * interactability and index changes to listeners through three events. SetRound shows or hides
 * _enableHandle only when the enabled state changes, and it sets a flag so that the first SetIndex
 * after becoming enabled reports instant as true, while later calls report false. While disabled,
 * SetIndex raises nothing.
 */
using UnityEngine;

public class CategoryDisplayElement : MonoBehaviour
{
	public delegate void EnableHandle(bool isEnabled);

	public delegate void InteractHandler(bool isInteractable);

	public delegate void IndexHandler(int index, bool instant);

	/// <summary>
	/// Each event starts with an empty handler, so raising it needs no null check.
	/// </summary>
	public event EnableHandle OnEnableUpdated = (bool a) => { };

	public event InteractHandler OnInteractUpdated = (bool a) => { };

	public event IndexHandler OnIndexUpdated = (int a, bool b) => { };

	[SerializeField]
	private GameObject _enableHandle;
	[SerializeField]
	private CustomButtonUI[] _buttonsUis;
	[SerializeField]
	private CategoriesFlow.Rounds[] _validRounds;
	private bool _isEnabled = true;
	private bool _enabledFlag = false;

	public void SetRound(CategoriesFlow.Rounds round) 
    {
		bool isEnabled = false;
		for (int i = 0; i < _validRounds.Length; i++) 
        {
			if (round == _validRounds[i]) 
            {
				isEnabled = true;
				break;
			}
		}
		if (isEnabled != _isEnabled) 
        {
			_isEnabled = isEnabled;
			_enabledFlag = _isEnabled;
			OnEnableUpdated(_isEnabled);
			_enableHandle.SetActive(_isEnabled);
		}
	}

	public void SetInteractable(bool isInteractable) 
    {
		for (int i = 0; i < _buttonsUis.Length; i++) 
        {
			_buttonsUis[i].interactable = isInteractable;
		}
		OnInteractUpdated(isInteractable);
	}

	public void SetIndex(int index) 
    {
		if (_isEnabled) 
        {
			OnIndexUpdated(index, _enabledFlag);
			_enabledFlag = false;
		}
	}


}
