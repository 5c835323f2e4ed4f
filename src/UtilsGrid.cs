using UnityEngine;

/// <summary>
/// Grid helpers. Grid x runs right and grid y runs up, so Up, Right, Down, Left go round
/// clockwise. A cell is one world unit, and the grid lies on the world's x/z plane.
/// </summary>
public static class UtilsGrid
{
	private const float CELL_SIZE = 1f;

	#region Functions (Public)
	/// <summary>
	/// One cell's step in the direction; SIZE gives zero.
	/// </summary>
	public static Vector2 DirectionToVector2(GridDirections direction)
	{
		Vector2 retValue = Vector2.zero;
		switch (direction)
		{
			case GridDirections.Up:
				retValue = new Vector2(0f, 1f);
				break;
			case GridDirections.Right:
				retValue = new Vector2(1f, 0f);
				break;
			case GridDirections.Down:
				retValue = new Vector2(0f, -1f);
				break;
			case GridDirections.Left:
				retValue = new Vector2(-1f, 0f);
				break;
		}
		return (retValue);
	}

	public static bool IsInBounds(Vector2 position, Vector2 size)
	{
		bool retValue = position.x >= 0f && position.y >= 0f && position.x < size.x && position.y < size.y;
		return (retValue);
	}

	public static bool IsInBounds(int x, int y, Vector2 size)
	{
		return (IsInBounds(new Vector2(x, y), size));
	}

	public static bool IsInBounds(int x, int y, int width, int height)
	{
		bool retValue = x >= 0 && y >= 0 && x < width && y < height;
		return (retValue);
	}

	public static bool IsDirectionHorizontal(GridDirections direction)
	{
		bool retValue = direction == GridDirections.Left || direction == GridDirections.Right;
		return (retValue);
	}

	/// <summary>
	/// The opposite direction; SIZE is passed through unchanged.
	/// </summary>
	public static GridDirections ReverseDirection(GridDirections direction)
	{
		GridDirections retValue = direction;
		if (GridDirections.SIZE != direction)
		{
			retValue = (GridDirections) UtilsMath.Mod((int) direction + 2, (int) GridDirections.SIZE);
		}
		return (retValue);
	}

	/// <summary>
	/// Grid units (x, 0, y as x, y, z) to world units.
	/// </summary>
	public static Vector3 GridToWorld(Vector3 gridPosition)
	{
		return (gridPosition * CELL_SIZE);
	}

	/// <summary>
	/// World units to grid units; the inverse of GridToWorld.
	/// </summary>
	public static Vector3 WorldToGrid(Vector3 worldPosition)
	{
		return (worldPosition / CELL_SIZE);
	}
	#endregion
}
