/*
 * Creates a thin loop-shaped strip in the physics world that collides only with the player and
 * raises HitThreshold when a player fixture touches it. The strip spans x −12800 to 12800 and is 2
 * units tall.
 */
using System;

using Microsoft.Xna.Framework;

using Farseer;
using Farseer.Dynamics;
using Farseer.Dynamics.Contacts;
using Farseer.Factories;
using Farseer.Common;

namespace LorreNor.KingSwing
{
    /// <summary>
    /// Summary description for PiranhaThreshold.
    /// </summary>
    public class PiranhaThreshold
    {
        private Body mBody;
        /// <summary>
        /// Private backing for the public HitThreshold event.
        /// </summary>
        private event Action mOnHitThreshold;

        public PiranhaThreshold(World world)
        {
            float width = 12800;
            float height = 1;

            Vertices vertices = new Vertices(4);
            vertices.Add(new Vector2(-width, height));
            vertices.Add(new Vector2(width, height));
            vertices.Add(new Vector2(width, -height));
            vertices.Add(new Vector2(-width, -height));

            mBody = BodyFactory.CreateLoopShape(world, vertices);

            mBody.CollisionCategories = Categories.DeathThreshold;
            mBody.CollidesWith = Categories.Player;

            // Centered at y 42.2, the strip reaches one unit either side, from 41.2 to 43.2.
            mBody.Position = new Vector2(0, 43.2f - height);

            mBody.OnCollision += new OnCollisionEventHandler(PlayerCollision);
        }

        public event Action HitThreshold
        {
            add { mOnHitThreshold += value; }
            remove { mOnHitThreshold -= value; }
        }

        /// <summary>
        /// The event fires only when fixtureB's categories equal Player exactly and a handler is
        /// subscribed. Returning false tells Farseer not to resolve the contact, so the player
        /// isn't pushed back by the strip.
        /// </summary>
        public bool PlayerCollision(Fixture fixtureA, Fixture fixtureB, Contact contact)
        {
            if (fixtureB.CollisionCategories == Categories.Player)
                if (mOnHitThreshold != null)
                    mOnHitThreshold();

            return false;
        }
    }
}
