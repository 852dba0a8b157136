using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using Farseer.Dynamics;

namespace LorreNor.KingSwing
{
    /// <summary>
    /// Manages checkpoint creation.
    /// </summary>
    public class CheckpointManager
    {
        #region Fields

        /// <summary>
        /// The pool starts with a capacity of three; Count reports only the checkpoints handed out
        /// since the last Clear or Reset.
        /// </summary>
        Pool<Checkpoint> mCheckpoints = new Pool<Checkpoint>(3);
        Sprite mSprite = null;
        /// <summary>
        /// Counts every call to Next since the last Reset, so unlike Count it survives Clear and
        /// keeps growing across rounds.
        /// </summary>
        int mUsedCheckpoints = 0;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the CheckpointManager class.
        /// </summary>
        public CheckpointManager()
        {
            Texture tex = Texture.Load("Environment/Checkpoint/Checkpoint2Alt");
            // One sprite is shared by every checkpoint, with its origin at the texture centre so
            // each marker is drawn centred on its position.
            mSprite = new Sprite(null, tex, tex.Size, tex.Size / 2);
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Gets the number of allocated checkpoints.
        /// </summary>
        public int Count { get { return mCheckpoints.Count; } }

        /// <summary>
        /// Gets the number of used checkpoints.
        /// </summary>
        public int UsedCount { get { return mUsedCheckpoints; } }

        /// <summary>
        /// Gets the most recently created checkpoint.
        /// </summary>
        public Checkpoint LastCheckpoint
        {
            get
            {
                // Returns null rather than indexing when nothing has been handed out since the
                // last Clear or Reset.
                if (mCheckpoints.Count > 0)
                {
                    return mCheckpoints[Count - 1];
                }
                else
                {
                    return null;
                }
            }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Gets the next checkpoint to use.
        /// </summary>
        public Checkpoint Next()
        {
            // Incremented before the pool hands out an entry, so UsedCount includes this
            // checkpoint.
            mUsedCheckpoints++;
            return mCheckpoints.Next();
        }

        /// <summary>
        /// Clears the manager.
        /// </summary>
        public void Clear()
        {
            // Leaves the used count alone, so the tally carries on after the visible checkpoints
            // are dropped.
            mCheckpoints.Clear();
        }

        /// <summary>
        /// Resets the manager and starts from scratch.
        /// </summary>
        public void Reset()
        {
            mCheckpoints.Clear();
            mUsedCheckpoints = 0;
        }

        /// <summary>
        /// Draws the checkpoints.
        /// </summary>
        public void Draw(Graphics graphics)
        {
            for (int i = 0; i < mCheckpoints.Count; i++)
            {
                Checkpoint checkpoint = mCheckpoints[i];
                // Checkpoint positions are in physics meters and must be converted to display
                // pixels before drawing.
                graphics.DrawSprite(mSprite, 0, Color.White,
                    Units.ToDisplayUnits(checkpoint.Position),
                    0.0f, Vector2.One, mSprite.Origin, SpriteEffects.None, 0.0f);
            }
        }

        #endregion Methods

    }
}
