/*
 * Shows a wager as a count next to a die face. The values come either directly or from a player id
 * whose wager is fetched from the dice flow.
 */
using TMPro;
using Faraway;
using UnityEngine;

public class WagerDisplayUi : MonoBehaviour
{
	[SerializeField]
	private TextMeshProUGUI _amountTextUi;
	[SerializeField]
	private DiceUi _diceUi;

	public void Display(int id) 
    {
		FlowController.instance.dice.GetWagerById(id, out var count, out var die);
		Display(count, die);
	}

	public void Display(int count, int die)
	{
		_amountTextUi.text = count.ToString();
		_diceUi.SetFace(die);
	}
}
