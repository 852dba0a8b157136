using Microsoft.Xna.Framework;

namespace LorreNor.KingSwing
{
    /// <summary>
    /// One or more equally sized frames cut out of a texture, drawn around a shared origin.
    /// </summary>
    public class Sprite : Asset
    {
        #region Constructors

        /// <summary>
        /// Initializes a sprite of one frame at the texture's top-left corner.
        /// </summary>
        /// <param name="name">The asset name.</param>
        /// <param name="texture">The texture that holds the frame.</param>
        /// <param name="size">The frame size in pixels.</param>
        /// <param name="origin">The point of the frame that is drawn at the draw position.</param>
        public Sprite(string name, Texture texture, Vector2 size, Vector2 origin)
            : this(name, texture, Vector2.Zero, size, origin, 1, true)
        {
        }

        /// <summary>
        /// Initializes a sprite of frameCount frames laid side by side from start.
        /// </summary>
        /// <param name="name">The asset name.</param>
        /// <param name="texture">The texture that holds the frames.</param>
        /// <param name="start">The top-left corner of the first frame.</param>
        /// <param name="size">The size of every frame in pixels.</param>
        /// <param name="origin">The point of a frame that is drawn at the draw position.</param>
        /// <param name="frameCount">The number of frames.</param>
        /// <param name="isHorizontal">True when the frames run along X, false along Y.</param>
        public Sprite(string name, Texture texture, Vector2 start, Vector2 size, Vector2 origin, int frameCount, bool isHorizontal)
            : base(name)
        {
            Texture = texture;
            Size = size;
            Origin = origin;
            Frames = new Vector2[frameCount];
            Vector2 step = isHorizontal ? new Vector2(size.X, 0) : new Vector2(0, size.Y);
            for (int i = 0; i < frameCount; i++)
            {
                Frames[i] = start + step * i;
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// The texture the frames are cut from.
        /// </summary>
        public Texture Texture { get; private set; }

        /// <summary>
        /// The size of every frame in pixels.
        /// </summary>
        public Vector2 Size { get; private set; }

        /// <summary>
        /// The point of a frame that is drawn at the draw position.
        /// </summary>
        public Vector2 Origin { get; private set; }

        /// <summary>
        /// The top-left corner of each frame in the texture.
        /// </summary>
        public Vector2[] Frames { get; private set; }

        #endregion
    }
}
