using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Net;
using LorreNor.KingSwing.HighScores;
using Xunit;

namespace LorreNor.KingSwing.Tests
{
    /// <summary>
    /// Jobs 13 and 14: the score tables on the save device (Highscores.txt under XDG_CONFIG_HOME)
    /// and their sharing, through HighscoreManager as KingSwing makes it, TopScoreListContainer and
    /// OnlineDataSyncManager. Managers a test makes are taken out of the game's components again.
    /// </summary>
    public class HighScoreTests : IDisposable
    {
        #region Fields

        private readonly List<IGameComponent> mAdded = new List<IGameComponent>();
        private KingSwing mGame;

        #endregion

        #region Tests

        [Fact]
        public void GameOverScoreIsSavedAndReadBackByTheNextStart()
        {
            GameHarness.PassTitle();
            HighscoreManager scores = KingSwing.ScoreManager;
            int score = GameHarness.OnGame(() =>
            {
                TopScoreEntry top = scores.GetScores(HighscoreTable.TimeAttack, HighscoreTableFilter.Local, 1, 0).Entries[0];
                return (top == null ? 0 : top.Score) + 100;
            });

            // What GameplayManager.SaveScores does at game over.
            GameHarness.OnGame(() => scores.AddHighscore(HighscoreTable.TimeAttack, score));

            TopScoreEntry first = GameHarness.OnGame(() => scores.GetScores(HighscoreTable.TimeAttack, HighscoreTableFilter.Local, 10, 0).Entries[0]);
            Assert.Equal(("Player", score), (first.Gamertag, first.Score));
            Assert.True(File.Exists(GameHarness.ScoreFile));

            // The next start: a new manager chooses the device and loads the file, as the title does.
            HighscoreManager next = NewManager(true);
            Assert.Equal(score, GameHarness.OnGame(() => next.GetScores(HighscoreTable.TimeAttack, HighscoreTableFilter.Local, 10, 0).Entries[0].Score));
            Assert.Equal(GameHarness.OnGame(() => scores.GetCount(HighscoreTable.TimeAttack, HighscoreTableFilter.Local)),
                GameHarness.OnGame(() => next.GetCount(HighscoreTable.TimeAttack, HighscoreTableFilter.Local)));
        }

        [Fact]
        public void BrokenFileGivesFreshTables()
        {
            GameHarness.PassTitle();
            GameHarness.OnGame(() => KingSwing.ScoreManager.SaveHighscores());
            try
            {
                // Cut short by one byte, as a write broken off would leave it.
                byte[] saved = File.ReadAllBytes(GameHarness.ScoreFile);
                File.WriteAllBytes(GameHarness.ScoreFile, saved.Take(saved.Length - 1).ToArray());

                HighscoreManager next = NewManager(true);
                foreach (HighscoreTable table in new[] { HighscoreTable.Endless, HighscoreTable.TimeAttack, HighscoreTable.Ropes })
                {
                    Assert.Equal(0, GameHarness.OnGame(() => next.GetCount(table, HighscoreTableFilter.Local)));
                    Assert.Equal(0, GameHarness.OnGame(() => next.GetCount(table, HighscoreTableFilter.Global)));
                }
            }
            finally
            {
                GameHarness.OnGame(() => KingSwing.ScoreManager.SaveHighscores());
            }
        }

        [Fact]
        public void PagesKeepTheOrderAndSizeAndTheGamerPageHoldsTheGamertag()
        {
            HighscoreManager manager = NewManager(false);
            GameHarness.OnGame(() =>
            {
                manager.mScores = new TopScoreListContainer(manager, 6, 24);
                // 1 to 25 in shuffled order, then 25 again.
                for (int i = 0; i < 25; i++)
                    manager.AddHighscore(HighscoreTable.Endless, i * 7 % 25 + 1);
                manager.AddHighscore(HighscoreTable.Endless, 25);
            });

            // Kept to 24, highest first, the repeat not added; with nobody signed in, local only.
            Assert.Equal(24, GameHarness.OnGame(() => manager.GetCount(HighscoreTable.Endless, HighscoreTableFilter.Local)));
            Assert.Equal(0, GameHarness.OnGame(() => manager.GetCount(HighscoreTable.Endless, HighscoreTableFilter.Global)));
            Assert.Equal(25, GameHarness.OnGame(() => manager.GetScores(HighscoreTable.Endless, HighscoreTableFilter.Local, 10, 0).Entries[0].Score));
            TopScorePage last = GameHarness.OnGame(() => manager.GetScores(HighscoreTable.Endless, HighscoreTableFilter.Local, 10, 2));
            Assert.Equal(2, last.Index);
            Assert.Equal(new int?[] { 5, 4, 3, 2, null, null, null, null, null, null }, last.Entries.Select(e => e == null ? (int?)null : e.Score));

            // MY SCORES jumps to the page of the gamer's first entry in the online list: row 13.
            SignedInGamer gamer = new SignedInGamer();
            typeof(Gamer).GetProperty("Gamertag").SetValue(gamer, "Me");
            TopScorePage mine = GameHarness.OnGame(() =>
            {
                for (int i = 0; i < 25; i++)
                    manager.mScores.addEntry(1, new TopScoreEntry(i == 13 || i == 21 ? "Me" : "Other", 100 - i), null);
                manager.mGamer = gamer;
                return manager.GetScores(HighscoreTable.Endless, HighscoreTableFilter.Gamer, 10, 0);
            });
            Assert.Equal(1, mine.Index);
            Assert.Equal(("Me", 87), (mine.Entries[3].Gamertag, mine.Entries[3].Score));
        }

