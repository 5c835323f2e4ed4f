/*
 * Holds a square grid of on and off cells and converts it to and from a run-length string. The
 * string is the size, then counts of cells in row-major order that alternate off, on, off, and so
 * on, each followed by the clue delimiter.
 */
using System.Text;
using UnityEngine;

public class SketchData
{
    public int size = 16;
    public bool[,] vals;

    public void Decode(string code)
    {
        string[] codeParts = code.Split(LocalGameConstants.DelimiterClue);
        if (codeParts.Length > 0)
        {
            if (int.TryParse(codeParts[0], out size))
            {
                // Runs always start with off. A part that does not parse still flips the fill
                // state, and any cells after the last run are reset to off.
                vals = new bool[size, size];

                bool isFilled = false;
                int totalCount = 0;

                for (int codePartIndex = 1; codePartIndex < codeParts.Length; codePartIndex++)
                {

                    int count = -1;

                    if (int.TryParse(codeParts[codePartIndex], out count))
                    {
                        for (int i = 0; i < count; i++)
                        {
                            Vector2Int pos = IndexToVector(totalCount + i);
                            vals[pos.x, pos.y] = isFilled;
                        }
                        totalCount += count;
                    }
                    isFilled = !isFilled;
                }

                for (int i = totalCount; i < size * size; i++)
                {
                    Vector2Int pos = IndexToVector(i);
                    vals[pos.x, pos.y] = false;
                }
            }
        }
    }

    public string Encode()
    {
        StringBuilder builder = new StringBuilder(100);

        builder.Append(size);
        builder.Append(LocalGameConstants.DelimiterClue);

        // A grid whose first cell is on encodes a leading count of 0. Example: size 2 with only
        // cell (1,0) on encodes as 2, 1, 1, 2.
        bool isFilled = false;
        int count = 0;

        for (int y = 0; y < size; y++)
        {
            for (int x = 0; x < size; x++)
            {
                if (vals[x, y] == isFilled)
                {
                    count++;
                }
                else
                {
                    builder.Append(count);
                    builder.Append(LocalGameConstants.DelimiterClue);
                    count = 1;
                    isFilled = !isFilled;
                }
            }
        }

        builder.Append(count);
        builder.Append(LocalGameConstants.DelimiterClue);

        return builder.ToString();
    }

    /// <summary>
    /// Index 5 in a size 4 grid gives x 1, y 1.
    /// </summary>
    private Vector2Int IndexToVector(int index)
    {
        int newX = index % size;
        int newY = index / size;

        return new Vector2Int(newX, newY);
    }

    public int VectorToIndex(int x, int y)
    {
        return (y * size) + x;
    }
}
