/// <summary>
/// Card with an id, word and clue list. DecodeCard needs exactly three parts split on the word
/// delimiter, id, word and clues split on the clue delimiter; other counts return null, and a
/// non-numeric id makes int.Parse throw.
/// </summary>
public class VerbotenCardData
{
    public int id;
    public string word;
    public string[] clues;

    public VerbotenCardData(int id, string word, string[] clues)
    {
        this.id = id;
        this.word = word;
        this.clues = clues;
    }

    public static VerbotenCardData DecodeCard(string val)
    {
        VerbotenCardData toRet = null;

        string[] valArray = val.Split(LocalGameConstants.DelimiterWord);
        if (valArray.Length == 3)
        {
            string id = valArray[0];
            string word = valArray[1];
            string[] clues = valArray[2].Split(LocalGameConstants.DelimiterClue);

            toRet = new VerbotenCardData(int.Parse(id), word, clues);
        }

        return toRet;
    }
}
