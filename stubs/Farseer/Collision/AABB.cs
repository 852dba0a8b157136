// Stand-in for Farseer Physics' AABB, written from the game's callers in src/.

using Microsoft.Xna.Framework;

namespace Farseer.Collision
{
    /// <summary>
    /// An axis-aligned box from LowerBound (smallest x and y) to UpperBound.
    /// </summary>
    public struct AABB
    {
        public Vector2 LowerBound;
        public Vector2 UpperBound;

        internal AABB(Vector2 lowerBound, Vector2 upperBound)
        {
            LowerBound = lowerBound;
            UpperBound = upperBound;
        }

        public Vector2 Center
        {
            get { return (LowerBound + UpperBound) / 2f; }
        }
    }
}
