/*
 * Keeps the local and online high score lists, loading and saving them through an EasyStorage
 * shared save device and sharing them through an online sync component. Initialize stores the
 * player and prompts for a device. On selection the scores load asynchronously, and the
 * load-complete handler starts sharing when allowed, then raises the static LoadCompleted event.
 * The mScores container is shared by the page queries, AddHighscore, saving and the sync manager,
 * so it must exist before any of them run. Both components are added to the game's component list,
 * so the framework updates them.
 */
namespace LorreNor.KingSwing.HighScores
{
    using System;
    using System.IO;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.GamerServices;
    using EasyStorage;

    #region HighscoreManager
    public class HighscoreManager
    {
        #region Fields
        public OnlineDataSyncManager mSyncManager;
        public TopScoreListContainer mScores;

        public Microsoft.Xna.Framework.GamerServices.SignedInGamer mGamer;
        private EasyStorage.SharedSaveDevice mSaveDevice;
        private Microsoft.Xna.Framework.Game mGame;
        private PlayerIndex? mPlayerIndex;

        /// <summary>
        /// Static backing delegate for LoadCompleted, so subscribers need no instance. It is raised
        /// with a null sender.
        /// </summary>
        private static System.EventHandler LoadCompletedEvent;
        #endregion

        #region Constructor
        public HighscoreManager(Microsoft.Xna.Framework.Game game)
        {
            mGame = game;
            // The sign-out handler and all save device handlers are wired here, before any prompt,
            // so selection, cancellation and disconnection are handled from the first prompt on.
            Microsoft.Xna.Framework.GamerServices.SignedInGamer.SignedOut += new System.EventHandler<Microsoft.Xna.Framework.GamerServices.SignedOutEventArgs>(this.SignedOut);
            mSyncManager = new OnlineDataSyncManager(1, game);
            mSaveDevice = new EasyStorage.SharedSaveDevice();
            game.Components.Add(mSyncManager);
            game.Components.Add(mSaveDevice);
            mSaveDevice.LoadCompleted += new EasyStorage.LoadCompletedEventHandler(this.SaveDevice_LoadCompleted);
            mSaveDevice.DeviceSelected += new System.EventHandler<System.EventArgs>(this.SaveDevice_DeviceSelected);
            mSaveDevice.DeviceSelectorCanceled += new System.EventHandler<EasyStorage.SaveDeviceEventArgs>(this.SaveDevice_DeviceSelectorCancelled);
            mSaveDevice.DeviceDisconnected += new System.EventHandler<EasyStorage.SaveDeviceEventArgs>(this.SaveDevice_DeviceDisconnected);

        }
        #endregion

        #region Events
        public static event System.EventHandler LoadCompleted
        {
            add { LoadCompletedEvent += value; }
            remove { LoadCompletedEvent -= value; }
        }
        #endregion

