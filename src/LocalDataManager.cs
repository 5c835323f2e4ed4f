/*
 * Keeps key-value string data in memory, grouped by lowercased file name with an empty name
 * meaning base, and persists it under the app's persistent data folder. Typed setters turn values
 * into strings and mark a file pending only when a value really changes; getters parse strings
 * back and fall back to defaults. WriteToDisk saves each pending file as JSON key and value
 * arrays, optionally passed through SimpleAES, deletes files that were cleared, and rewrites a
 * lookup file listing file names when that set changed. ReadFromDisk runs in Awake and rebuilds
 * memory from the lookup file and the files it names.
 */
using System.Collections.Generic;
using System.Text;
using System.IO;
using UnityEngine;

public class LocalDataManager : MonoBehaviour
{

    #region Singleton Setup
    private static LocalDataManager _instance;
    /// <summary>
    /// Found in the scene on first access and cached.
    /// </summary>
    public static LocalDataManager instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = GameObject.FindObjectOfType(typeof(LocalDataManager)) as LocalDataManager;
            }
            return _instance;
        }
    }
    #endregion

    /// <summary>
    /// Subfolder under Application.persistentDataPath; an empty value would place files directly in
    /// that folder.
    /// </summary>
    private readonly string filepath = "appData";
    /// <summary>
    /// Name of the index file listing stored files; it is written and read as plain JSON even when
    /// isEncrypted is set.
    /// </summary>
    private readonly string FILENAME_LOOKUP = "lookup";
    private readonly string FILENAME = "base";
    [SerializeField]
    private bool _pendingLookupChange;
    /// <summary>
    /// File name, already lowercased, to that file's key-value pairs.
    /// </summary>
    private Dictionary<string, Dictionary<string, string>> _fileToDictionary = new Dictionary<string, Dictionary<string, string>>();
    /// <summary>
    /// File names to write or delete at the next WriteToDisk, each listed once.
    /// </summary>
    private List<string> _pendingChanges = new List<string>();
    private readonly string VECTOR_SUFFIX_Y = "_y";
    private readonly string VECTOR_SUFFIX_Z = "_z";
    /// <summary>
    /// An int array string starts with this many digits giving the width of each value, so widths
    /// up to 999 fit.
    /// </summary>
    private const int ARRAY_MAX_DIGITS = 3;
    private readonly string ARRAY_TOSTRING_INT = "D" + ARRAY_MAX_DIGITS;
    private readonly string ARRAY_2D_WIDTH_SUFFIX = "_w";
    /// <summary>
    /// False is 1 rather than 0, so a missing key, which GetInt reads as -1, and any number other
    /// than 2 read back as false.
    /// </summary>
    private readonly int INT_FALSE = 1;
    private readonly int INT_TRUE = 2;

    [SerializeField]
    public bool saveOnApplicationPaused = true;
    [SerializeField]
    public bool isEncrypted = true;
    [SerializeField]
    public bool isNoisy;

    private void Awake()
    {
        ReadFromDisk();
    }

    private void OnApplicationPause(bool isPaused)
    {
        //You would think we should save when we're not being paused.
        //We are never being "paused" out of though.

        if (isPaused && saveOnApplicationPaused)
        {
            WriteToDisk();
        }
    }

    private void OnApplicationQuit()
    {
        //You would think we should save on destroy/quit.
        //But destroying the GameObject doesn't seem to prompt
        //  a save.
        if (saveOnApplicationPaused)
        {
            WriteToDisk();
        }
    }

    /// <summary>
    /// OnApplicationQuit and OnDestroy can both save on shutdown; the second WriteToDisk finds no
    /// pending files and a cleared lookup flag, so it writes nothing.
    /// </summary>
    private void OnDestroy()
    {
        if (saveOnApplicationPaused)
        {
            WriteToDisk();
        }
    }

    #region === PUBLIC SET METHODS ===
    private int BoolToInt(bool val)
    {
        int result = INT_FALSE;
        if (val)
        {
            result = INT_TRUE;
        }
        return result;
    }

    private bool IntToBool(int val)
    {
        bool result = false;
        if (val == INT_TRUE)
        {
            result = true;
        }
        return result;
    }

    public void SetBool(string key, bool val, string filename = "")
    {
        SetInt(key, BoolToInt(val), filename);
    }

    public void SetInt(string key, int val, string filename = "")
    {
        SetValue(filename, key, val.ToString());
    }

    /// <summary>
    /// Stored with float.ToString and read back with float.TryParse, both using the current
    /// culture.
    /// </summary>
    public void SetFloat(string key, float val, string filename = "")
    {
        SetValue(filename, key, val.ToString());
    }

    public void SetString(string key, string val, string filename = "")
    {
        SetValue(filename, key, val);
    }

    public void SetVector2(string key, Vector2 val, string filename = "")
    {
        // x is stored under the bare key and y under key plus _y, matching GetVector2.
        SetValue(filename, key, val.x.ToString());
        SetValue(filename, key + VECTOR_SUFFIX_Y, val.y.ToString());
    }

    public void SetVector3(string key, Vector3 val, string filename = "")
    {
        // The Vector3 converts to a Vector2 here, storing x and y the same way, then z goes under
        // key plus _z.
        SetVector2(key, val, filename);
        SetValue(filename, key + VECTOR_SUFFIX_Z, val.z.ToString());
    }

    public void SetIntArray(string key, int[] vals, int maxValLength, string filename = "")
    {
        StringBuilder builder = new StringBuilder();
        // Example: vals {7, 42} with maxValLength 2 store as 002 + 07 + 42, giving 0020742;
        // GetIntArray reads the 3-digit header to know where to cut.
        builder.Append(maxValLength.ToString(ARRAY_TOSTRING_INT));
        string format = "D" + maxValLength;
        for (int i = 0; i < vals.Length; i++)
        {
            builder.Append(vals[i].ToString(format));
        }
        SetValue(filename, key, builder.ToString());
    }

    public void SetIntArray2D(string key, int[,] vals, int maxValLength, string filename = "")
    {
        int width = vals.GetLength(0);
        int height = vals.GetLength(1);
        // Width is kept under its own key because the flat array holds no shape.
        SetInt(key + ARRAY_2D_WIDTH_SUFFIX, width, filename);

        int totalCount = width * height;
        int[] flatVals = new int[totalCount];
        for (int x = 0; x < width; x++)
        {
            for (int y = 0; y < height; y++)
            {
                // Row-major layout: with width 3, cell (2, 1) lands at index 5.
                int index = Vector2ToIndex(new Vector2Int(x, y), width);
                flatVals[index] = vals[x, y];
            }
        }
        SetIntArray(key, flatVals, maxValLength, filename);
    }

    private int Vector2ToIndex(Vector2Int position, int width)
    {
        return (position.y * width) + position.x;
    }

    private Vector2Int IndexToVector2(int index, int width)
    {
        // index / width is integer division before FloorToInt, so index 5 with width 3 gives row
        // 1.
        return new Vector2Int(UtilsMath.Mod(index, width), Mathf.FloorToInt(index / width));
    }

    private void SetValue(string filename, string key, string val)
    {
        // Null or empty keys and values are ignored, so an empty string can never be stored and
        // setting one does not remove an existing value.
        if (!string.IsNullOrEmpty(key) &&
            !string.IsNullOrEmpty(val))
        {
            filename = FilenameCheck(filename);
            Dictionary<string, string> dictionary = GetDictionary(filename);
            if (dictionary == null)
            {
                // The first write to a file creates its dictionary and flags the lookup file for
                // rewrite.
                dictionary = new Dictionary<string, string>();
                _fileToDictionary.Add(filename, dictionary);
                _pendingLookupChange = true;
            }

            bool notifyChanged = false;
            string prevValue = string.Empty;

            if (dictionary != null)
            {
                if (dictionary.TryGetValue(key, out prevValue))
                {
                    // Writing the same value again leaves the file off the pending list.
                    if (prevValue != val)
                    {
                        dictionary[key] = val;
                        notifyChanged = true;
                    }
                }
                else
                {
                    dictionary.Add(key, val);
                    notifyChanged = true;
                }
            }

            if (notifyChanged)
            {
                AddToPending(filename);
            }
        }
    }

    #endregion

    #region === PUBLIC GET METHODS ===

    public bool GetBool(string key, string filename = "")
    {
        return IntToBool(GetInt(key, filename));
    }

    /// <summary>
    /// Lets a filename be passed second; in the other overload the second argument is the int
    /// default.
    /// </summary>
    public int GetInt(string key, string filename)
    {
        return GetInt(key, -1, filename);
    }
    public int GetInt(string key, int defaultValue = -1, string filename = "")
    {
        int result = defaultValue;

        string val = GetValue(key, filename);
        if (!string.IsNullOrEmpty(val))
        {
            int parsedInt = -1;
            // A stored string that fails to parse also yields defaultValue.
            if (int.TryParse(val, out parsedInt))
            {
                result = parsedInt;
            }
        }

        return result;
    }

    public float GetFloat(string key, string filename = "")
    {
        return GetFloat(key, -1f, filename);
    }
    public float GetFloat(string key, float defaultValue = -1f, string filename = "")
    {
        float result = defaultValue;

        string val = GetValue(key, filename);
        if (!string.IsNullOrEmpty(val))
        {
            float parsedFloat = -1f;
            if (float.TryParse(val, out parsedFloat))
            {
                result = parsedFloat;
            }
        }

        return result;
    }

    public string GetString(string key, string defaultValue = "", string filename = "")
    {
        string result = defaultValue;

        string val = GetValue(key, filename);
        if (!string.IsNullOrEmpty(val))
        {
            result = val;
        }

        return result;
    }

    public Vector2 GetVector2(string key, string filename = "")
    {
        // -Vector2.one is the default; each component falls back on its own, so a missing _y key
        // gives y -1 while x is kept.
        return GetVector2(key, -Vector2.one, filename);
    }

    public Vector2 GetVector2(string key, Vector2 defaultValue, string filename = "")
    {
        Vector2 result = defaultValue;
        result.x = GetFloat(key, defaultValue.x, filename);
        result.y = GetFloat(key + VECTOR_SUFFIX_Y, defaultValue.y, filename);
        return result;
    }

    public Vector3 GetVector3(string key, string filename = "")
    {
        return GetVector3(key, -Vector3.one, filename);
    }

    public Vector3 GetVector3(string key, Vector3 defaultValue, string filename = "")
    {
        // The Vector2 widens to a Vector3 with z 0, which the next line replaces.
        Vector3 result = GetVector2(key, defaultValue, filename);
        result.z = GetFloat(key + VECTOR_SUFFIX_Z, defaultValue.z, filename);
        return result;
    }

    public int[] GetIntArray(string key, string filename = "")
    {
        return GetIntArray(key, -1, filename);
    }
    public int[] GetIntArray(string key, int defaultValue = -1, string filename = "")
    {
        List<int> vals = new List<int>();
        // No stored string gives an empty array, not null.
        string allValues = GetString(key, string.Empty, filename);
        if (!string.IsNullOrEmpty(allValues))
        {
            string maxLengthStr = allValues.Substring(0, ARRAY_MAX_DIGITS);
            int maxLength = -1;
            if (int.TryParse(maxLengthStr, out maxLength))
            {
                int totalLength = allValues.Length;
                for (int i = ARRAY_MAX_DIGITS; i < totalLength; i += maxLength)
                {
                    // Cuts the rest into maxLength-wide chunks; 0020742 yields 07 and 42, and any
                    // chunk that fails to parse becomes defaultValue.
                    string runningVal = allValues.Substring(i, maxLength);
                    int parsedInt = -1;
                    if (!int.TryParse(runningVal, out parsedInt))
                    {
                        parsedInt = defaultValue;
                    }
                    vals.Add(parsedInt);
                }
            }
        }

        return vals.ToArray();
    }

    public int[,] GetInt2DArray(string key, string filename = "")
    {
        // Returns null when the key is missing or holds no values.
        int[,] result = null;

        int[] vals = GetIntArray(key, filename);
        if (vals != null &&
            vals.Length > 0)
        {
            int totalCount = vals.Length;
            int width = GetInt(key + ARRAY_2D_WIDTH_SUFFIX, filename);
            // Height comes from the count: 6 values with width 3 give height 2.
            int height = totalCount / width;
            result = new int[width, height];
            for (int i = 0; i < totalCount; i++)
            {
                Vector2Int index2D = IndexToVector2(i, width);
                result[index2D.x, index2D.y] = vals[i];
            }
        }

        return result;
    }

    /// <summary>
    /// A missing file or key both give an empty string, which callers treat as absent.
    /// </summary>
    private string GetValue(string key, string filename)
    {
        string result = string.Empty;
        Dictionary<string, string> dictionary = GetDictionary(filename);
        if (dictionary != null)
        {
            string val = string.Empty;
            if (dictionary.TryGetValue(key, out val))
            {
                result = val;
            }
        }
        return result;
    }

    #endregion

    public bool HasKey(string key, string filename = "")
    {
        bool result = false;
        Dictionary<string, string> dictionary = GetDictionary(filename);
        if (dictionary != null)
        {
            string val = string.Empty;
            if (dictionary.TryGetValue(key, out val))
            {
                result = true;
            }
        }
        return result;
    }

    /// <summary>
    /// Checks memory only, so after Clear this is false before the file is deleted on disk.
    /// </summary>
    public bool HasFile(string filename = "")
    {
        bool result = false;
        Dictionary<string, string> dictionary = GetDictionary(filename);
        if (dictionary != null)
        {
            result = true;
        }
        return result;
    }

    public void Clear(string filename = "")
    {
        filename = FilenameCheck(filename);

        // Removing the dictionary while marking the file pending makes WriteToDisk delete the file
        // and drop it from the lookup.
        if (_fileToDictionary.Remove(filename))
        {
            AddToPending(filename);
            _pendingLookupChange = true;
        }
    }

    public void ClearAll()
    {
        if (_fileToDictionary.Count > 0)
        {
            // Files are queued before the map is cleared, since their names are lost afterwards.
            foreach (string runningFile in _fileToDictionary.Keys)
            {
                AddToPending(runningFile);
            }
            _fileToDictionary.Clear();
            _pendingLookupChange = true;
        }
    }

    #region === FILE MANAGEMENT ===

    /// <summary>
    /// Builds one line per pair as key ~ value, or an empty string for an unknown file.
    /// </summary>
    public string DictionaryToString(string filename = "")
    {
        string result = string.Empty;

        Dictionary<string, string> dictionary = GetDictionary(filename);
        if (dictionary != null)
        {
            StringBuilder builder = new StringBuilder();
            foreach (var pair in dictionary)
            {
                builder.Append(pair.Key);
                builder.Append(" ~ ");
                builder.Append(pair.Value);
                builder.Append("\n");
            }
            result = builder.ToString();
        }

        return result;
    }

    private void ReadFromDisk()
    {
        // Memory is rebuilt from disk, discarding anything set before this call.
        _fileToDictionary.Clear();

        string lookupJson = string.Empty;
        string filenameLookup = FullFilename(FILENAME_LOOKUP);
        string[] paths = new string[0];
        if (File.Exists(filenameLookup))
        {
            lookupJson = File.ReadAllText(filenameLookup);
            if (isNoisy)
            {
                Debug.Log(string.Format("Reading from {0}", filenameLookup));
            }

            if (!string.IsNullOrEmpty(lookupJson))
            {
                paths = JsonUtility.FromJson<ListWrapper<string>>(lookupJson).values;
            }
        }

        for (int filesIndex = 0; filesIndex < paths.Length; filesIndex++)
        {
            string runningJson = string.Empty;
            string runningFilename = FullFilename(paths[filesIndex]);
            if (File.Exists(runningFilename))
            {
                runningJson = File.ReadAllText(runningFilename);
                if (isNoisy)
                {
                    Debug.Log(string.Format("Reading from {0}", runningFilename));
                }

                //We have our file, deserialize into the runtime data
                if (!string.IsNullOrEmpty(runningJson))
                {
                    string jsonString = runningJson;
                    // isEncrypted is not recorded in the files, so reading relies on it matching
                    // the value used when they were written.
                    if (isEncrypted)
                    {
                        SimpleAES aes = new SimpleAES();
                        jsonString = aes.DecryptString(runningJson);
                    }

                    DictionaryWrapper<string> chunkWrapper = JsonUtility.FromJson<DictionaryWrapper<string>>(jsonString);
                    string[] keys = chunkWrapper.keys;
                    string[] values = chunkWrapper.values;
                    // Keys and values pair by index; extra entries on the longer array are
                    // dropped, and a file with no pairs is not loaded, so the next lookup rewrite
                    // leaves it out.
                    int minLength = Mathf.Min(keys.Length, values.Length);
                    if (minLength > 0)
                    {
                        Dictionary<string, string> newDictionary = new Dictionary<string, string>();
                        _fileToDictionary.Add(paths[filesIndex], newDictionary);
                        for (int i = 0; i < minLength; i++)
                        {
                            newDictionary.Add(keys[i], values[i]);
                        }
                    }
                }
            }
        }
    }

    public void WriteToDisk()
    {
        for (int i = 0; i < _pendingChanges.Count; i++)
        {
            string filename = _pendingChanges[i];
            string fullFilename = FullFilename(filename);
            Dictionary<string, string> dictionary = GetDictionary(filename);

            // A pending file with no dictionary was cleared, so its disk copy is removed.
            if (dictionary == null)
            {
                FileInfo fileinfo = new FileInfo(fullFilename);
                if (fileinfo.Exists)
                {
                    fileinfo.Delete();
                    if (isNoisy)
                    {
                        Debug.Log(string.Format("Deleting {0}", fullFilename));
                    }
                }
            }
            else
            {
                //Cache our keys and values into separate lists which get serialized into arrays.
                //Unity will only read/write single-dimensional lists.
                List<string> keys = new List<string>();
                List<string> values = new List<string>();
                // Both lists fill in one pass, keeping each key at the same index as its value.
                foreach (var pair in dictionary)
                {
                    keys.Add(pair.Key);
                    values.Add(pair.Value);
                }

                string jsonSave = JsonUtility.ToJson(new DictionaryWrapper<string>()
                {
                    keys = keys.ToArray(),
                    values = values.ToArray()
                });
                string finalJson = jsonSave;
                if (isEncrypted)
                {
                    SimpleAES aes = new SimpleAES();
                    finalJson = aes.EncryptToString(jsonSave);
                }

                if (isNoisy)
                {
                    Debug.Log(string.Format("Saving to {0}", fullFilename));
                }
                // Creates the appData folder on first save; it does nothing if the folder exists.
                new FileInfo(fullFilename).Directory.Create();
                File.WriteAllText(fullFilename, finalJson);
            }
        }

        if( _pendingLookupChange )
        {
            _pendingLookupChange = false;
            List<string> filenames = new List<string>();
            // The lookup lists the files currently in memory, so cleared files drop out and new
            // ones are added.
            foreach(string runningFile in _fileToDictionary.Keys )
            {
                filenames.Add(runningFile);
            }

            string jsonSave = JsonUtility.ToJson(new ListWrapper<string>()
            {
                values = filenames.ToArray()
            });
            string filenameLookup = FullFilename(FILENAME_LOOKUP);

            if (isNoisy)
            {
                Debug.Log(string.Format("Saving to {0}", filenameLookup));
            }
            new FileInfo(filenameLookup).Directory.Create();
            File.WriteAllText(filenameLookup, jsonSave);
        }

        // Every pending file is handled by the loop above, so the list empties; the lookup flag
        // was reset separately.
        _pendingChanges.Clear();
    }

    /// <summary>
    /// JsonUtility serializes fields of a serializable object, so arrays are wrapped in a class to
    /// be written and read.
    /// </summary>
    [System.Serializable]
    private class ListWrapper<T>
    {
        public T[] values;
    }

    /// <summary>
    /// Keys and values stay separate arrays because JsonUtility cannot serialize a Dictionary.
    /// </summary>
    [System.Serializable]
    private class DictionaryWrapper<T>
    {
        public T[] keys;
        public T[] values;
    }

    /// <summary>
    /// Builds persistentDataPath/appData/name, so base becomes .../appData/base.
    /// </summary>
    private string FullFilename(string filename)
    {
        string result = Application.persistentDataPath;
        if (!string.IsNullOrEmpty(filepath))
        {
            result = result + "/" + filepath;
        }
        result = result + "/" + filename;
        return result;
    }

    #endregion

    #region === EDITOR METHODS ===

    private Dictionary<string, string> GetDictionary(string filename)
    {
        // Normalizing here makes getters reach the same entry as the setters; for example Base and
        // the empty name both give base.
        filename = FilenameCheck(filename);
        Dictionary<string, string> result = null;
        if (!_fileToDictionary.TryGetValue(filename, out result))
        {
            result = null;
        }

        return result;
    }

    private void AddToPending(string filename)
    {
        // Keeps each name once so a file is written once per save.
        if (!_pendingChanges.Contains(filename))
        {
            _pendingChanges.Add(filename);
        }
    }

    /// <summary>
    /// Empty or null becomes base, and every name is lowercased, so names differing only in case
    /// share one file.
    /// </summary>
    private string FilenameCheck(string filename)
    {
        if (string.IsNullOrEmpty(filename))
        {
            filename = FILENAME;
        }
        filename = filename.ToLower();
        return filename;
    }
    #endregion
}
