/*
 * Static checks that group grid types, plus a random pick among ground and block types.
 */
using UnityEngine;

public static class GridTypeHelpers
{
    public static GridTypes GetRandomGeoType()
    {
        GridTypes type = GridTypes.SIZE;
        // Draws indices below SIZE until one is Default, Block or BlockDouble. Any other draw
        // leaves type at SIZE, and the loop repeats.
        while (GridTypes.SIZE == type)
        {
            int typeIndex = Random.Range(0, (int) GridTypes.SIZE);
            switch ((GridTypes) typeIndex)
            {
                case GridTypes.Default:
                case GridTypes.Block:
                case GridTypes.BlockDouble:
                    type = (GridTypes) typeIndex;
                    break;
            }
        }
        return type;
    }

    /// <summary>
    /// Only Block and BlockDouble count as tall.
    /// </summary>
    public static bool IsTallType(GridTypes type)
    {
        bool isTallType = false;
        switch (type)
        {
            case GridTypes.Block:
            case GridTypes.BlockDouble:
                isTallType = true;
                break;
        }
        return isTallType;
    }

    public static bool IsLayerType(GridTypes type)
    {
        bool isLayerType = false;
        switch (type)
        {
            case GridTypes.Default:
                isLayerType = true;
                break;
        }
        return isLayerType;
    }
}
