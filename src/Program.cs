using System;
using Microsoft.Xna.Framework.GamerServices;

namespace LorreNor.KingSwing
{
    /// <summary>
    /// The entry point for the game.
    /// </summary>
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static void Main(string[] args)
        {
            // The game is disposed after the message box call returns, whether or not Run threw.
            using (LorreNor.KingSwing.KingSwing game = new LorreNor.KingSwing.KingSwing())
            {
                try
                {
                    game.Run();
                }
                catch (Exception e)
                {
                    string title = "Unexpected Error";
                    string message = e.Message + "\n" + e.StackTrace;

                    // The call only starts the message box; nothing waits for it to close before
                    // Main returns.
                    Guide.BeginShowMessageBox(title, message, new string[] { "OK" }, 0, MessageBoxIcon.Error, null, null);
                }
            }
        }
    }
}
