// Stand-in for Farseer Physics' Vertices, written from the game's callers in src/.

using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Farseer.Collision;

namespace Farseer.Common
{
    /// <summary>
    /// A polygon outline: a list of points, the last joined back to the first.
    /// </summary>
    public class Vertices : List<Vector2>
    {
        #region Initialization

        public Vertices()
        {
        }

        public Vertices(int capacity)
            : base(capacity)
        {
        }

        public Vertices(IEnumerable<Vector2> vertices)
            : base(vertices)
        {
        }

        #endregion

        #region Methods

        /// <summary>
        /// The vertex after index, wrapping to the first.
        /// </summary>
        public Vector2 NextVertex(int index)
        {
            return this[(index + 1) % Count];
        }

        public void Translate(Vector2 vector)
        {
            for (int i = 0; i < Count; i++)
                this[i] += vector;
        }

        public void Scale(ref Vector2 value)
        {
            for (int i = 0; i < Count; i++)
                this[i] *= value;
        }

        /// <summary>
        /// Whether every corner turns the same way; straight corners are allowed.
        /// </summary>
        public bool IsConvex()
        {
            bool left = false, right = false;
            for (int i = 0; i < Count; i++)
            {
                float cross = Cross(NextVertex(i) - this[i], NextVertex(i + 1) - NextVertex(i));
                left |= cross > 0f;
                right |= cross < 0f;
            }
            return !(left && right);
        }

        public AABB GetCollisionBox()
        {
            AABB box = new AABB(this[0], this[0]);
            foreach (Vector2 v in this)
            {
                box.LowerBound = Vector2.Min(box.LowerBound, v);
                box.UpperBound = Vector2.Max(box.UpperBound, v);
            }
            return box;
        }

        internal static float Cross(Vector2 a, Vector2 b)
        {
            return a.X * b.Y - a.Y * b.X;
        }

        #endregion
    }
}
