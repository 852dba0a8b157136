using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Farseer.Dynamics;

namespace LorreNor.KingSwing
{
    /// <summary>
    /// Represents the game camera.
    /// </summary>
    public class Camera
    {
        #region Fields

        Body mFocusBody = null;
        Vector2 mHalfScreen = Vector2.Zero;
        Matrix mTransform = Matrix.Identity;
        Vector2 mTranslation = Vector2.Zero;
        Vector2 mOffset = Vector2.Zero;
        Vector2 mFocus = Vector2.Zero;
        Rectangle mBounds = Rectangle.Empty;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the Camera class.
        /// </summary>
        public Camera()
        {
            // Camera space is a fixed 1280 by 720 view regardless of the actual back buffer size.
            int width = 1280;
            int height = 720;
            int halfWidth = width / 2;
            int halfHeight = height / 2;
            // The bounds are centred on the origin, for example a left edge at -640 and a top edge
            // at -360.
            mBounds = new Rectangle(-halfWidth, -halfHeight, width, height);
            mHalfScreen = new Vector2(halfWidth, halfHeight);
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Gets or sets the physics body to focus on. Overrides any
        /// Focus property settings.
        /// </summary>
        public Body FocusBody
        {
            get { return mFocusBody; }
            set 
            {
                // Assigning the same body again does nothing, so the camera is not recomputed
                // needlessly.
                if (mFocusBody != value)
                {
                    mFocusBody = value;
                    if (mFocusBody != null)
                    {
                        // Snaps the camera to the new body at once, so the first frame after
                        // switching focus is not drawn with the old offset.
                        Update(0.0f);
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the meter-based point to focus the camera on. Must be
        /// set to null if FocusBody is set to not break this connection.
        /// </summary>
        /// <exception cref="System.InvalidOperationException">Thrown if FocusBody is not null.</exception>
        public Vector2 Focus
        {
            get
            {
                if (mFocusBody == null)
                {
                    return mFocus;
                }

                // While a body is attached its position always wins over any stored focus point.
                return mFocusBody.Position;
            }
            set
            {
                if (mFocusBody != null)
                {
                    throw new System.InvalidOperationException("FocusBody must be null when setting the camera focus.");
                }

                mFocus = value;
            }
        }

        /// <summary>
        /// Gets a Vector2 representing half of the Camera's bounds.
        /// </summary>
        public Vector2 HalfScreen { get { return mHalfScreen; } }

        /// <summary>
        /// Gets a Vector2 representing the offset from the upper
        /// left corner of Camera space.
        /// </summary>
        public Vector2 Offset { get { return mOffset; } }

        /// <summary>
        /// Gets the current translation matrix.
        /// </summary>
        public Matrix Transform { get { return mTransform; } }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Updates the Camera.
        /// </summary>
        /// <param name="deltaTime">The time elapsed since last Update.</param>
        public void Update(float deltaTime)
        {
            // The world is 2160 pixels tall; the camera centre is clamped so the 720 pixel view
            // never shows above the top or below the bottom.
            int height = 2160;

            Vector2 position = Units.ToDisplayUnits(Focus);

            // With a half height of 360 the centre stays between 360 and 1800, for example a focus
            // at y 100 is raised to 360.
            if (position.Y < mHalfScreen.Y)
            {
                position = new Vector2(position.X, mHalfScreen.Y);
            }
            else if (position.Y > (height - mHalfScreen.Y))
            {
                position = new Vector2(position.X, height - mHalfScreen.Y);
            }

            // The offset is the upper left corner of the view, for example a centre at (1000, 900)
            // gives (360, 540).
            mOffset = position - mHalfScreen;
            // The scene is moved by the negative offset so that world point lands at the screen
            // origin.
            mTransform = Matrix.CreateTranslation(new Vector3(-mOffset, 1.0f));
        }

        #endregion Methods
    }
}
