// Stand-in for Farseer Physics' BodyFactory, written from the game's callers in src/.

using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Farseer.Common;
using Farseer.Dynamics;

namespace Farseer.Factories
{
    /// <summary>
    /// Creates static bodies with their fixtures in a world.
    /// </summary>
    public static class BodyFactory
    {
        public static Body CreateCompoundPolygon(World world, List<Vertices> list, float density)
        {
            return CreateCompoundPolygon(world, list, density, Vector2.Zero);
        }

        /// <summary>
        /// A polygon fixture for each convex piece.
        /// </summary>
        public static Body CreateCompoundPolygon(World world, List<Vertices> list, float density, Vector2 position)
        {
            Body body = new Body(world);
            body.Position = position;
            foreach (Vertices vertices in list)
                body.mFixtures.Add(new Fixture(body, vertices.ToArray(), density));
            return body;
        }

        public static Body CreateLoopShape(World world, Vertices vertices)
        {
            return CreateLoopShape(world, vertices, Vector2.Zero);
        }

        /// <summary>
        /// A closed chain of edge fixtures, one per side.
        /// </summary>
        public static Body CreateLoopShape(World world, Vertices vertices, Vector2 position)
        {
            Body body = new Body(world);
            body.Position = position;
            for (int i = 0; i < vertices.Count; i++)
                body.mFixtures.Add(new Fixture(body, new Vector2[] { vertices[i], vertices.NextVertex(i) }, 0f));
            return body;
        }

        public static Body CreateCircle(World world, float radius, float density)
        {
            Body body = new Body(world);
            body.mFixtures.Add(new Fixture(body, radius, density));
            return body;
        }
    }
}
