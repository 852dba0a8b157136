using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Farseer.Dynamics;
using Color = Microsoft.Xna.Framework.Color;
using SysMath = System.Math;

namespace LorreNor.KingSwing.Audio
{
    public enum SoundType
    {
        None,
        Effect,
        Music
    }
}

namespace LorreNor.KingSwing.Input
{
    public enum Analog
    {
        Left,
        Right
    }

    public enum Axis
    {
        Horizontal,
        Vertical,
        Up,
        Down,
        Left,
        Right
    }

    public delegate void KeyEventHandler(KeyEventArgs args);
    public delegate void GamepadButtonEventHandler(GamepadButtonEventArgs args);
    public delegate void GamepadConnectionEventHandler();
}

namespace LorreNor.KingSwing.HighScores
{
    public delegate void AfterStopDelegate();

    /// <summary>
    /// The values step by two, so they are not contiguous; code that treats a table as an index
    /// must not assume 0, 1, 2.
    /// </summary>
    public enum HighscoreTable
    {
        Endless = 0,
        TimeAttack = 2,
        Ropes = 4
    }

    /// <summary>
    /// Local is pinned to zero, so a default filter means local scores.
    /// </summary>
    public enum HighscoreTableFilter
    {
        Local = 0,
        Global,
        Gamer
    }
}

namespace LorreNor.KingSwing.HighScores
{
    /// <summary>
    /// Used to indicate an object is synchronizable with HighscoreManager.
    /// </summary>
    public interface IOnlineSyncTarget
    {
        /// <summary>
        /// Called just before synchronization begins.
        /// </summary>
        void startSynchronization();

        /// <summary>
        /// Called after all records transferred and synchronization is completed.
        /// </summary>
        void endSynchronization();

        /// <summary>
        /// Called to prepare records for sending.
        /// </summary>
        void prepareForSending();

        /// <summary>
        /// Called to write a record object to the network.
        /// </summary>
        /// <param name="writer">The writer.</param>
        /// <returns>true if successfully wrote record; false otherwise</returns>
        bool writeTransferRecord(Microsoft.Xna.Framework.Net.PacketWriter writer);

        /// <summary>
        /// Called to read record from network.
        /// </summary>
        /// <param name="reader">The reader.</param>
        /// <returns>
        /// true if successfully readrecord; false otherwise.
        /// </returns>
        bool readTransferRecord(Microsoft.Xna.Framework.Net.PacketReader reader);
    }
}

namespace LorreNor.KingSwing.UI
{
    public enum SwitchDirection
    {
        None,
        Left,
        Right
    }
}

namespace LorreNor.KingSwing.UI
{
    /// <summary>
    /// The order runs through a full show-and-hide cycle, with TransitionOn as the default value.
    /// </summary>
    public enum ScreenState
    {
        TransitionOn,
        Active,
        TransitionOff,
        Hidden,
    }
}

namespace LorreNor.KingSwing
{
    /// <summary>
    /// Release is the hook for a pooled object to drop its state before reuse.
    /// </summary>
    public interface IPoolable
    {
        void Release();
    }

    /// <summary>
    /// The Alt variants follow all the base types instead of sitting beside them, so their values
    /// do not pair up with RockType.
    /// </summary>
    public enum RockGroupType
    {
        Low,
        Medium,
        High,
        LowAlt,
        MediumAlt,
        HighAlt,
        Alt,
        Breather,
        BreatherAlt
    }

    public enum PlayerState
    {
        Alive,
        Dead
    }
}
