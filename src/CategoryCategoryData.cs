/// <summary>
/// One category card from the card service: its id and its text.
/// </summary>
public class CategoryCategoryData
{
    public int id;
    public string category;

    public CategoryCategoryData(int id, string category)
    {
        this.id = id;
        this.category = category;
    }

    /// <summary>
    /// Reads "id|category". Returns null for any other part count or an id that is not a number,
    /// so an empty or broken slot is skipped.
    /// </summary>
    public static CategoryCategoryData DecodeCategory(string val)
    {
        CategoryCategoryData toRet = null;

        if (val != null)
        {
            string[] valArray = val.Split(LocalGameConstants.DelimiterWord);
            int id;
            if (valArray.Length == 2 && int.TryParse(valArray[0], out id))
            {
                toRet = new CategoryCategoryData(id, valArray[1]);
            }
        }

        return toRet;
    }
}
