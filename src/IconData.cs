using UnityEngine;

/// <summary>
/// Data for icons used in the game.
/// </summary>
[CreateAssetMenu(fileName = "Data", menuName = "Faraway/Icon Data", order = 1)]
public class IconData : ScriptableObject
{
    #region Class Properties

    /// <summary>
    /// The icon sprites.
    /// </summary>
    public Sprite[] icons => _icons;

    /// <summary>
    /// The colors available for the icons.
    /// </summary>
    public ColorData[] colors => _colors;

    #endregion

    #region Class Fields

    [SerializeField]
    private Sprite[] _icons;

    [SerializeField]
    private ColorData[] _colors;

    #endregion

    #region Public Functions

    /// <summary>
    /// Wraps a string in TMP Color tags associated with the specific color index given.
    /// </summary>
    /// <param name="input">The text to wrap in color.</param>
    /// <param name="colorIndex">Index of the color.</param>
    /// <param name="isLightened">Whether or not the color is lightened.</param>
    /// <returns>The text wrapped in Color TMP tags.</returns>
    public string Colorize(string input, int colorIndex, bool isLightened = false)
    {
        string result = input;

        // Out-of-range indexes, negative ones included, return the input untouched with no tag, so
        // callers never get an exception for a bad palette index.
        if (colorIndex >= 0 && colorIndex < colors.Length)
        {
            Color color = colors[colorIndex].color;

            if (isLightened)
            {
                // Moves a third of the way toward white on each channel; for example, a red
                // channel of 0.4 becomes 0.4 + (1 - 0.4) * 0.33 ≈ 0.6.
                color = Color.Lerp(color, Color.white, 0.33f);
            }

            // The hex string follows '#' directly, so it must be in a form TextMeshPro accepts as
            // a color tag value.
            result = $"<color=#{UtilsMath.ColorToHex(color)}>{input}</color>";
        }

        return result;
    }

    #endregion

    #region Class Definitions

    /// <summary>
    /// Data for the color portion of the IconData.
    /// </summary>
    [System.Serializable]
    public class ColorData
    {
        #region Class Properties

        /// <summary>
        /// The color.
        /// </summary>
        public Color color => _color;

        /// <summary>
        /// Whether or not the text color should be dark when the color is in use.
        /// </summary>
        public bool isDarkText => _isDarkText;

        #endregion

        #region Class Fields

        [SerializeField]
        private Color _color = Color.white;

        [SerializeField]
        private bool _isDarkText;

        #endregion
    }

    #endregion
}
