namespace LorreNor.KingSwing
{
    /// <summary>
    /// A rectangle with float position and size, used for bounds in sim and display units.
    /// </summary>
    public struct RectangleF
    {
        #region Fields

        public float X;
        public float Y;
        public float Width;
        public float Height;

        #endregion

        #region Constructors

        public RectangleF(float x, float y, float width, float height)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
        }

        #endregion

        #region Properties

        /// <summary>
        /// The X of the left edge.
        /// </summary>
        public float Left
        {
            get { return X; }
        }

        /// <summary>
        /// The X of the right edge.
        /// </summary>
        public float Right
        {
            get { return X + Width; }
        }

        #endregion
    }
}
