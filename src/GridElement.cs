/*
 * Base for pooled scene objects placed on the grid: keeps the cell position given at Init and
 * receives its neighbors once every element exists.
 */
using UnityEngine;

public abstract class GridElement : Poolable
{
    public GridTypes gridType;

    private Vector2 _gridPosition = Vector2.zero;
    public Vector2 gridPosition
    {
        get
        {
            return _gridPosition;
        }
    }

    public virtual void Init(GridCellData data, Vector2 gridPosition)
    {
        _gridPosition = gridPosition;
    }

    public virtual void OnGridInitCompleted(GridElement[] neighbors)
    {
    }
}
