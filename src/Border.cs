/*
 * Builds one rectangular loop body, 25600 by 72 around its own origin, that collides with every
 * category, and puts its origin at x 0 and y SimScreensHigh minus the 36 half-height.
 */
using Microsoft.Xna.Framework;

using Farseer.Dynamics;
using Farseer.Common;
using Farseer.Factories;

namespace LorreNor.KingSwing
{
    public class Border
    {
        private Body mBody;

        public Border(World world)
        {
            float width = 12800f;
            float height = 36;

            Vertices vertices = new Vertices(4);
            vertices.Add(new Vector2(-width, height));
            vertices.Add(new Vector2(width, height));
            vertices.Add(new Vector2(width, -height));
            vertices.Add(new Vector2(-width, -height));

            mBody = BodyFactory.CreateLoopShape(world, vertices, new Vector2(width, height));
            mBody.CollisionCategories = Category.All;
            mBody.CollidesWith = Category.All;
            // Overrides the position given to the factory call.
            mBody.Position = new Vector2(0, KingSwing.SimScreensHigh - height);
        }
    }
}
