// Stands in for XNA 4.0's Microsoft.Xna.Framework.GamerServices.GamerServicesDispatcher, which
// MonoGame does not have. There are no gamer services here to start or pump, and no title updates.
using System;

namespace Microsoft.Xna.Framework.GamerServices
{
    #region GamerServicesDispatcher
    /// <summary>
    /// Starts and updates the gamer services.
    /// </summary>
    public static class GamerServicesDispatcher
    {
        #region Properties
        public static IntPtr WindowHandle { get; set; }
        #endregion

        #region Events
        /// <summary>
        /// Raised when a title update is being installed; there are none here, so it is never raised.
        /// </summary>
        public static event EventHandler<EventArgs> InstallingTitleUpdate
        {
            add { }
            remove { }
        }
        #endregion

        #region Methods
        public static void Initialize(IServiceProvider serviceProvider)
        {
        }

        public static void Update()
        {
        }
        #endregion
    }
    #endregion
}
