using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

/// <summary>
/// Shows a challenge result: the wager, the matching dice total and who loses a die.
/// </summary>
public class DiceResultsUi : MonoBehaviour
{
	[SerializeField]
	private TextMeshProUGUI _wagerHeaderTextUi;
	[SerializeField]
	private PlayerIconUi _wagerPlayerIconUi;
	[SerializeField]
	private WagerDisplayUi _wagerPlayerUi;
	[SerializeField]
	private WagerDisplayUi _resultsTotalBubbleUi;
	[SerializeField]
	private TextMeshProUGUI _outcomeTextUi;
	[SerializeField]
	private GameObject _resultsContinueEnableHandle;
	[SerializeField]
    private GameObject _forceSkipEnableHandle;
    [SerializeField]
    private CustomButtonUI _forceSkipButtonUi;
    private List<int> _lastOfflineList = new List<int>();
    private int _losingId;

	public IEnumerator ExecuteResults(FlowController.PlayerData accuser, FlowController.PlayerData wager, List<DicePlayerUi> playerUis) 
    {
		int colorIndex = FlowController.instance.GetProperty<int>(GameType.None, FlowController.SettingInt.PlayerColor, 0, wager.id);
		string wagererName = wager.name;
		bool isWagerer = wager.id == FlowController.instance.playerId;
		if (isWagerer) 
        {
			wagererName = "You";
		}
		wagererName = FlowController.instance.iconData.Colorize(wagererName, colorIndex, true);
		int colorIndex2 = FlowController.instance.GetProperty<int>(GameType.None, FlowController.SettingInt.PlayerColor, 0, accuser.id);
		string accusererName = accuser.name;
		bool isAccuserer = accuser.id == FlowController.instance.playerId;
		if (isAccuserer) 
        {
			accusererName = "You";
		}
		accusererName = FlowController.instance.iconData.Colorize(accusererName, colorIndex2, true);
		string str = string.Format("{0} calls LIAR on...", accusererName);
		if (isAccuserer) 
        {
			str = string.Format("{0} called LIAR on...", accusererName);
		}
		_wagerHeaderTextUi.text = str;
		FlowController.instance.dice.GetWagerById(wager.id, out var wagerCount, out var dieValue);
		string @string = "<b>{0}'s</b> Wager";
		if (isWagerer) 
        {
			@string = "<b>Your</b> Wager";
		}
		_wagerPlayerIconUi.nameFormatString = @string;
		_wagerPlayerIconUi.Display(wager, GameType.Dice, true, string.Empty, string.Empty);
		_wagerPlayerUi.Display(wagerCount, dieValue);
		// Counts matching dice across all players shown; the wager stands if that total is at
		// least the wagered count.
		int num = 0;
		for (int i = 0; i < playerUis.Count; i++) 
        {
			num += playerUis[i].MarkMatches(dieValue);
		}
		bool flag = num >= wagerCount;
		_resultsTotalBubbleUi.Display(num, dieValue);
		FlowController.PlayerData playerData = null;
		string text = string.Empty;
		if (flag) 
        {
			playerData = accuser;
			if (isAccuserer) 
            {
				// "lose" matches the second-person "You".
				text = string.Format("The wager was met!\n<b>{0}</b> lose a die for falsely accusing <b>{1}</b>.", accusererName, wagererName);
			}
			else if (isWagerer) 
            {
				string str2 = FlowController.instance.iconData.Colorize("you", colorIndex, true);
				text = string.Format("The wager was met!\n<b>{0}</b> loses a die for falsely accusing <b>{1}</b>.", accusererName, str2);
			} 
            else 
            {
				text = string.Format("The wager was met!\n<b>{0}</b> loses a die for falsely accusing <b>{1}</b>.", accusererName, wagererName);
			}
		} 
        else 
        {
			playerData = wager;
			if (isWagerer) 
            {
				text = string.Format("The wager was a bluff!\n<b>{0}</b> lose a die for getting caught in a lie.", wagererName);
			} 
            else 
            {
				text = string.Format("The wager was a bluff!\n<b>{0}</b> loses a die for getting caught in a lie.", wagererName);
			}
		}
		_outcomeTextUi.text = text;
		// Only the player losing a die gets the continue control.
		bool flag2 = playerData.id == FlowController.instance.playerId;
		_resultsContinueEnableHandle.SetActive(flag2);
        _losingId = playerData.id;
        // Re-checks the last offline list against the new loser, so an already-offline loser can
        // be skipped at once.
        RefreshForceSkip(_lastOfflineList);
        yield return null;
	}

    public void SetForceSkipEnabled(bool isEnabled)
    {
        _forceSkipEnableHandle.SetActive(isEnabled);
        _lastOfflineList = new List<int>();
    }

	/// <summary>
	/// Keeps a reference to the caller's list, for the next loser to be checked against; the force
	/// skip shows only while the loser is in it.
	/// </summary>
	public void RefreshForceSkip(List<int> offlineIds) 
    {
        _lastOfflineList = offlineIds;
        _forceSkipEnableHandle.SetActive(_lastOfflineList.Contains(_losingId));
        if (_lastOfflineList.Contains(_losingId)) 
        {
            // The button name carries the loser's id for the press handler.
            _forceSkipButtonUi.buttonName = _losingId.ToString();
        }

    }
}
