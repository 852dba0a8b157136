// Stand-in for Farseer Physics' EarclipDecomposer, written from the game's callers in src/.

using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Farseer.Dynamics;

namespace Farseer.Common.Decomposition
{
    /// <summary>
    /// Splits an outline into convex pieces by ear clipping.
    /// </summary>
    public static class EarclipDecomposer
    {
        /// <summary>
        /// A convex outline comes back as one piece; a concave one as triangles.
        /// </summary>
        public static List<Vertices> ConvexPartition(Vertices vertices)
        {
            List<Vertices> pieces = new List<Vertices>();
            if (vertices.IsConvex())
            {
                pieces.Add(new Vertices(vertices));
                return pieces;
            }

            // Counter-clockwise (positive area), so an ear is a left turn.
            Vertices remaining = new Vertices(vertices);
            if (Fixture.SignedArea(remaining.ToArray()) < 0f)
                remaining.Reverse();

            int misses = 0;
            for (int i = 0; remaining.Count > 3 && misses < remaining.Count; i++)
            {
                int count = remaining.Count;
                Vector2 prev = remaining[(i + count - 1) % count];
                Vector2 cur = remaining[i % count];
                Vector2 next = remaining[(i + 1) % count];
                if (IsEar(remaining, prev, cur, next))
                {
                    pieces.Add(new Vertices(new Vector2[] { prev, cur, next }));
                    remaining.RemoveAt(i % count);
                    misses = 0;
                }
                else
                {
                    misses++;
                }
            }
            pieces.Add(remaining);
            return pieces;
        }

        /// <summary>
        /// A left turn at cur with no other vertex inside the triangle.
        /// </summary>
        private static bool IsEar(Vertices vertices, Vector2 prev, Vector2 cur, Vector2 next)
        {
            if (Vertices.Cross(cur - prev, next - cur) <= 0f)
                return false;
            foreach (Vector2 p in vertices)
            {
                if (p == prev || p == cur || p == next)
                    continue;
                if (Vertices.Cross(cur - prev, p - prev) >= 0f && Vertices.Cross(next - cur, p - cur) >= 0f
                    && Vertices.Cross(prev - next, p - next) >= 0f)
                    return false;
            }
            return true;
        }
    }
}
