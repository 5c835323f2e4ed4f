/// <summary>
/// Base cell record of a loaded grid: holds its type and offers hooks that loading calls on each
/// cell.
/// </summary>
public abstract class GridCellData
{
    public GridTypes type;

    public GridCellData() { }

    public GridCellData(GridTypes type)
    {
        this.type = type;
    }

    public virtual void Validate() { }

    public virtual void OnInitComplete(GridCellData[] neighbors) { }
}
