// Stand-in for Farseer Physics' Fixture and Category, written from the game's callers in src/.

using System;
using Microsoft.Xna.Framework;
using Farseer.Common;

namespace Farseer.Dynamics
{
    /// <summary>
    /// Collision category bits.
    /// </summary>
    [Flags]
    public enum Category
    {
        None = 0,
        Cat1 = 1,
        Cat2 = 2,
        Cat3 = 4,
        Cat4 = 8,
        Cat5 = 16,
        Cat6 = 32,
        Cat7 = 64,
        Cat8 = 128,
        All = int.MaxValue
    }

    /// <summary>
    /// One shape on a body: a convex polygon, an edge (two vertices, from a loop) or a circle
    /// (no vertices) around the body's origin.
    /// </summary>
    public class Fixture
    {
        #region Fields

        private static int sNextId;

        internal readonly int mId = sNextId++;
        internal readonly Vector2[] mVertices;
        internal readonly float mRadius;
        internal readonly float mDensity;
        internal Category mCollidesWith;
        private readonly Vector2[] mWorldVertices;

        #endregion

        #region Initialization

        /// <summary>
        /// A polygon or edge fixture on the body. Polygons are stored counter-clockwise
        /// (positive area), whichever way they were given.
        /// </summary>
        internal Fixture(Body body, Vector2[] vertices, float density)
            : this(body, 0f, density)
        {
            mVertices = vertices;
            if (SignedArea(vertices) < 0f)
                Array.Reverse(mVertices);
            mWorldVertices = new Vector2[vertices.Length];
        }

        /// <summary>
        /// A circle fixture on the body.
        /// </summary>
        internal Fixture(Body body, float radius, float density)
        {
            Body = body;
            mRadius = radius;
            mDensity = density;
            CollisionCategories = body.CollisionCategories;
            mCollidesWith = body.CollidesWith;
        }

        #endregion

        #region Properties

        public Body Body { get; private set; }
        public Category CollisionCategories { get; internal set; }

        internal bool IsCircle
        {
            get { return mVertices == null; }
        }

        internal bool IsEdge
        {
            get { return mVertices != null && mVertices.Length == 2; }
        }

        internal float Area
        {
            get { return IsCircle ? MathHelper.Pi * mRadius * mRadius : SignedArea(mVertices); }
        }

        #endregion

        #region Methods

        /// <summary>
        /// The world box around the shape at the body's current position.
        /// </summary>
        internal void GetAABB(out Vector2 lower, out Vector2 upper)
        {
            if (IsCircle)
            {
                lower = Body.Position - new Vector2(mRadius);
                upper = Body.Position + new Vector2(mRadius);
                return;
            }
            Vector2[] v = GetWorldVertices();
            lower = upper = v[0];
            for (int i = 1; i < v.Length; i++)
            {
                lower = Vector2.Min(lower, v[i]);
                upper = Vector2.Max(upper, v[i]);
            }
        }

        /// <summary>
        /// Whether a polygon or circle holds the point. Edges hold nothing.
        /// </summary>
        internal bool TestPoint(Vector2 point)
        {
            if (IsCircle)
                return Vector2.DistanceSquared(point, Body.Position) <= mRadius * mRadius;
            if (IsEdge)
                return false;
            Vector2[] v = GetWorldVertices();
            for (int i = 0; i < v.Length; i++)
            {
                if (Vertices.Cross(v[(i + 1) % v.Length] - v[i], point - v[i]) < 0f)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Finds where the segment from p1 to p2 first enters the shape, as a fraction of the
        /// segment. A segment that starts inside a polygon or circle reports nothing.
        /// </summary>
        internal bool RayCast(Vector2 p1, Vector2 p2, out float fraction, out Vector2 normal)
        {
            fraction = 0f;
            normal = Vector2.Zero;
            Vector2 d = p2 - p1;

            if (IsCircle)
            {
                Vector2 m = p1 - Body.Position;
                float b = Vector2.Dot(m, d), c = m.LengthSquared() - mRadius * mRadius;
                float disc = b * b - d.LengthSquared() * c;
                if (c <= 0f || disc < 0f)
                    return false;
                fraction = (-b - (float)Math.Sqrt(disc)) / d.LengthSquared();
                normal = Vector2.Normalize(m + d * fraction);
                return fraction >= 0f && fraction <= 1f;
            }

            Vector2[] v = GetWorldVertices();
            if (IsEdge)
            {
                Vector2 e = v[1] - v[0];
                float denominator = Vertices.Cross(d, e);
                if (denominator == 0f)
                    return false;
                fraction = Vertices.Cross(v[0] - p1, e) / denominator;
                float u = Vertices.Cross(v[0] - p1, d) / denominator;
                normal = Vector2.Normalize(new Vector2(e.Y, -e.X));
                if (Vector2.Dot(normal, d) > 0f)
                    normal = -normal;
                return fraction >= 0f && fraction <= 1f && u >= 0f && u <= 1f;
            }

            // Clips the segment against each edge's half-plane; the last edge to raise the lower
            // bound is the one entered.
            float lower = 0f, upper = 1f;
            int entered = -1;
            for (int i = 0; i < v.Length; i++)
            {
                Vector2 e = v[(i + 1) % v.Length] - v[i];
                Vector2 n = new Vector2(e.Y, -e.X);
                float numerator = Vector2.Dot(n, v[i] - p1);
                float denominator = Vector2.Dot(n, d);
                if (denominator == 0f)
                {
                    if (numerator < 0f)
                        return false;
                }
                else if (denominator < 0f && numerator < lower * denominator)
                {
                    lower = numerator / denominator;
                    entered = i;
                }
                else if (denominator > 0f && numerator < upper * denominator)
                {
                    upper = numerator / denominator;
                }
                if (upper < lower)
                    return false;
            }
            if (entered < 0)
                return false;
            Vector2 edge = v[(entered + 1) % v.Length] - v[entered];
            fraction = lower;
            normal = Vector2.Normalize(new Vector2(edge.Y, -edge.X));
            return true;
        }

        private Vector2[] GetWorldVertices()
        {
            for (int i = 0; i < mVertices.Length; i++)
                mWorldVertices[i] = Body.GetWorldPoint(mVertices[i]);
            return mWorldVertices;
        }

        internal static float SignedArea(Vector2[] vertices)
        {
            float area = 0f;
            for (int i = 0; i < vertices.Length; i++)
                area += Vertices.Cross(vertices[i], vertices[(i + 1) % vertices.Length]);
            return area / 2f;
        }

        #endregion
    }
}
