namespace LorreNor.KingSwing.HighScores
{
    #region TopScoreEntry
    /// <summary>
    /// One score in a high-score list and the gamertag that set it.
    /// </summary>
    public class TopScoreEntry
    {
        #region Constructor
        public TopScoreEntry(string gamertag, int score)
        {
            Gamertag = gamertag;
            Score = score;
        }
        #endregion

        #region Properties
        public string Gamertag { get; private set; }
        public int Score { get; private set; }
        #endregion
    }
    #endregion
}
