/*
 * Places a very wide, thin strip in the physics world at the bottom edge of the play area and
 * raises HitThreshold whenever a player fixture touches it.
 */
using Farseer.Common;
using Farseer.Dynamics;
using Farseer.Dynamics.Contacts;
using Farseer.Factories;
using Microsoft.Xna.Framework;

namespace LorreNor.KingSwing
{
    public class DeathThreshold
    {
        private Body mBody;
        public DeathThreshold(World world)
        {
            const float size = 12800;
            const float thickness = 0.5f;
            // The four corners outline a rectangle 25600 units wide and 1 unit tall, and
            // CreateLoopShape turns that outline into a closed chain of edges.
            Vertices vertices = new Vertices(4);
            vertices.Add(new Vector2(-size, thickness));
            vertices.Add(new Vector2(size, thickness));
            vertices.Add(new Vector2(size, -thickness));
            vertices.Add(new Vector2(-size, -thickness));
            mBody = BodyFactory.CreateLoopShape(world, vertices);
            mBody.CollisionCategories = Categories.DeathThreshold;
            // With CollidesWith limited to Player, other bodies pass through without raising any
            // contact.
            mBody.CollidesWith = Categories.Player;
            // The strip spans y from -thickness to +thickness around its position, so subtracting
            // thickness puts its lower edge exactly at SimScreensHigh.
            mBody.Position = new Vector2(0, KingSwing.SimScreensHigh - thickness);
            mBody.OnCollision += PlayerCollision;
        }

        public event System.Action HitThreshold;

        public bool PlayerCollision(Fixture fixtureA, Fixture fixtureB, Contact contact)
        {
            // The handler is attached to this strip's own body, so the player is expected as
            // fixtureB.
            if (fixtureB.CollisionCategories == Categories.Player)
            {
                if (HitThreshold != null)
                    HitThreshold();
            }
            // Returning false makes Farseer cancel the contact, so the player falls through
            // instead of landing on the strip.
            return false;
        }
    }
}
