/*
 * Lets the local player set or raise a wager made of a dice count and a face. With no previous
 * wager it offers an opening wager of 1 two; otherwise it starts from the previous player's wager
 * and offers to accuse that player. Both up-down controls have the starting values as their lower
 * bounds. The submit button stays enabled only when a value has changed or when the wager is an
 * opening one.
 */
using UnityEngine;

public class DiceWagerUi : MonoBehaviour
{
	[SerializeField]
	private GameObject _previousEnableHandle;
	[SerializeField]
	private PlayerIconUi _previousPlayerIconUi;
	[SerializeField]
	private WagerDisplayUi _previousWagerUi;
	[SerializeField]
	private PlayerIconUi _currentPlayerIconUi;
	[SerializeField]
	private UpDownUi _countUi;
	[SerializeField]
	private UpDownUi _dieUi;
	[SerializeField]
	private CustomButtonUI _submitButtonUi;
	[SerializeField]
	private CustomButtonUI _accuseButtonUi;
	private int _originalCount;
	private int _originalDie;
	private bool _hasPrevious = false;

	public int wagerCount
    {
		get {
            return _countUi.value;
        }
	}

	public int wagerDie
    {
		get {
            return _dieUi.value;
        }
	}

	private void Awake()
	{
		_countUi.OnValueChanged += OnUpDownUpdated;
		_dieUi.OnValueChanged += OnUpDownUpdated;
	}
	
    private void SetPrevious(FlowController.PlayerData player) 
    {
		// A null previous player means an opening wager, and the previous wager panel is then
		// hidden.
		_hasPrevious = false;
		if (player != null) 
        {
			_hasPrevious = true;
		}
		_previousEnableHandle.SetActive(_hasPrevious);
		if (_hasPrevious) 
        {
			FlowController.instance.dice.GetWagerById(player.id, out var count, out var die);
			_previousPlayerIconUi.Display(player, GameType.Dice, true, string.Empty, string.Empty);
			_previousWagerUi.Display(count, die);
			_accuseButtonUi.SetText(string.Format("Accuse {0}", player.name));
		}
	}

	private void SetBase(int count, int maxCount, int die, FlowController.PlayerData currentPlayer) 
    {
		string nameFormat = "<b>Your</b> Wager";
		string text = "Raise";
		if (!_hasPrevious) 
        {
			nameFormat = "<b>Your</b> Opening Wager";
			text = "Set";
		}
		_currentPlayerIconUi.nameFormatString = nameFormat;
		_currentPlayerIconUi.Display(currentPlayer, GameType.Dice, true, string.Empty, string.Empty);
		_submitButtonUi.SetText(text);
		// The original values are stored before the Set calls, because the OnValueChanged events
		// those calls raise compare against them.
		_originalCount = count;
		_originalDie = die;
		// The count ranges from the start value up to the dice remaining in play, so a previous 3
		// with 10 remaining gives 3 to 10; the face ranges up to DiceFlow.MaxDie.
		_countUi.Set(count, new Vector2Int(count, maxCount));
		_dieUi.Set(die, new Vector2Int(die, DiceFlow.MaxDie));
	}

	public void SetWager(FlowController.PlayerData currentPlayer, FlowController.PlayerData previousPlayer)
	{
		SetPrevious(previousPlayer);
		// With no current player nothing is set, and the controls keep their last values.
		if (currentPlayer != null) 
        {
			int count = 1;
			int die = 2;
			if (_hasPrevious) 
            {
				FlowController.instance.dice.GetWagerById(previousPlayer.id, out count, out die);
			}
			int diceRemaining = FlowController.instance.dice.GetDiceRemaining();
			SetBase(count, diceRemaining, die, currentPlayer);
		}
	}

    private void OnUpDownUpdated(int value)
    {
        bool isEnabled = false;
        // Resubmitting a previous wager unchanged is blocked; any change to count or face enables
        // submit.
        if (_countUi.value != _originalCount || _dieUi.value != _originalDie)
        {
            isEnabled = true;
        }
        else if (!_hasPrevious)
        {
            isEnabled = true;
        }
        _submitButtonUi.interactable = isEnabled;
    }
}
