// Stands in for EasyStorage (the SharedSaveDevice save-device library for XNA), which no package
// registry serves. The one device is the local disk: it is chosen at the Update after
// PromptForDevice, and a file lives at <ApplicationData>/<container>/<file>.
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;

namespace EasyStorage
{
    #region SaveDeviceEventResponse
    /// <summary>
    /// What the save device does after its selector was canceled or the device was lost.
    /// </summary>
    public enum SaveDeviceEventResponse
    {
        Force
    }
    #endregion

    #region SaveDeviceEventArgs
    /// <summary>
    /// Lets a handler say who is prompted for a device again, and how.
    /// </summary>
    public class SaveDeviceEventArgs : EventArgs
    {
        public PlayerIndex? PlayerToPrompt { get; set; }
        public SaveDeviceEventResponse Response { get; set; }
    }
    #endregion

    #region FileActionCompletedEventArgs
    /// <summary>
    /// The end of a file action: Error holds what failed, or null.
    /// </summary>
    public class FileActionCompletedEventArgs : EventArgs
    {
        public FileActionCompletedEventArgs(Exception error)
        {
            Error = error;
        }

        public Exception Error { get; private set; }
    }
    #endregion

    public delegate void LoadCompletedEventHandler(object sender, FileActionCompletedEventArgs args);

    #region SharedSaveDevice
    /// <summary>
    /// The save device, a game component. Files are read and written when asked; a load completes
    /// at the next Update.
    /// </summary>
    public class SharedSaveDevice : IGameComponent, IUpdateable
    {
        #region Fields
        private bool mPrompted;
        private List<FileActionCompletedEventArgs> mLoads = new List<FileActionCompletedEventArgs>();
        #endregion

        #region Properties
        /// <summary>
        /// Whether a device is chosen.
        /// </summary>
        public bool IsReady { get; private set; }

        public bool Enabled { get { return true; } }
        public int UpdateOrder { get { return 0; } }
        #endregion

        #region Events
        public event EventHandler<EventArgs> DeviceSelected;
        public event LoadCompletedEventHandler LoadCompleted;

        /// <summary>
        /// The disk needs no selector, so this is never raised.
        /// </summary>
        public event EventHandler<SaveDeviceEventArgs> DeviceSelectorCanceled
        {
            add { }
            remove { }
        }

        /// <summary>
        /// The disk is never lost, so this is never raised.
        /// </summary>
        public event EventHandler<SaveDeviceEventArgs> DeviceDisconnected
        {
            add { }
            remove { }
        }

        public event EventHandler<EventArgs> EnabledChanged
        {
            add { }
            remove { }
        }

        public event EventHandler<EventArgs> UpdateOrderChanged
        {
            add { }
            remove { }
        }
        #endregion

        #region Methods
        public void Initialize()
        {
        }

        /// <summary>
        /// Chooses the disk at the next Update, which raises DeviceSelected.
        /// </summary>
        public void PromptForDevice()
        {
            mPrompted = true;
        }

        /// <summary>
        /// Opens the file to read and runs the action on it; LoadCompleted follows at the next
        /// Update, with what failed (a missing or unreadable file) as its Error.
        /// </summary>
        public void LoadAsync(string containerName, string fileName, Action<Stream> loadAction)
        {
            mLoads.Add(new FileActionCompletedEventArgs(Run(containerName, fileName, FileMode.Open, loadAction)));
        }

        /// <summary>
        /// Creates or replaces the file and runs the action on it.
        /// </summary>
        public void SaveAsync(string containerName, string fileName, Action<Stream> saveAction)
        {
            Run(containerName, fileName, FileMode.Create, saveAction);
        }

        public void Update(GameTime gameTime)
        {
            // Loads asked for during this Update complete at the next one.
            FileActionCompletedEventArgs[] loads = mLoads.ToArray();
            mLoads.Clear();
            foreach (FileActionCompletedEventArgs load in loads)
            {
                if (LoadCompleted != null)
                {
                    LoadCompleted(this, load);
                }
            }

            if (mPrompted)
            {
                mPrompted = false;
                IsReady = true;
                if (DeviceSelected != null)
                {
                    DeviceSelected(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Opens the file in the container's folder under ApplicationData in the mode, runs the action on it and
        /// returns what failed, or null.
        /// </summary>
        private static Exception Run(string containerName, string fileName, FileMode mode, Action<Stream> action)
        {
            try
            {
                string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData, Environment.SpecialFolderOption.Create), containerName);
                Directory.CreateDirectory(folder);
                using (FileStream stream = new FileStream(Path.Combine(folder, fileName), mode))
                {
                    action(stream);
                }
                return null;
            }
            catch (Exception e)
            {
                return e;
            }
        }
        #endregion
    }
    #endregion
}
