using UnityEngine;

[CreateAssetMenu(fileName = "Data", menuName = "Faraway/Region Data", order = 10)]
public class RegionData : ScriptableObject
{
    [System.Serializable]
    public class RegionInfo
    {
        public string name;
        public string token;

        public string tokenAdj
        {
            get { return token + "/*"; }
        }
    }

    [SerializeField] private RegionInfo[] _regions;

    public RegionInfo[] regions { get { return _regions; } }
}
