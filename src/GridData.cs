/*
 * Builds a two-dimensional array of cell records from a texture. Each pixel's color is matched to
 * a type through a palette and wrapped in a cell made by the subclass. The cell is then stored at
 * a position changed by the asset's quarter turns and flips. Load runs the build at most once,
 * until FirstLoad clears the flag or force is passed. Building takes two passes: the first fills
 * every cell, the second hands each filled cell its neighbors, so neighbor lookups see the
 * finished grid. Width and height describe the turned grid, while _rawSize keeps the unturned size
 * used when reading pixels.
 */
using UnityEngine;

public abstract class GridData : ScriptableObject
{
    protected GridData() { }

    public string gridName = string.Empty;
    public Texture2D gridTexture;
    public bool flipX = false;
    public bool flipY = false;
    /// <summary>
    /// Count of quarter turns applied when placing cells. Only its value after UtilsMath.Mod by 4
    /// is used, and an odd value swaps width and height.
    /// </summary>
    public int rotateIndex = 0;
    public Vector2 positionOffset = Vector2.zero;
    /// <summary>
    /// When nonzero, replaces the texture size (floored) as the raw size read from the texture.
    /// </summary>
    public Vector2 preferredSize = Vector2.zero;
    
    protected int _width = -1;
    protected int _height = -1;
    protected bool _isLoaded = false;

    /// <summary>
    /// Size before rotation, set in InitGrid. Pixel reads and the rotation math use it rather than
    /// width and height.
    /// </summary>
    protected Vector2 _rawSize = Vector2.zero;
    protected GridCellData[,] _grid;

    /// <summary>
    /// Subclasses supply the concrete cell type; this is called once per raw pixel position during
    /// loading.
    /// </summary>
    protected abstract GridCellData NewGridCellData();

    public GridCellData[,] grid
    {
        get { return _grid; }
    }

    public int width
    {
        get { return _width; }
    }

    public int height
    {
        get { return _height; }
    }

    public Vector2 gridSize
    {
        get { return new Vector2(width, height); }
    }

    public void FirstLoad()
    {
        _isLoaded = false;
    }

    public void Load(GridPalette palette, bool force = false)
    {
        if (!_isLoaded || force)
        {
            OnLoad(palette);
            _isLoaded = true;
        }
    }
    
    protected virtual void OnLoad(GridPalette palette)
    {
        LoadGrid(palette);
        
        // One array is refilled for every cell, so a cell that keeps the array passed to
        // OnInitComplete must copy it.
        GridCellData[] neighbors = new GridCellData[(int)GridDirections.SIZE];
        for(int x = 0; x < width; ++x)
        {
            for(int y = 0; y < height; ++y)
            {
                GridCellData data = ReadGridValue(x, y);
                if(data != null)
                {
                    for(int i = 0; i < neighbors.Length; ++i)
                    {
                        Vector2 direction = UtilsGrid.DirectionToVector2((GridDirections)i);
                        Vector2 pos = new Vector2(x, y) + direction;
                        // Positions off the grid and empty cells read as null.
                        neighbors[i] = ReadGridValue(pos);
                    }
                    data.OnInitComplete(neighbors);
                }
            }
        }
    }

    private T[,] RotateArray90DegreesCW<T>(T[,] array)
    {
        int rows = array.GetLength(0);
        int columns = array.GetLength(1);

        int newRows = columns;
        int newColumns = rows;
        T[,] rotatedArray = new T[newRows, newColumns];
        
        for (int i = 0; i < newRows; i++)
        {
            for (int j = 0; j < newColumns; j++)
            {
                rotatedArray[i, j] = array[columns - j - 1, i];
            }
        }

        return rotatedArray;
    }

    /// <summary>
    /// Example: size (5,3) and pos (0,0) give (0,4), and size becomes (3,5), so the result fits the
    /// turned dimensions.
    /// </summary>
    private Vector2 Rotate90DegreesCW(Vector2 pos, ref Vector2 size)
    {
        float width = size.x;
        float height = size.y;
        size = new Vector2(height, width);
        return new Vector2(pos.y, width - pos.x - 1);
    }

    protected Vector2 FilterPosition(Vector2 position)
    {
        Vector2 filteredPos = position;
        int rot = UtilsMath.Mod(rotateIndex, 4);
        
        if(rot != 0)
        {
            // Each turn swaps the working size, so later turns use the already turned dimensions.
            Vector2 size = _rawSize;
            for(int i = 0; i < rot; ++i)
            {
                filteredPos = Rotate90DegreesCW(filteredPos, ref size);
            }
        }
        
        // Flips mirror within the turned grid, so they apply after rotation.
        if(flipX) { filteredPos.x = width - filteredPos.x - 1; }
        if(flipY) { filteredPos.y = height - filteredPos.y - 1; }
        
        return filteredPos;
    }

