using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using LorreNor.KingSwing.Net;

namespace LorreNor.KingSwing.Net
{
    /// <summary>Initializes and updates the gamer services dispatcher.</summary>
    public static class NetworkManager
    {
        #region Properties

        /// <summary>
        /// Gets whether NetworkManager has been initialized.
        /// </summary>
        public static bool IsInitialized { get; private set; }

        #endregion

        #region Public Methods

        /// <summary>Initializes the gamer services for the given game.</summary>
        /// <remarks>This method makes a call to GamerServicesDispatcher.Initialize(IServiceProvider).</remarks>
        /// <param name="host"> This is usually the Game instance that creates it.</param>
        /// <exception cref="InvalidOperationException">
        /// Thrown when Initialize() is called more than once.
        /// </exception>
        public static void Initialize(Game host)
        {
            // Only allow initialization once.
            if (IsInitialized)
            {
                // A second call throws rather than hooking the update event and setting up the
                // dispatcher twice.
                throw new InvalidOperationException("NetworkManager is already initialized");
            }

            // Attach the window handle.
            GamerServicesDispatcher.WindowHandle = host.Window.Handle;
            // Subscribed before Initialize so an update signalled during setup still closes the
            // game.
            GamerServicesDispatcher.InstallingTitleUpdate +=
                delegate(object sender, System.EventArgs args)
                {
                    // A title update is being installed, so the game has to exit.
                    host.Exit();
                };
            // Needs the window handle set first; the flag is raised only after this call returns
            // without throwing.
            GamerServicesDispatcher.Initialize(host.Services);
            IsInitialized = true;
        }

        /// <summary>Updates the gamer services dispatcher once initialized.</summary>
        public static void Update()
        {
            // Calls made before Initialize are ignored, so Update is harmless early in startup.
            if (IsInitialized)
            {
                // Here we manually updates the gamer services dispatcher.
                GamerServicesDispatcher.Update();
            }
        }

        #endregion
    }
}
