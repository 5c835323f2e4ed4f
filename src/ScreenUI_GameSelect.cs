/*
 * Builds one pooled button for each non-null, non-hidden game entry in the flow controller's game
 * data, and does so only the first time the screen is shown with an empty list. Every later show
 * refreshes each button with whether the session is online. Pressing a button moves the flow to
 * game preparation for that game.
 */
using UnityEngine;
using System.Collections.Generic;
using GameDatas;

public class ScreenUI_GameSelect : ScreenUI 
{
    [SerializeField] private GameButtonUi _gameButtonPrefab = null;
    [SerializeField] private Transform _gameButtonParent = null;
    
    private List<GameButtonUi> _gameButtonUis = new List<GameButtonUi>();

    public override void Show(bool doShow)
    {
        base.Show(doShow);

        if(doShow)
        {
            // Buttons are built only while the list is empty, so later shows reuse them and never
            // subscribe OnSelectGame to the same button twice.
            if(_gameButtonUis.Count <= 0)
            {
                for(int i = 0; i < FlowController.instance.gameData.datas.Count; i++)
                {
                    GameData data = FlowController.instance.gameData.datas[i];
                    if(data == null || data.isHidden) {
                        continue;
                    }

                    GameButtonUi gbUi = PoolManager.instance.GetPoolable<GameButtonUi>(_gameButtonPrefab);
                    gbUi.cachedTransform.SetParent(_gameButtonParent, false);
                    gbUi.ApplyData(data);
                    gbUi.OnPressed += OnSelectGame;
                    _gameButtonUis.Add(gbUi);
                }
            }

            for(int i = 0; i < _gameButtonUis.Count; i++)
            {
                _gameButtonUis[i].Refresh(!FlowController.instance.isOfflineMode);
            }
        }
    }

    private void OnSelectGame(GameType game)
    {
        FlowController.instance.SetFlow(FlowController.Flow.GamePrep, game, false);
    }
}
