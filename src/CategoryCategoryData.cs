/// <summary>
/// Holds one category as an id and a name, decoded from a service text such as "3|Animals".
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

    public static CategoryCategoryData DecodeCategory(string val)
    {
        CategoryCategoryData toRet = null;

        string[] valArray = val.Split(LocalGameConstants.DelimiterWord);
        // Any other part count yields null; an id that is not an integer makes int.Parse throw.
        if (valArray.Length == 2)
        {
            string id = valArray[0];
            string category = valArray[1];
            toRet = new CategoryCategoryData(int.Parse(id), category);
        }

        return toRet;
    }
}
