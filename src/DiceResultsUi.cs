/*
 * Builds the reveal screen after one player accuses another: a header naming the accuser, the
 * wagerer's claim, and the count of dice across all players that match the claimed face. If that
 * count reaches the wager, the accuser loses a die; otherwise the wagerer does. The continue
 * control shows only to the loser, and the force skip control shows while the loser is in the
 * latest offline id list. The local player's name becomes "You", and names are colorized with each
 * player's color setting.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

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
		// Color index read from the player color setting for this player id, with 0 as the
		// default.
		int wagererColorIndex = FlowController.instance.GetProperty<int>(GameType.None, FlowController.SettingInt.PlayerColor, 0, wager.id);
		string wagererName = wager.name;
		bool isWagerer = wager.id == FlowController.instance.playerId;
		if (isWagerer) 
        {
			wagererName = "You";
		}
		wagererName = FlowController.instance.iconData.Colorize(wagererName, wagererColorIndex, true);
		int accuserColorIndex = FlowController.instance.GetProperty<int>(GameType.None, FlowController.SettingInt.PlayerColor, 0, accuser.id);
		string accuserName = accuser.name;
		bool isAccuser = accuser.id == FlowController.instance.playerId;
		if (isAccuser) 
        {
			accuserName = "You";
		}
		accuserName = FlowController.instance.iconData.Colorize(accuserName, accuserColorIndex, true);
		string headerText = string.Format("{0} calls LIAR on...", accuserName);
		if (isAccuser) 
        {
			headerText = string.Format("{0} called LIAR on...", accuserName);
		}
		_wagerHeaderTextUi.text = headerText;
		FlowController.instance.dice.GetWagerById(wager.id, out var wagerCount, out var dieValue);
		string wagerNameFormat = "<b>{0}'s</b> Wager";
		if (isWagerer) 
        {
			wagerNameFormat = "<b>Your</b> Wager";
		}
		_wagerPlayerIconUi.nameFormatString = wagerNameFormat;
		_wagerPlayerIconUi.Display(wager, GameType.Dice, true, string.Empty, string.Empty);
		_wagerPlayerUi.Display(wagerCount, dieValue);
		// Each player row marks and counts its dice that match the claimed face; the total decides
		// the outcome.
		int matchCount = 0;
		for (int i = 0; i < playerUis.Count; i++) 
        {
			matchCount += playerUis[i].MarkMatches(dieValue);
		}
		// For example, a wager of 4 threes is met by 4 or more threes in total and is a bluff at
		// 3.
		bool isWagerMet = matchCount >= wagerCount;
		_resultsTotalBubbleUi.Display(matchCount, dieValue);
		FlowController.PlayerData loser = null;
		string outcomeText = string.Empty;
		if (isWagerMet) 
        {
			loser = accuser;
			if (isAccuser) 
            {
				// The accuser here is the local player, shown as "You", so the verb is "lose"
				// rather than "loses".
				outcomeText = string.Format("The wager was met!\n<b>{0}</b> lose a die for falsely accusing <b>{1}</b>.", accuserName, wagererName);
			}
			else if (isWagerer) 
            {
				string colorizedYou = FlowController.instance.iconData.Colorize("you", wagererColorIndex, true);
				outcomeText = string.Format("The wager was met!\n<b>{0}</b> loses a die for falsely accusing <b>{1}</b>.", accuserName, colorizedYou);
			} 
            else 
            {
				outcomeText = string.Format("The wager was met!\n<b>{0}</b> loses a die for falsely accusing <b>{1}</b>.", accuserName, wagererName);
			}
		} 
        else 
        {
			loser = wager;
			if (isWagerer) 
            {
				// The wagerer here is shown as "You", so the verb is "lose".
				outcomeText = string.Format("The wager was a bluff!\n<b>{0}</b> lose a die for getting caught in a lie.", wagererName);
			} 
            else 
            {
				outcomeText = string.Format("The wager was a bluff!\n<b>{0}</b> loses a die for getting caught in a lie.", wagererName);
			}
		}
		_outcomeTextUi.text = outcomeText;
		_resultsContinueEnableHandle.SetActive(loser.id == FlowController.instance.playerId);
        _losingId = loser.id;
        // Rechecks the saved offline list against the new loser, so the force skip can appear
        // without waiting for a new list.
        RefreshForceSkip(_lastOfflineList);
        // Yields once, so the coroutine finishes on the next frame after everything is set.
        yield return null;
	}

    public void SetForceSkipEnabled(bool isEnabled)
    {
        _forceSkipEnableHandle.SetActive(isEnabled);
        // A fresh empty list replaces the stored reference, so the caller's earlier list is no
        // longer checked.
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
            _forceSkipButtonUi.buttonName = _losingId.ToString();
        }

    }
}
