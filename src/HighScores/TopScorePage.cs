/*
 * Pairs an array of top score entries with an index; the constructor sets both, and their setters
 * are private.
 */
namespace LorreNor.KingSwing.HighScores
{
    /// <summary>
	/// Summary description for TopScorePage.
	/// </summary>
	public class TopScorePage
	{
		public TopScorePage(TopScoreEntry[] entries, int index)
		{
			Entries = entries;
			Index = index;
		}

        public TopScoreEntry[] Entries { get; private set; }
		public int Index { get; private set; }
    }
}
