/// <summary>
/// The grid assets' part of the manager.
/// </summary>
public abstract partial class GridManager
{
    /// <summary>
    /// Grid assets keep what they built across play sessions, so every grid is marked unloaded
    /// before the first level: its first Load then builds it from the texture.
    /// </summary>
    private void PrepareGridData()
    {
        for (int i = 0; i < grids.Length; ++i)
        {
            grids[i].FirstLoad();
        }
    }
}
