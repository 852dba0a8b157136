namespace LorreNor.KingSwing.HighScores
{
    using System.Collections.Generic;
    using System.IO;
    using Microsoft.Xna.Framework.Net;

    #region TopScoreListContainer
    /// <summary>
    /// Holds the high-score lists, each sorted by descending score and kept to a maximum size, and
    /// carries the online lists to and from other consoles.
    /// </summary>
    public class TopScoreListContainer : IOnlineSyncTarget
    {
        #region Fields
        private HighscoreManager mOwner;
        private List<TopScoreEntry>[] mLists;
        private int mListMaxSize;

        // The next record to send: online lists sit at the odd indices.
        private int mTransferListIndex;
        private int mTransferEntryIndex;
        #endregion

        #region Constructors
        /// <summary>
        /// Makes listCount empty lists of at most listMaxSize entries.
        /// </summary>
        public TopScoreListContainer(HighscoreManager owner, int listCount, int listMaxSize)
        {
            mOwner = owner;
            mListMaxSize = listMaxSize;
            mLists = new List<TopScoreEntry>[listCount];
            for (int i = 0; i < listCount; i++)
            {
                mLists[i] = new List<TopScoreEntry>();
            }
        }

        /// <summary>
        /// Reads the lists as save wrote them.
        /// </summary>
        public TopScoreListContainer(HighscoreManager owner, BinaryReader reader)
            : this(owner, reader.ReadInt32(), reader.ReadInt32())
        {
            foreach (List<TopScoreEntry> list in mLists)
            {
                int count = reader.ReadInt32();
                for (int i = 0; i < count; i++)
                {
                    list.Add(new TopScoreEntry(reader.ReadString(), reader.ReadInt32()));
                }
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Writes the list count, the maximum size and then each list's entries.
        /// </summary>
        public void save(BinaryWriter writer)
        {
            writer.Write(mLists.Length);
            writer.Write(mListMaxSize);
            foreach (List<TopScoreEntry> list in mLists)
            {
                writer.Write(list.Count);
                foreach (TopScoreEntry entry in list)
                {
                    writer.Write(entry.Gamertag);
                    writer.Write(entry.Score);
                }
            }
        }

        /// <summary>
        /// Inserts the entry after every entry with a score as high or higher, unless the list
        /// already holds the same gamertag and score, and drops whatever falls past the maximum
        /// size.
        /// </summary>
        /// <param name="syncManager">The manager that shares the lists; records are sent from the
        /// lists themselves, so nothing is handed to it here.</param>
        public void addEntry(int listIndex, TopScoreEntry entry, OnlineDataSyncManager syncManager)
        {
            List<TopScoreEntry> list = mLists[listIndex];
            int index = 0;
            for (int i = 0; i < list.Count; i++)
            {
                if ((list[i].Gamertag == entry.Gamertag) && (list[i].Score == entry.Score))
                {
                    return;
                }
                if (list[i].Score >= entry.Score)
                {
                    index = i + 1;
                }
            }

            list.Insert(index, entry);
            if (list.Count > mListMaxSize)
            {
                list.RemoveRange(mListMaxSize, list.Count - mListMaxSize);
            }
        }

        public int getFullListSize(int listIndex)
        {
            return mLists[listIndex].Count;
        }

        /// <summary>
        /// Fills the page with the entries from pageIndex * page.Length on; slots past the end of
        /// the list are null.
        /// </summary>
        public void fillPageFromFullList(int listIndex, int pageIndex, TopScoreEntry[] page)
        {
            List<TopScoreEntry> list = mLists[listIndex];
            for (int i = 0; i < page.Length; i++)
            {
                int index = pageIndex * page.Length + i;
                page[i] = index < list.Count ? list[index] : null;
            }
        }

        /// <summary>
        /// Fills the page that holds the gamertag's first entry, or the first page when the
        /// gamertag is not in the list.
        /// </summary>
        /// <returns>The index of the page filled.</returns>
        public int fillPageThatContainsGamertagFromFullList(int listIndex, TopScoreEntry[] page, string gamertag)
        {
            int index = mLists[listIndex].FindIndex(entry => entry.Gamertag == gamertag);
            int pageIndex = index < 0 ? 0 : index / page.Length;
            fillPageFromFullList(listIndex, pageIndex, page);
            return pageIndex;
        }
        #endregion

        #region IOnlineSyncTarget
        public void startSynchronization()
        {
            // Nothing needs setting up: received records are merged as they arrive.
        }

        /// <summary>
        /// Saves the merged lists through the owner.
        /// </summary>
        public void endSynchronization()
        {
            mOwner.SaveHighscores();
        }

        /// <summary>
        /// Starts over at the first record of the first online list.
        /// </summary>
        public void prepareForSending()
        {
            mTransferListIndex = 1;
            mTransferEntryIndex = 0;
        }

        /// <summary>
        /// Writes the next online record as list index, gamertag and score.
        /// </summary>
        public bool writeTransferRecord(PacketWriter writer)
        {
            while ((mTransferListIndex < mLists.Length) && (mTransferEntryIndex >= mLists[mTransferListIndex].Count))
            {
                mTransferListIndex += 2;
                mTransferEntryIndex = 0;
            }
            if (mTransferListIndex >= mLists.Length)
            {
                return false;
            }

            TopScoreEntry entry = mLists[mTransferListIndex][mTransferEntryIndex++];
            writer.Write(mTransferListIndex);
            writer.Write(entry.Gamertag);
            writer.Write(entry.Score);
            return true;
        }

        /// <summary>
        /// Reads one record as writeTransferRecord wrote it and adds it to its list.
        /// </summary>
        public bool readTransferRecord(PacketReader reader)
        {
            int listIndex = reader.ReadInt32();
            TopScoreEntry entry = new TopScoreEntry(reader.ReadString(), reader.ReadInt32());
            if ((listIndex < 0) || (listIndex >= mLists.Length))
            {
                return false;
            }

            addEntry(listIndex, entry, null);
            return true;
        }
        #endregion
    }
    #endregion
}
