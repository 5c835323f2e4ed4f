/*
 * Base for a game's synchronised state: round, step, started flag and start time live as room
 * properties keyed by the game's GameType through FlowController. Awake subscribes to the
 * ScreenManager start, which runs Init once to collect the watched keys, and to
 * FlowController.OnRoomUpdated. When an update for this game touches a watched key while Started
 * is 1, subclasses get OnState(round, step), and OnKeysUpdated sees every update for the game.
 * Only the driver writes in StartGame, EndGame and ClearKeys, and helpers build form POSTs and
 * pull the body text from replies.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Base class for a game's synchronised round and step flow.
/// </summary>
public abstract class GameFlow : MonoBehaviour
{
    #region GameInt
    public enum GameInt
    {
        Started = 0,
        Step = 1,
        Round = 2,
        StartTime = 3,
        GameDuration = 4
    }
    #endregion GameInt

    /// <summary>
    /// Keys whose change triggers OnState; subclasses may add more in Init.
    /// </summary>
    protected List<string> _stateKeys = new List<string>();

    #region Abstract
    protected abstract GameType GetGame();


    protected abstract void OnGameEnded();

    protected abstract void OnClearKeys();
    #endregion Abstract

    #region Unity
    private void Awake()
    {
        ScreenManager.instance.OnManagerStarted += OnScreenManagerStarted;
        FlowController.instance.OnRoomUpdated += OnRoomUpdated;
    }

    /// <summary>
    /// Unsubscribes first so Init runs only once.
    /// </summary>
    private void OnScreenManagerStarted()
    {
        ScreenManager.instance.OnManagerStarted -= OnScreenManagerStarted;
        Init();
    }
    #endregion Unity

    #region ProtectMethods
    protected virtual void Init()
    {
        // StartTime and GameDuration are not watched, so a change to them alone raises no OnState.
        _stateKeys.Add(FlowController.instance.SettingToKey(GetGame(), GameInt.Step));
        _stateKeys.Add(FlowController.instance.SettingToKey(GetGame(), GameInt.Round));
        _stateKeys.Add(FlowController.instance.SettingToKey(GetGame(), GameInt.Started));
    }
    #endregion ProtectMethods

    #region EventListeners
    #region FlowController
    private void OnRoomUpdated(List<string> updatedKeys)
    {
        // Updates are ignored unless this is the published game.
        if (FlowController.instance.GetGame() == GetGame())
        {
            bool hasChanged = false;
            for (int loop = 0; loop < _stateKeys.Count; loop++)
            {
                if (FlowController.Contains(_stateKeys[loop], updatedKeys) == true)
                {
                    hasChanged = true;
                    break;
                }
            }

            if (hasChanged == true && Get(GameInt.Started, 0) == 1)
            {
                // Round and step are read from the room, not from the queue.
                OnState(Get(GameInt.Round, 0), Get(GameInt.Step, 0));
            }

            OnKeysUpdated(updatedKeys);
        }
    }

    protected virtual void OnKeysUpdated(List<string> keys)
    {
    }
    #endregion FlowController
    #endregion EventListeners

    #region PublicMethods
    public void StartGame()
    {
        if (FlowController.instance.IsDriver() == true)
        {
            // Queued in one batch: round and step 0, the started flag, and the server time as
            // start time.
            Set(GameInt.Round, 0);
            Set(GameInt.Step, 0);
            Set(GameInt.Started, 1);
            Set(GameInt.StartTime, FlowController.instance.serverTime);
        }
    }

    protected virtual void OnState(int round, int step)
    {
    }

    /// <summary>
    /// The step is read from the room, so two calls before the update returns both queue the same
    /// value: from step 2, each queues 3.
    /// </summary>
    protected virtual void NextStep()
    {
        int step = Get(GameInt.Step, 0);
        Set(GameInt.Step, step + 1);
    }

    protected virtual void NextRound()
    {
        int round = Get(GameInt.Round, 0);
        Set(GameInt.Round, round + 1);
        // A new round always starts at step 0.
        Set(GameInt.Step, 0);
    }

    protected void EndGame()
    {
        if (FlowController.instance.IsDriver() == true)
        {
            Set(GameInt.Started, 0);
            OnGameEnded();
        }
    }

    public void ClearKeys()
    {
        // We are at the start of a new game so as a driver.
        if (FlowController.instance.IsDriver() == true)
        {
            Set(GameInt.Started, 0);
            OnClearKeys();
        }
    }

    /// <summary>
    /// Keys are scoped by this game's GameType; the overload without an index uses InvalidIndex.
    /// </summary>
    protected void Set<T>(System.Enum enumVal, T val)
    {
        FlowController.instance.QueueProperty(GetGame(), enumVal, val);
    }

    protected void Set<T>(System.Enum enumVal, T val, int index)
    {
        FlowController.instance.QueueProperty(GetGame(), enumVal, val, index);
    }

    protected T Get<T>(System.Enum enumVal, T defaultValue = default)
    {
        return FlowController.instance.GetProperty(GetGame(), enumVal, defaultValue);
    }

    protected T Get<T>(System.Enum enumVal, T defaultValue, int index)
    {
        return FlowController.instance.GetProperty(GetGame(), enumVal, defaultValue, index);
    }

    #endregion PublicMethods

    #region PostEvents
    protected UnityWebRequest GeneratePostData(int index, int seed, int size)
    {
        var prams = new Dictionary<string, string>() { { LocalGameConstants.UrlIndex, index.ToString() },
            { LocalGameConstants.UrlSeed, seed.ToString() },
            { LocalGameConstants.UrlCount, size.ToString() },
        };

        return GeneratePost(LocalGameConstants.UrlBase, prams);
    }

    protected UnityWebRequest GeneratePostFlag(int id, bool isFlag)
    {
        int flag = isFlag ? LocalGameConstants.UrlFlagFlag : LocalGameConstants.UrlFlagError;
        var prams = new Dictionary<string, string>() { { LocalGameConstants.UrlId, id.ToString() },
            { LocalGameConstants.UrlFlag, flag.ToString() }
        };

        return GeneratePost(LocalGameConstants.UrlBaseFlag, prams);
    }

    private UnityWebRequest GeneratePost(string baseUrl, Dictionary<string, string> fields)
    {
        // Build form.
        WWWForm form = new WWWForm();
        // The game's url name is always the first form field.
        form.AddField(LocalGameConstants.UrlGame, FlowController.instance.gameData.GetData(GetGame()).urlName);

        foreach (KeyValuePair<string, string> kvp in fields)
        {
            form.AddField(kvp.Key, kvp.Value);
        }

        return UnityWebRequest.Post(baseUrl, form);
    }

    protected void ValidatePostData(UnityWebRequest www, out string output, out bool isError, bool isEmptyError = true)
    {
        output = string.Empty;
        isError = false;

        // A network or HTTP failure leaves output empty.
        if (www.isNetworkError == true || www.isHttpError == true)
        {
            isError = true;
        }
        else
        {
            string text = www.downloadHandler.text;
            string beginString = "<body>";
            // The reply is the text between <body> and </body>, so "<body>42</body>" gives output
            // "42".
            int start = text.IndexOf(beginString) + beginString.Length;

            string endString = "</body>";
            int end = text.IndexOf(endString);

            string result = text.Substring(start, end - start);

            // Matching UrlError is an error; empty or whitespace output counts as one only when
            // isEmptyError is true.
            if (result.CompareTo(LocalGameConstants.UrlError) == 0)
            {
                isError = true;
            }
            else if (isEmptyError == true && string.IsNullOrWhiteSpace(result) == true)
            {
                isError = true;
            }
            output = result;
        }
    }
    #endregion PostEvents
}
