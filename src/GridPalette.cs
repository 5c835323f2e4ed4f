/*
 * Maps grid types to colors, prefabs and sprites by using each type's integer value as an array
 * index, and keeps one pool of spawned elements per type. A pixel color takes the type of the
 * first palette entry within colorSlop, and unmatched colors become Default.
 */
using System.Collections.Generic;
using UnityEngine;

public class GridPalette : MonoBehaviour
{
    public float colorSlop = 10f;
    public Color[] typesToColor;
    public GridElement[] typesToElement;
    public Sprite[] typesToSprite;
    
    private List<GridElement>[] _cachedElements;
    public Transform cachedElementParent;

    private void Awake()
    {
        // One pool list per GridTypes value; GetPooledPrefab depends on Awake having run.
        _cachedElements = new List<GridElement>[(int) GridTypes.SIZE];
        for (int i = 0; i < _cachedElements.Length; ++i)
        {
            _cachedElements[i] = new List<GridElement>();
        }
    }

    public GridTypes GetType(Color color)
    {
        // Entries are checked in order, so when two palette colors are both close enough the lower
        // index wins.
        GridTypes type = GridTypes.Default;
        for (int i = 0; i < typesToColor.Length; ++i)
        {
            if (IsColor(typesToColor[i], color, colorSlop))
            {
                type = (GridTypes) i;
                break;
            }
        }
        return type;
    }

    public Color GetColor(GridTypes type)
    {
        // An out-of-range type gives white here; GetPrefab and GetSprite give null in the same
        // case.
        Color col = Color.white;
        int index = (int) type;
        if (index >= 0 && index < typesToColor.Length)
        {
            col = typesToColor[index];
        }
        return col;
    }

    public GridElement GetPrefab(GridTypes type)
    {
        GridElement element = null;
        int index = (int) type;
        if (index >= 0 && index < typesToElement.Length)
        {
            element = typesToElement[index];
        }
        return element;
    }

    public GridElement GetPooledPrefab(GridTypes type)
    {
        GridElement prefab = GetPrefab(type);
        GridElement inst = null;
        if (prefab != null)
        {
            inst = UtilsGameObjects.GetPoolableObject(ref _cachedElements[(int)type], prefab, cachedElementParent);
        }

        return inst;
    }

    public Sprite GetSprite(GridTypes type)
    {
        Sprite typeSprite = null;
        int index = (int) type;
        if (index >= 0 && index < typesToSprite.Length)
        {
            typeSprite = typesToSprite[index];
        }
        return typeSprite;
    }
    
    /// <summary>
    /// Sums the absolute channel differences on a 0-255 scale and ignores alpha. Example: a
    /// difference of 3/255 in each channel sums to 9, which matches under the default slop of 10.
    /// </summary>
    private bool IsColor(Color a, Color b, float slop)
    {
        bool isColor = false;
        
        float rSlop = Mathf.Abs(a.r - b.r) * 255f;
        float gSlop = Mathf.Abs(a.g - b.g) * 255f;
        float bSlop = Mathf.Abs(a.b - b.b) * 255f;

        if (rSlop + gSlop + bSlop <= slop)
        {
            isColor = true;
        }
        
        return isColor;
    }
}
