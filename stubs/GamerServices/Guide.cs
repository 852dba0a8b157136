// Stands in for XNA 4.0's Microsoft.Xna.Framework.GamerServices.Guide (the Xbox Guide overlay,
// marketplace, sign-in and messages), which MonoGame does not have. There is no overlay, no store,
// no sign-in and no message service here, so the game always runs as a trial.
using System;
using System.Collections.Generic;

namespace Microsoft.Xna.Framework.GamerServices
{
    #region MessageBoxIcon
    /// <summary>
    /// The icon of a message box.
    /// </summary>
    public enum MessageBoxIcon
    {
        Error
    }
    #endregion

    #region Guide
    /// <summary>
    /// The game's purchase check and the Guide's dialogs.
    /// </summary>
    public static class Guide
    {
        #region Properties
        /// <summary>
        /// Makes IsTrialMode answer true. Only a test may set it false.
        /// </summary>
        public static bool SimulateTrialMode { get; set; } = true;

        /// <summary>
        /// Whether the game is unpaid. Nothing can be bought here, so this follows SimulateTrialMode.
        /// </summary>
        public static bool IsTrialMode { get { return SimulateTrialMode; } }

        /// <summary>
        /// Whether the Guide overlay is showing; there is no overlay here.
        /// </summary>
        public static bool IsVisible { get { return false; } }
        #endregion

        #region Methods
        /// <summary>
        /// Would open the store; there is none, so nothing is bought and the game stays a trial.
        /// </summary>
        public static void ShowMarketplace(PlayerIndex player)
        {
        }

        /// <summary>
        /// Would open the sign-in panes; nobody signs in here.
        /// </summary>
        public static void ShowSignIn(int paneCount, bool onlineOnly)
        {
        }

        /// <summary>
        /// Would open a message to the recipients; there is no message service here.
        /// </summary>
        public static void ShowComposeMessage(PlayerIndex player, string text, IEnumerable<Gamer> recipients)
        {
        }

        /// <summary>
        /// Writes the title and text to standard error in place of a message box.
        /// </summary>
        public static void BeginShowMessageBox(string title, string text, IEnumerable<string> buttons, int focusButton, MessageBoxIcon icon, AsyncCallback callback, object state)
        {
            Console.Error.WriteLine(title);
            Console.Error.WriteLine(text);
        }
        #endregion
    }
    #endregion
}