    protected GridDirections FilterDirection(GridDirections direction)
    {
        GridDirections filteredDir = direction;
        // SIZE is passed through unchanged.
        if (GridDirections.SIZE != filteredDir)
        {
            int rot = UtilsMath.Mod(rotateIndex, 4);
            if (rot != 0)
            {
                // Rotation shifts the enum value by the turn count, wrapping within the first four
                // values.
                filteredDir = (GridDirections) UtilsMath.Mod((int) filteredDir + rot, 4);
            }

            // A horizontal result is reversed only under flipX, a vertical one only under flipY.
            var flip = UtilsGrid.IsDirectionHorizontal(filteredDir);
            if (flip && flipX)
            {
                filteredDir = UtilsGrid.ReverseDirection(filteredDir);
            }
            else if (!flip && flipY)
            {
                filteredDir = UtilsGrid.ReverseDirection(filteredDir);
            }
        }
        return filteredDir;
    }
    
    private GridCellData GetGridCellData(GridPalette palette, int x, int y)
    {
        GridCellData data = NewGridCellData();
        data.type = GetRawType(palette, x, y);
        return data;
    }

    protected virtual GridTypes GetRawType(GridPalette palette, int x, int y)
    {
        // Starts as the palette color for Default, so coordinates outside the raw size resolve
        // through GetType like a Default pixel.
        Color col = palette.GetColor(GridTypes.Default);
        
        if (UtilsGrid.IsInBounds(x, y, _rawSize))
        {
            // The offset is floored and added only after the bounds check, and it shifts which
            // texture pixel is read.
            if (positionOffset != Vector2.zero)
            {
                x += Mathf.FloorToInt(positionOffset.x);
                y += Mathf.FloorToInt(positionOffset.y);
            }
            col = gridTexture.GetPixel(x, y);
        }

        return palette.GetType(col);
    }

    private void LoadGrid(GridPalette palette)
    {
        // An odd number of quarter turns swaps the grid's width and height.
        bool rotatedWH = UtilsMath.Mod(rotateIndex, 2) == 1;
        InitGrid(rotatedWH);
        for (int x = 0; x < _rawSize.x; ++x)
        {
            for (int y = 0; y < _rawSize.y; ++y)
            {
                GridCellData data = GetGridCellData(palette, x, y);
                // Validate runs on each cell after its type is set and before the cell is placed.
                data.Validate();

                Vector2 pos = new Vector2(x, y);
                Vector2 filteredPos = FilterPosition(pos);
                // SetGridValue drops positions that fall outside the grid.
                SetGridValue(filteredPos, data);
            }
        }
    }

    protected virtual void InitGrid(bool flipWidthHeight)
    {
        _width = gridTexture.width;
        _height = gridTexture.height;

        if (preferredSize != Vector2.zero)
        {
            _width = Mathf.FloorToInt(preferredSize.x);
            _height = Mathf.FloorToInt(preferredSize.y);
        }
        
        // Recorded before the swap, so it keeps the unturned size. Example: a 5x3 texture with
        // rotateIndex 1 gives _rawSize (5,3) and a 3x5 grid.
        _rawSize = new Vector2(width, height);

        if(flipWidthHeight)
        {
            int t = _width;
            _width = _height;
            _height = t;
        }

        // Each build replaces the whole array and discards cells from any earlier load.
        _grid = new GridCellData[width, height];
    }

    public bool SetGridValue(Vector2 position, GridCellData cellData)
    {
        // The int cast truncates fractional positions toward zero.
        return SetGridValue((int)position.x, (int)position.y, cellData);
    }

    public bool SetGridValue(int x, int y, GridCellData cellData)
    {
        bool wasSet = false;
        // Out-of-bounds writes are ignored and return false.
        if (UtilsGrid.IsInBounds(x, y, width, height))
        {
            _grid[x, y] = cellData;
            wasSet = true;
        }
        return wasSet;
    }

    public GridCellData ReadGridValue(Vector2 position)
    {
        return ReadGridValue((int)position.x, (int)position.y);
    }

    public GridCellData ReadGridValue(int x, int y)
    {
        GridCellData value = null;
        // Returns null before the first build and for any position outside the grid.
        if (_grid != null && UtilsGrid.IsInBounds(x, y, width, height))
        {
            value = _grid[x, y];
        }
        return value;
    }
}