        #region Methods
        public void Initialize(PlayerIndex? playerIndex)
        {
            mPlayerIndex = playerIndex;
            mSaveDevice.PromptForDevice();
        }
        public void StartSharing(PlayerIndex? playerIndex)
        {
            mPlayerIndex = playerIndex;
            // A null index leaves no gamer. Start then does nothing, and new scores are filed
            // under the name Player.
            this.mGamer = mPlayerIndex != null ? Gamer.SignedInGamers[(PlayerIndex)mPlayerIndex] : null;
            this.Start();
        }
        public TopScorePage GetScores(HighscoreTable table, HighscoreTableFilter filter, int pageSize, int pageIndex)
        {
            TopScoreEntry[] entries = new TopScoreEntry[pageSize];
            // Each table takes two list slots: the local list at the table value and the online
            // list at the next slot. Any filter but Local uses the second slot.
            int index = (int)table;
            if (filter != HighscoreTableFilter.Local)
            {
                index++;
            }

            // With the Gamer filter and a signed-in gamer, the page that holds that gamertag is
            // filled and its index replaces the requested one. Without a gamer it falls back to
            // the requested page of the online list.
            if ((filter == HighscoreTableFilter.Gamer) && (mGamer != null))
            {
                pageIndex = mScores.fillPageThatContainsGamertagFromFullList(index, entries, mGamer.Gamertag);
            }
            else
            {
                mScores.fillPageFromFullList(index, pageIndex, entries);
            }

            return new TopScorePage(entries, pageIndex);
        }
        public int GetCount(HighscoreTable table, HighscoreTableFilter filter)
        {

            int index = (int)table;
            if (filter != HighscoreTableFilter.Local)
            {
                index++;
            }

            // Counts the same slot GetScores reads. For example, table value 2 with a non-Local
            // filter counts slot 3.
            return mScores.getFullListSize(index);
        }
        public void AddHighscore(HighscoreTable table, int score)
        {
            string gamerTag = mGamer != null ? mGamer.Gamertag : "Player";
            TopScoreEntry entry = new TopScoreEntry(gamerTag, score);
            int index = (int)table;

            mScores.addEntry(index, entry, mSyncManager);
            // The local list always takes the entry. The online list takes it only for a non-guest
            // gamer allowed online sessions. Both are saved right after.
            if ((mGamer != null) && (mGamer.Privileges.AllowOnlineSessions) && (!mGamer.IsGuest))
            {
                mScores.addEntry(index + 1, entry, mSyncManager);
            }

            this.SaveHighscores();
        }
        public void LoadHighscores()
        {
            // Does nothing until a device is chosen. The container is replaced inside the async
            // callback, so mScores keeps its old value until the load finishes.
            if (mSaveDevice.IsReady)
            {
                mSaveDevice.LoadAsync("King Swing", "Highscores.txt", stream =>
                {
                    using (BinaryReader reader = new BinaryReader(stream))
                    {
                        mScores = new TopScoreListContainer(this, reader);
                    }
                });
            }
        }
        public void SaveHighscores()
        {
            // Skips when no device is ready, so a score added before then stays only in memory
            // until a later save.
            if (mSaveDevice.IsReady)
            {
                mSaveDevice.SaveAsync("King Swing", "Highscores.txt", stream =>
                {
                    using (BinaryWriter writer = new BinaryWriter(stream))
                    {
                        mScores.save(writer);
                    }
                });
            }
        }
        public void ExitGame()
        {
            // Exit is passed as the stop callback, so the game closes after the sync manager has
            // stopped.
            mSyncManager.stop(new AfterStopDelegate(this.Exit), true);
        }
        private void Exit()
        {
            mGame.Exit();
        }
        private void Start()
        {
            // Sharing starts only outside trial mode, for a gamer signed in to Live with online
            // privileges. Otherwise the scores stay local.
            if ((!Guide.IsTrialMode) && (mGamer != null) && (mGamer.IsSignedInToLive) && (mGamer.Privileges.AllowOnlineSessions))
            {
                mSyncManager.start(mGamer, mScores);
            }
        }
        #endregion

        #region Event Handlers
        private void SaveDevice_LoadCompleted(object sender, EasyStorage.FileActionCompletedEventArgs e)
        {
            // A failed load gets a new container. On success mScores comes from the LoadHighscores
            // callback. Either way, sharing may start and listeners are told.
            if (e.Error != null)
            {
                mScores = new TopScoreListContainer(this, 6, 1000);
            }
            this.Start();
            if (LoadCompletedEvent != null)
            {
                LoadCompletedEvent(null, System.EventArgs.Empty);
            }
        }
        private void SaveDevice_DeviceSelected(object sender, System.EventArgs e)
        {
            // mGamer is set right after the async load starts, for Start to use in the
            // load-complete handler.
            this.LoadHighscores();
            mGamer = mPlayerIndex != null ? Gamer.SignedInGamers[(PlayerIndex)mPlayerIndex] : null;
        }
        private void SaveDevice_DeviceSelectorCancelled(object sender, EasyStorage.SaveDeviceEventArgs e)
        {
            // Cancelling is not accepted: the same player is prompted again and must pick a
            // device.
            e.PlayerToPrompt = mPlayerIndex;
            e.Response = SaveDeviceEventResponse.Force;
        }
        private void SaveDevice_DeviceDisconnected(object sender, EasyStorage.SaveDeviceEventArgs e)
        {
            // A removed device likewise forces a new prompt for the same player.
            e.PlayerToPrompt = mPlayerIndex;
            e.Response = SaveDeviceEventResponse.Force;
        }
        private void SignedOut(object sender, SignedOutEventArgs e)
        {
            // Sync stops when any gamer signs out, but mGamer is cleared only when that gamer is
            // the one who left.
            mSyncManager.stop(null, false);
            if (e.Gamer == mGamer)
            {
                mGamer = null;
            }
        }
        #endregion
    }
    #endregion
}
