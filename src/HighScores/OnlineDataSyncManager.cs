namespace LorreNor.KingSwing.HighScores
{
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.GamerServices;
    using Microsoft.Xna.Framework.Net;

    #region OnlineDataSyncManager
    /// <summary>
    /// Runs sync rounds: the target's online records are exchanged with every other console found
    /// on the network, one console per frame, and the round ends with the target's
    /// endSynchronization.
    /// </summary>
    public class OnlineDataSyncManager : GameComponent
    {
        #region Fields
        private int mMaxGamers;
        private IOnlineSyncTarget mTarget;
        private AvailableNetworkSessionCollection mSessions;
        private int mSessionIndex;

        private PacketWriter mWriter = new PacketWriter();
        private PacketReader mReader = new PacketReader();
        #endregion

        #region Constructor
        /// <param name="maxGamers">How many local gamers take part in a round.</param>
        public OnlineDataSyncManager(int maxGamers, Game game)
            : base(game)
        {
            mMaxGamers = maxGamers;
        }
        #endregion

        #region Methods
        /// <summary>
        /// Starts a round for the signed-in gamer unless one is running; the consoles are looked
        /// for at once and synchronized from the next Update on.
        /// </summary>
        public void start(SignedInGamer gamer, IOnlineSyncTarget target)
        {
            if (mTarget != null)
            {
                return;
            }

            mTarget = target;
            mTarget.startSynchronization();
            // The search takes its local gamers from the gamers signed in, this one among them.
            mSessions = NetworkSession.Find(NetworkSessionType.PlayerMatch, mMaxGamers, null);
            mSessionIndex = 0;
        }

        /// <summary>
        /// Ends any running round, then calls the callback when there is one.
        /// </summary>
        /// <param name="endRound">Whether a running round still ends with endSynchronization;
        /// otherwise it is dropped.</param>
        public void stop(AfterStopDelegate callback, bool endRound)
        {
            if ((mTarget != null) && endRound)
            {
                mTarget.endSynchronization();
            }
            mTarget = null;

            if (callback != null)
            {
                callback();
            }
        }

        public override void Update(GameTime gameTime)
        {
            if (mTarget == null)
            {
                return;
            }

            if (mSessionIndex < mSessions.Count)
            {
                Synchronize(mSessions[mSessionIndex++]);
            }
            else
            {
                stop(null, true);
            }
        }

        /// <summary>
        /// Joins the console's session, sends it every online record and merges the records it
        /// sent.
        /// </summary>
        private void Synchronize(AvailableNetworkSession availableSession)
        {
            using (NetworkSession session = NetworkSession.Join(availableSession))
            {
                LocalNetworkGamer gamer = session.LocalGamers[0];
                mTarget.prepareForSending();
                while (mTarget.writeTransferRecord(mWriter))
                {
                    gamer.SendData(mWriter, SendDataOptions.ReliableInOrder);
                }

                session.Update();
                NetworkGamer sender;
                while (gamer.IsDataAvailable)
                {
                    gamer.ReceiveData(mReader, out sender);
                    mTarget.readTransferRecord(mReader);
                }
            }
        }
        #endregion
    }
    #endregion
}
