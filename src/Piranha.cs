using Microsoft.Xna.Framework;
using LorreNor.KingSwing.UI;

namespace LorreNor.KingSwing
{
    /// <summary>
    /// Represents an instance of a piranha enemy in the game world.
    /// </summary>
    public class Piranha : IPoolable
    {
        #region Constants

        //the amount of time before advancing to the next frame
        public const float FrameTime = 0.1f;

        #endregion

        #region Fields

        /// <summary>
        /// Pooled enemy instance. Release restores every field below to its default so a reused
        /// instance carries no state over.
        /// </summary>
        public Vector2 Position;

        public Sprite Sprite;

        /// <summary>
        /// These two flags are not read by Update here; they are only reset by Release.
        /// </summary>
        public bool IsDormant;
        public bool IsAnimating;

        //animation fields
        public int Frame;
        /// <summary>
        /// Time carried over toward the next frame, always kept below FrameTime after Update.
        /// </summary>
        public float ElapsedFrameTime;

        #endregion

        #region Methods

        /// <summary>
        /// Updates the object.
        /// </summary>
        /// <param name="deltaTime">The amount of time that has passed since the last call</param>
        public void Update(float deltaTime)
        {
            // Sprite must be assigned before Update is called, since the wrap check reads
            // Sprite.Frames.
            ElapsedFrameTime += deltaTime;

            // A loop rather than an if, so a long delta advances several frames. For example, 0.35
            // s advances 3 frames and leaves 0.05 s.
            while (ElapsedFrameTime >= FrameTime)
            {
                ElapsedFrameTime -= FrameTime;
                Frame++;

                //repeat the animation
                if (Frame >= Sprite.Frames.Length)
                {
                    // Wrapping to 0 loops the animation. With zero frames, Frame stays 0.
                    Frame = 0;
                }
            }
        }

        /// <summary>
        /// Releases the object and returns it to its default state
        /// </summary>
        public void Release()
        {
            Position = Vector2.Zero;
            // The sprite reference is dropped so the pool does not hold onto it; it must be set
            // again after reuse.
            Sprite = null;
            IsDormant = false;
            IsAnimating = false;
            Frame = 0;
            ElapsedFrameTime = 0f;
        } 

        #endregion
    }
}
