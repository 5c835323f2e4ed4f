/// <summary>
/// Word card with an id. DecodeCard needs exactly two parts split on the word delimiter, id then
/// word, and otherwise returns null.
/// </summary>
public class WordData
{
    public int id;
    public string word;

    public WordData(int id, string word)
    {
        this.id = id;
        this.word = word;
    }

    public static WordData DecodeCard(string val)
    {
        WordData toRet = null;

        string[] valArray = val.Split(LocalGameConstants.DelimiterWord);
        if (valArray.Length == 2)
        {
            string id = valArray[0];
            string word = valArray[1];
            toRet = new WordData(int.Parse(id), word);
        }

        return toRet;
    }
}
