/*
 * Turns a loaded grid's cells into pooled scene elements under elementParent, and converts between
 * grid coordinates and local or world positions. ApplyData first returns the previous elements to
 * the pool. It then spawns one element for each non-null cell whose type has a prefab, and in a
 * second pass gives each element its neighbors. Elements live in a list, and a dictionary maps
 * each grid position to its list index for lookups. Init must run before ApplyData, because it
 * fetches the palette that spawning draws from.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class GridInstance : MonoBehaviour
{
    private GridPalette _palette;
    protected GridData _data;
    protected Transform _cachedTransform;
    protected List<GridElement> _elements = new List<GridElement>();
    /// <summary>
    /// Maps each stored grid position to its index in _elements. A later element at the same
    /// position replaces the entry.
    /// </summary>
    protected Dictionary<Vector2, int> _elementPositionToIndex = new Dictionary<Vector2, int>();

    public Transform elementParent;

    public GridData data
    {
        get
        {
            return _data;
        }
    }

    public virtual void Init()
    {
        _cachedTransform = transform;
        // GridManager must have assigned its palette before this runs.
        _palette = GridManager.instance.gridPalette;
    }
    
    public virtual void ApplyData(GridData data)
    {
        _data = data;

        // Old elements go back to the pool before the lists are cleared, so the spawns below can
        // reuse them.
        UtilsGameObjects.Pool(_elements);
        _elements.Clear();
        _elementPositionToIndex.Clear();
        
        for (int x = 0; x < _data.width; ++x)
        {
            for (int y = 0; y < _data.height; ++y)
            {
                Vector2 gridPos = new Vector2(x, y);
                GridCellData cell = _data.ReadGridValue(gridPos);
                
                if(cell != null)
                {
                    AddGridElement(gridPos, cell);
                }
            }
        }

        // The array is refilled for each element, so an OnGridInitCompleted receiver that keeps it
        // must copy it. Neighbors that are off the grid or have no element are null.
        GridElement[] neighbors = new GridElement[(int)GridDirections.SIZE];
        for (int i = 0; i < _elements.Count; ++i)
        {
            if (UtilsGrid.IsInBounds(_elements[i].gridPosition, _data.gridSize))
            {
                for (int j = 0; j < neighbors.Length; ++j)
                {
                    Vector2 direction = UtilsGrid.DirectionToVector2((GridDirections) j);
                    Vector2 neighborPosition = _elements[i].gridPosition + direction;

                    if (UtilsGrid.IsInBounds(neighborPosition, _data.gridSize))
                    {
                        neighbors[j] = GetElement(neighborPosition);
                    }
                    else
                    {
                        neighbors[j] = null;
                    }
                }
                _elements[i].OnGridInitCompleted(neighbors);
            }
        }
    }

    protected virtual GridElement AddGridElement(Vector2 gridPosition, GridTypes type)
    {
        GridElement element = _palette.GetPooledPrefab(type);
        if (element != null)
        {
            // Elements spawned from a type alone get null cell data in Init.
            StoreGridElement(element, gridPosition, null);
        }

        return element;
    }

    protected virtual GridElement AddGridElement(Vector2 gridPosition, GridCellData cellData)
    {
        GridElement element = _palette.GetPooledPrefab(cellData.type);
        if (element != null)
        {
            StoreGridElement(element, gridPosition, cellData);
        }

        return element;
    }

    protected virtual void StoreGridElement(GridElement element, Vector2 gridPosition, GridCellData cellData)
    {
        // Passing false for worldPositionStays makes the local position set next relative to
        // elementParent.
        element.cachedTransform.SetParent(elementParent, false);
        Vector3 localPosition = GridToLocalPosition(gridPosition);
        element.cachedTransform.localPosition = localPosition;
        
        element.Init(cellData, gridPosition);
        _elements.Add(element);
        int index = _elements.Count - 1;
        _elementPositionToIndex[gridPosition] = index;
    }

    public virtual Vector3 GridToWorldPosition(Vector2 gridPosition)
    {
        Vector3 localPosition = GridToLocalPosition(gridPosition);
        return elementParent.TransformPoint(localPosition);
    }

    public virtual Vector3 GridToLocalPosition(Vector2 gridPosition)
    {
        // Centers the grid on the origin, with each cell at its center. Example: size (4,2) and
        // grid (0,0) give (-2,-1)+(0.5,0.5) = (-1.5,-0.5), and the y component becomes the z axis.
        Vector2 correctedPosition = gridPosition + (_data.gridSize * -0.5f);
        correctedPosition += Vector2.one * 0.5f;
        return UtilsGrid.GridToWorld(new Vector3(correctedPosition.x, 0f, correctedPosition.y));
    }

    public virtual Vector2 WorldToGridPosition(Vector3 worldPosition)
    {
        Vector3 localPosition = elementParent.InverseTransformPoint(worldPosition);
        return LocalToGridPosition(localPosition);
    }

    public virtual Vector2 LocalToGridPosition(Vector3 localPosition)
    {
        Vector3 gridPosition = UtilsGrid.WorldToGrid(localPosition);
        // Reverses GridToLocalPosition by removing the half-cell and adding back half the grid
        // size. The result is not rounded, so points between cell centers give fractional
        // coordinates.
        return new Vector2(gridPosition.x, gridPosition.z) - (Vector2.one * 0.5f) - (_data.gridSize * -0.5f);
    }

    protected GridElement GetElement(int index)
    {
        GridElement element = null;
        if (index >= 0 && index < _elements.Count)
        {
            element = _elements[index];
        }
        return element;
    }

    protected GridElement GetElement(Vector2 gridPosition)
    {
        GridElement element = null;
        int index = -1;
        // Keys compare Vector2 values exactly, so a lookup needs the same whole-number position
        // that was used when storing.
        if (_elementPositionToIndex.TryGetValue(gridPosition, out index))
        {
            element = GetElement(index);
        }
        return element;
    }
}
