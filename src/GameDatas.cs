using System.Collections.Generic;
using UnityEngine;

namespace GameDatas
{
    /// <summary>
    /// Every game the party can pick, one entry per GameType.
    /// </summary>
    [CreateAssetMenu(fileName = "Data", menuName = "Faraway/Game Datas", order = 2)]
    public class GameDatas : ScriptableObject
    {
        public List<GameData> datas = new List<GameData>();

        /// <summary>
        /// The first entry for the game, or null when the list has none.
        /// </summary>
        public GameData GetData(GameType game)
        {
            GameData retValue = null;
            for (int i = 0; i < datas.Count; i++)
            {
                if (datas[i].game == game)
                {
                    retValue = datas[i];
                    break;
                }
            }
            return retValue;
        }
    }

    /// <summary>
    /// How one game shows on the select screen and what it needs to be played.
    /// </summary>
    [System.Serializable]
    public class GameData
    {
        public GameType game = GameType.None;
        public string name = string.Empty;
        public Sprite icon = null;
        public string subheader = string.Empty;
        /// <summary>
        /// The card service's name for the game's card list.
        /// </summary>
        public string urlName = string.Empty;
        public bool isHidden = false;
        public bool isComingSoon = false;
        public bool onlineOnly = false;
        public int minimumPlayerCount = 1;
        /// <summary>
        /// The scene light's colour while the game is picked.
        /// </summary>
        public Color color = Color.white;
    }
}
