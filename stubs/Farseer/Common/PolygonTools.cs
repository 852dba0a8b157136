// Stand-in for Farseer Physics' PolygonTools, written from the game's callers in src/.

using System;
using Microsoft.Xna.Framework;

namespace Farseer.Common
{
    /// <summary>
    /// Builds outlines.
    /// </summary>
    public static class PolygonTools
    {
        /// <summary>
        /// The outline of the pixels whose alpha (top byte) is not zero, in pixels: the bounding
        /// rectangle of those pixels. Holes are not looked for.
        /// </summary>
        public static Vertices CreatePolygon(uint[] data, int width, bool holeDetection)
        {
            int minX = int.MaxValue, minY = int.MaxValue, maxX = -1, maxY = -1;
            for (int i = 0; i < data.Length; i++)
            {
                if ((data[i] >> 24) == 0)
                    continue;
                minX = Math.Min(minX, i % width);
                maxX = Math.Max(maxX, i % width);
                minY = Math.Min(minY, i / width);
                maxY = Math.Max(maxY, i / width);
            }
            Vertices vertices = new Vertices(4);
            vertices.Add(new Vector2(minX, minY));
            vertices.Add(new Vector2(maxX + 1, minY));
            vertices.Add(new Vector2(maxX + 1, maxY + 1));
            vertices.Add(new Vector2(minX, maxY + 1));
            return vertices;
        }

        /// <summary>
        /// An upright capsule centred on the origin, height tall overall, each round end made of
        /// edges segments.
        /// </summary>
        public static Vertices CreateCapsule(float height, float endRadius, int edges)
        {
            Vertices vertices = new Vertices(2 * edges + 2);
            float halfStraight = height / 2f - endRadius;
            for (int i = 0; i <= edges; i++)
            {
                float angle = MathHelper.Pi * i / edges;
                vertices.Add(new Vector2(endRadius * (float)Math.Cos(angle), halfStraight + endRadius * (float)Math.Sin(angle)));
            }
            for (int i = 0; i <= edges; i++)
            {
                float angle = MathHelper.Pi + MathHelper.Pi * i / edges;
                vertices.Add(new Vector2(endRadius * (float)Math.Cos(angle), -halfStraight + endRadius * (float)Math.Sin(angle)));
            }
            return vertices;
        }
    }
}
