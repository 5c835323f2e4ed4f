/*
 * Lists the teams that can be chosen for the current game and controls the driver's play button.
 * Every room update returns the previous team entries to the pool and rebuilds them from a team
 * list. That list is regenerated only when the game type changes, so it is cached per game. The
 * SetTeam results of all entries are summed and compared with the room's player count to decide
 * whether play can be pressed.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The team-select screen
/// </summary>
public class ScreenUI_TeamSelect : ScreenUI
{
    #region internal
    [SerializeField]
    GameObject _playEnableHandle;

    [SerializeField] 
    GameObject _backEnableHandle;

    [SerializeField]
    CustomButtonUI _playButtonUi;
    
    [SerializeField]
    TeamSelectUi _teamPrefab;

    [SerializeField]
    Transform _teamParentHandle;

    List<TeamSelectUi> _cachedUis = new List<TeamSelectUi>();

    List<TeamData> _teams = new List<TeamData>();

    /// <summary>
    /// Starts at None, so the first update with a game chosen builds the list, and while the game
    /// stays None the list stays empty.
    /// </summary>
    GameType _lastGame = GameType.None;
    #endregion

    /// <summary>
    /// Awake
    /// </summary>
    protected override void ScreenAwake()
    {
        base.ScreenAwake();

        FlowController.instance.OnRoomUpdated += OnRoomUpdated;
    }

    /// <summary>
    /// Room is changed (e.g, does our driver to stay valid?)
    /// </summary>
    void OnRoomUpdated(List<string> keys)
    {
        // Clear out
        UtilsGameObjects.Pool<TeamSelectUi>(_cachedUis);
        _cachedUis.Clear();

        GameType game = FlowController.instance.GetGame();

        // Pull new data if our game type has changed
        if (game != _lastGame)
        {
            // A game with no case below leaves the list empty, so no team entries are created.
            _lastGame = FlowController.instance.GetGame();

            _teams.Clear();

            switch (_lastGame)
            {
                case GameType.Verboten:
                
                _teams.Add(new TeamData("Cluer", "Get someone to say the word without using any Verboten words", (int)VerbotenFlow.Team.Cluer));

                // Offline mode is read only when the list is rebuilt. Offline Verboten offers
                // Cluer, local Buzzer and Shared, while online uses the networked Buzzer and adds
                // Guesser, four teams in all.
                if (FlowController.instance.isOfflineMode)
                {
                    _teams.Add(new TeamData("Buzzer", "Watch out for any utterances of Verboten words", (int)VerbotenFlow.Team.BuzzerLocal));
                }
                else
                {
                    _teams.Add(new TeamData("Buzzer", "Watch out for any utterances of Verboten words", (int)VerbotenFlow.Team.Buzzer));
                    _teams.Add(new TeamData("Guesser", "Figure out what word is being described", (int)VerbotenFlow.Team.Spectator));
                }

                _teams.Add(new TeamData("Shared", "The Cluer and Buzzer are in the same physical location", (int)VerbotenFlow.Team.Shared));
                break;

                case GameType.Sketch:
                
                _teams.Add(new TeamData("Drawer", "Get someone to say the word by drawing out clues", (int)SketchFlow.Team.Drawer));
                _teams.Add(new TeamData("Guesser", "Figure out what word is being drawn", (int)SketchFlow.Team.Spectator));
                break;
            }
        }
        

        // Sums the SetTeam results over all entries. For example, results of 2 and 1 in a room of
        // three players total 3 and enable play.
        int players = 0;
        for (int i = 0; i < _teams.Count; i++)
        {
            TeamSelectUi ui = PoolManager.instance.GetPoolable<TeamSelectUi>(_teamPrefab);
            ui.cachedTransform.SetParent(_teamParentHandle, false);

            players += ui.SetTeam(_teams[i]);

            _cachedUis.Add(ui);
        }

        // Button
        bool isDriver = FlowController.instance.IsDriver();
        // Non-drivers see neither play nor back, and the interactable state of their play button
        // is left as it was.
        _playEnableHandle.SetActive(isDriver);
        _backEnableHandle.SetActive(isDriver);


        if (isDriver)
        {
            int playerCount = FlowController.instance.GetPlayers().Count;
            bool doEnable = (players >= playerCount);

            _playButtonUi.interactable = doEnable;
        }
    }

    /// <summary>
    /// Optional per-button behaviour
    /// </summary>
    public override void OnButtonPressed(string buttonName)
    {
        base.OnButtonPressed(buttonName);

        string name = buttonName.ToLower();

        switch (name)
        {
            // Both names start the game and are matched ignoring case.
            case "next": case "play": FlowController.instance.StartGame(); break;
            case "back": FlowController.instance.SetFlow(FlowController.Flow.GamePrep, false); break;
        }
    }

    // ================================================
    // Internal
    // ================================================
    /// <summary>
    /// Data
    /// </summary>
    public class TeamData
    {
        public string teamName;
        public string teamDescription;
        /// <summary>
        /// Holds the game's team enum cast to int, so Verboten and Sketch teams fit in one field.
        /// </summary>
        public int teamKey;

        public TeamData(string teamName, string teamDescription, int teamKey)
        {
            this.teamName = teamName;
            this.teamDescription = teamDescription;
            this.teamKey = teamKey;
        }
    }
}
