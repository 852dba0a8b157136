// Stands in for XNA 4.0's Microsoft.Xna.Framework.GamerServices gamers (Gamer, SignedInGamer and
// their privileges), which MonoGame does not have. Nobody signs in here: every player index has no
// signed-in gamer, and nobody signs out.
using System;
using System.Collections.Generic;

namespace Microsoft.Xna.Framework.GamerServices
{
    #region GamerPrivilegeSetting
    /// <summary>
    /// Who a gamer may use a feature with.
    /// </summary>
    public enum GamerPrivilegeSetting
    {
        Blocked
    }
    #endregion

    #region GamerPrivileges
    /// <summary>
    /// What a signed-in gamer may do.
    /// </summary>
    public class GamerPrivileges
    {
        public bool AllowPurchaseContent { get; private set; }
        public bool AllowOnlineSessions { get; private set; }
        public GamerPrivilegeSetting AllowCommunication { get; private set; }
    }
    #endregion

    #region Gamer
    /// <summary>
    /// A gamer, with the gamers signed in on this machine.
    /// </summary>
    public abstract class Gamer
    {
        #region Fields
        private static readonly SignedInGamerCollection sSignedInGamers = new SignedInGamerCollection();
        #endregion

        #region Properties
        public static SignedInGamerCollection SignedInGamers { get { return sSignedInGamers; } }

        public string Gamertag { get; protected set; }
        #endregion
    }
    #endregion

    #region SignedInGamer
    /// <summary>
    /// A gamer signed in on this machine; there are none here.
    /// </summary>
    public class SignedInGamer : Gamer
    {
        #region Properties
        public GamerPrivileges Privileges { get; private set; }
        public bool IsGuest { get; private set; }
        public bool IsSignedInToLive { get; private set; }
        public PlayerIndex PlayerIndex { get; private set; }
        #endregion

        #region Events
        /// <summary>
        /// Raised when a gamer signs out; nobody is signed in, so it is never raised.
        /// </summary>
        public static event EventHandler<SignedOutEventArgs> SignedOut
        {
            add { }
            remove { }
        }
        #endregion

        #region Methods
        /// <summary>
        /// The gamer's friends; there is no friends list here.
        /// </summary>
        public IEnumerable<Gamer> GetFriends()
        {
            return new Gamer[0];
        }
        #endregion
    }
    #endregion

    #region SignedInGamerCollection
    /// <summary>
    /// The signed-in gamers by player index.
    /// </summary>
    public class SignedInGamerCollection
    {
        /// <summary>
        /// Nobody signs in here, so every index gives null.
        /// </summary>
        public SignedInGamer this[PlayerIndex index] { get { return null; } }
    }
    #endregion

    #region SignedOutEventArgs
    /// <summary>
    /// The gamer who signed out.
    /// </summary>
    public class SignedOutEventArgs : EventArgs
    {
        public SignedInGamer Gamer { get; private set; }
    }
    #endregion
}
