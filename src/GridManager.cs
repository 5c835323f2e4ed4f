/*
 * Scene-wide entry point that finds the palette and grid instance on Awake, then loads grid assets
 * by index into that instance and raises OnGridLoaded. The first load runs once ScreenManager
 * reports it has started. Later loads wait for a fade transition's flush before swapping the level
 * in.
 */
using UnityEngine;

public abstract partial class GridManager : MonoBehaviour
{
    private static GridManager _instance;

    protected GridPalette _levelPalette;
    private int _currentGridIndex = -1;

    public GridInstance gridInstance;
    public GridData[] grids;

    public int startingGridIndex = 0;

    public delegate void GridLoadedHandler(int index, GridData data);
    /// <summary>
    /// Starts with an empty handler so it can be raised with no subscribers.
    /// </summary>
    public event GridLoadedHandler OnGridLoaded = delegate{};

    public static GridManager instance
    {
        get
        {
            if (_instance == null)
            {
                // Looked up lazily on first access, and again whenever the cached reference is
                // null.
                _instance = FindObjectOfType(typeof(GridManager)) as GridManager;
            }
            return _instance;
        }
    }

    public GridPalette gridPalette
    {
        get { return _levelPalette; }
    }

    public int currentGridIndex
    {
        get { return _currentGridIndex; }
    }

    public string currentLevelName
    {
        get { return grids[_currentGridIndex].gridName; }
    }
    
    private void Awake()
    {
        OnAwake();
    }

    protected virtual void OnAwake()
    {
        // Assigned before gridInstance.Init, which reads it through instance.gridPalette.
        _levelPalette = FindObjectOfType<GridPalette>();
        PrepareGridData();
        
        if(gridInstance == null)
        {
            gridInstance = FindObjectOfType<GridInstance>();
        }
        
        gridInstance.Init();

        ScreenManager.instance.OnManagerStarted += OnScreenManagerStarted;
    }

    protected virtual void OnScreenManagerStarted()
    {
        if(grids.Length > 0)
        {
            LoadLevel(startingGridIndex, true);
        }
    }

    public void LoadLevel(int index, bool isFirstLoad = false)
    {
        _currentGridIndex = index;
        if(isFirstLoad)
        {
            LoadLevelIntoScene(isFirstLoad);
        }
        else
        {
            ScreenManager.instance.OnFlush += OnLoadTransitionComplete;
            ScreenManager.instance.Flush<TransitionUI_Fade>();
        }
    }

    private void OnLoadTransitionComplete()
    {
        // Unsubscribes first so each load request reacts to only one flush.
        ScreenManager.instance.OnFlush -= OnLoadTransitionComplete;
        LoadLevelIntoScene(false);
    }

    protected virtual void LoadLevelIntoScene(bool isFirstLoad) 
    {
        GridData data = grids[_currentGridIndex];
        // With force false, an asset that is already loaded is reused, so a reload rebuilds
        // elements from the existing cells without reading the texture again.
        data.Load(_levelPalette, false);
        
        gridInstance.ApplyData(data);
        OnGridLoaded(_currentGridIndex, data);
    }

    public virtual void ReloadLevel()
    {
        LoadLevel(_currentGridIndex, false);
    }
}
