// Stands in for XNA 4.0's Microsoft.Xna.Framework.Net sessions (NetworkSession and the gamers in
// one), which MonoGame does not have. There is no LIVE or system-link network here: looking for
// sessions finds none, so no session is ever joined and no data is ever sent or received.
using System;
using System.Collections.ObjectModel;

namespace Microsoft.Xna.Framework.Net
{
    #region NetworkSessionType
    /// <summary>
    /// The kind of session to look for.
    /// </summary>
    public enum NetworkSessionType
    {
        PlayerMatch
    }
    #endregion

    #region SendDataOptions
    /// <summary>
    /// How data is sent.
    /// </summary>
    public enum SendDataOptions
    {
        ReliableInOrder
    }
    #endregion

    #region NetworkSessionProperties
    /// <summary>
    /// What a session looked for must match.
    /// </summary>
    public class NetworkSessionProperties
    {
    }
    #endregion

    #region AvailableNetworkSession
    /// <summary>
    /// A session found on the network; none is found here.
    /// </summary>
    public class AvailableNetworkSession
    {
        private AvailableNetworkSession()
        {
        }
    }
    #endregion

    #region AvailableNetworkSessionCollection
    /// <summary>
    /// The sessions a search found.
    /// </summary>
    public class AvailableNetworkSessionCollection : ReadOnlyCollection<AvailableNetworkSession>
    {
        internal AvailableNetworkSessionCollection()
            : base(new AvailableNetworkSession[0])
        {
        }
    }
    #endregion

    #region NetworkGamer
    /// <summary>
    /// A gamer in a session.
    /// </summary>
    public class NetworkGamer
    {
    }
    #endregion

    #region LocalNetworkGamer
    /// <summary>
    /// A gamer on this machine in a session; there are none here.
    /// </summary>
    public class LocalNetworkGamer : NetworkGamer
    {
        public bool IsDataAvailable { get { return false; } }

        public void SendData(PacketWriter data, SendDataOptions options)
        {
        }

        public int ReceiveData(PacketReader data, out NetworkGamer sender)
        {
            sender = null;
            return 0;
        }
    }
    #endregion

    #region NetworkSession
    /// <summary>
    /// A session with other machines; none exists here.
    /// </summary>
    public class NetworkSession : IDisposable
    {
        #region Constructor
        private NetworkSession()
        {
        }
        #endregion

        #region Properties
        public LocalNetworkGamer[] LocalGamers { get; private set; }
        #endregion

        #region Methods
        /// <summary>
        /// Looks for sessions; there is no network here, so none is found.
        /// </summary>
        public static AvailableNetworkSessionCollection Find(NetworkSessionType sessionType, int maxLocalGamers, NetworkSessionProperties searchProperties)
        {
            return new AvailableNetworkSessionCollection();
        }

        /// <summary>
        /// Joins a found session; none is ever found here, so there is nothing to join.
        /// </summary>
        public static NetworkSession Join(AvailableNetworkSession availableSession)
        {
            throw new InvalidOperationException("There is no network to join a session on.");
        }

        public void Update()
        {
        }

        public void Dispose()
        {
        }
        #endregion
    }
    #endregion
}
