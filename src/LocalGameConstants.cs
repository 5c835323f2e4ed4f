using System.Text;

/// <summary>
/// The card service's address and form, the delimiters of the card texts it sends, and the clean-up
/// of text that players type.
/// </summary>
public static class LocalGameConstants
{
	private const string ServerUrlVariable = "CARD_SERVER_URL";
	private const string ServerUrlDefault = "http://127.0.0.1:5123";

	// Form keys of a post.
	public const string UrlGame = "game";
	public const string UrlIndex = "index";
	public const string UrlSeed = "seed";
	public const string UrlCount = "count";
	public const string UrlId = "id";
	public const string UrlFlag = "flag";

	// Values of the flag key: 1 flags a card, 2 reports an error in it.
	public const int UrlFlagFlag = 1;
	public const int UrlFlagError = 2;

	/// <summary>
	/// The whole body the service answers with when a post fails.
	/// </summary>
	public const string UrlError = "error";

	/// <summary>
	/// Splits a card into its parts: "id|word" or "id|word|clues".
	/// </summary>
	public const char DelimiterWord = '|';
	/// <summary>
	/// Splits a card's clues; sketches use it between their numbers too.
	/// </summary>
	public const char DelimiterClue = ',';

	#region Properties (Private)
	/// <summary>
	/// Read on every use, so a change of the environment variable takes effect on the next post.
	/// </summary>
	private static string ServerUrl
	{
		get
		{
			string retValue = System.Environment.GetEnvironmentVariable(ServerUrlVariable);
			if (retValue == null)
			{
				retValue = ServerUrlDefault;
			}
			return (retValue);
		}
	}
	#endregion

	#region Properties (Public)
	public static string UrlBase		{ get { return (ServerUrl + "/cards"); } }
	public static string UrlBaseFlag	{ get { return (ServerUrl + "/flag"); } }
	#endregion

	#region Functions (Public)
	/// <summary>
	/// Trims the text and turns every run of whitespace inside it into one space; letter case is
	/// kept. Returns null when no other character is left, so callers can reject the text.
	/// </summary>
	public static string NormalizeString(string text)
	{
		string retValue = null;
		if (text != null)
		{
			StringBuilder builder = new StringBuilder(text.Length);
			bool isPendingSpace = false;
			for (int i = 0; i < text.Length; i++)
			{
				char c = text[i];
				if (char.IsWhiteSpace(c))
				{
					isPendingSpace = builder.Length > 0;
				}
				else
				{
					if (isPendingSpace)
					{
						builder.Append(' ');
						isPendingSpace = false;
					}
					builder.Append(c);
				}
			}

			if (builder.Length > 0)
			{
				retValue = builder.ToString();
			}
		}
		return (retValue);
	}

	/// <summary>
	/// Whether the text starts with the character, in either letter case.
	/// </summary>
	public static bool IsFirstChar(string text, char character)
	{
		bool retValue = false;
		if (!string.IsNullOrEmpty(text))
		{
			retValue = char.ToLowerInvariant(text[0]) == char.ToLowerInvariant(character);
		}
		return (retValue);
	}
	#endregion
}