        [Fact]
        public void RecordsWrittenByOneContainerAreMergedByAnotherOnce()
        {
            TopScoreListContainer sender = new TopScoreListContainer(null, 6, 1000);
            sender.addEntry(0, new TopScoreEntry("Local", 50), null);
            sender.addEntry(1, new TopScoreEntry("A", 30), null);
            sender.addEntry(1, new TopScoreEntry("B", 20), null);
            sender.addEntry(3, new TopScoreEntry("C", 10), null);
            TopScoreListContainer receiver = new TopScoreListContainer(null, 6, 1000);
            receiver.addEntry(1, new TopScoreEntry("B", 20), null);
            receiver.addEntry(1, new TopScoreEntry("D", 25), null);

            for (int round = 0; round < 2; round++)
            {
                PacketWriter writer = new PacketWriter();
                sender.prepareForSending();
                int sent = 0;
                while (sender.writeTransferRecord(writer))
                    sent++;
                Assert.Equal(3, sent);
                // A record for a list that does not exist is refused without spoiling the next.
                byte[] records = ((MemoryStream)writer.BaseStream).ToArray();
                PacketWriter bad = new PacketWriter();
                bad.Write(6);
                bad.Write("X");
                bad.Write(1);
                PacketReader reader = new PacketReader();
                reader.BaseStream.Write(((MemoryStream)bad.BaseStream).ToArray().Concat(records).ToArray());
                reader.BaseStream.Position = 0;

                Assert.False(receiver.readTransferRecord(reader));
                for (int i = 0; i < sent; i++)
                    Assert.True(receiver.readTransferRecord(reader));
            }

            TopScoreEntry[] online = new TopScoreEntry[4];
            receiver.fillPageFromFullList(1, 0, online);
            Assert.Equal(new[] { "A30", "D25", "B20" }, online.Take(3).Select(e => e.Gamertag + e.Score));
            Assert.Null(online[3]);
            Assert.Equal(1, receiver.getFullListSize(3));
            Assert.Equal(0, receiver.getFullListSize(0));
        }

        [Fact]
        public void SyncRoundEndsWithASaveAndExitsStopCallsBackAfterIt()
        {
            HighscoreManager manager = NewManager(true);
            try
            {
                // No console is found here, so a round started ends at the next Update, saving.
                File.Delete(GameHarness.ScoreFile);
                GameHarness.OnGame(() => manager.mSyncManager.start(null, manager.mScores));
                GameHarness.WaitFor(() => File.Exists(GameHarness.ScoreFile), "the round to end with a save");

                // EXIT: stop ends the running round, then calls back (the game's Exit).
                File.Delete(GameHarness.ScoreFile);
                bool savedBeforeCallback = GameHarness.OnGame(() =>
                {
                    bool saved = false;
                    manager.mSyncManager.start(null, manager.mScores);
                    manager.mSyncManager.stop(() => saved = File.Exists(GameHarness.ScoreFile), true);
                    return saved;
                });
                Assert.True(savedBeforeCallback);
            }
            finally
            {
                GameHarness.OnGame(() => KingSwing.ScoreManager.SaveHighscores());
            }
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Makes a HighscoreManager with the running game, on the game thread; with load, it chooses
        /// the save device and loads the file, as the title screen does with the game's own.
        /// </summary>
        private HighscoreManager NewManager(bool load)
        {
            mGame = GameHarness.PassTitle();
            HighscoreManager manager = GameHarness.OnGame(() =>
            {
                List<IGameComponent> before = mGame.Components.ToList();
                HighscoreManager made = new HighscoreManager(mGame);
                mAdded.AddRange(mGame.Components.Except(before));
                if (load)
                    made.Initialize(PlayerIndex.One);
                return made;
            });
            if (load)
                GameHarness.WaitFor(() => manager.mScores != null, "the scores to load");
            return manager;
        }

        public void Dispose()
        {
            if (mAdded.Count > 0)
                GameHarness.OnGame(() => mAdded.ForEach(c => mGame.Components.Remove(c)));
        }

        #endregion
    }
}
