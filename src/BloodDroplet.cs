/*
 * Pooled physics droplets: each instance owns one small dynamic circle body in the shared gameplay
 * world. The body waits disabled at (0, -1000) until a caller positions it, enables it and pushes
 * it with an impulse. The body collides only with ground. On ground contact the droplet asks the
 * blood manager to remove it. Release returns the body to that parked, disabled state with no
 * sprite, ready for reuse. Draw converts the body's physics position to display units and draws
 * the sprite chosen by SpriteID at the body's rotation.
 */
namespace LorreNor.KingSwing {
    using System.Collections.Generic;

    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    
    using Farseer.Dynamics;
    using Farseer.Dynamics.Contacts;
    using Farseer.Factories;

    public class BloodDroplet : IPoolable {
        /*======================================================================
         * Member Fields
         *====================================================================*/

        private Body mBody;

        /// <summary>
        /// -1 means no sprite has been chosen; Release sets it back to -1, so a reused droplet
        /// needs a new SpriteID before it is drawn.
        /// </summary>
        public int SpriteID = -1;

        /*======================================================================
         * Constructor
         *====================================================================*/

        public BloodDroplet() {
            // A circle of radius 0.1 and density 1.0 in physics units, added straight into the
            // shared world, so the body exists even while the droplet sits unused in a pool.
            mBody = BodyFactory.CreateCircle( GameplayManager.World, 0.1f, 1.0f );
            mBody.BodyType = BodyType.Dynamic;
            mBody.CollisionCategories = Categories.Blood;
            // Ground is the only category it reacts to, so droplets pass through each other and
            // through anything that is not ground.
            mBody.CollidesWith = Categories.Ground;
            mBody.OnCollision += Ground_OnCollision;
            // Parks the body far away and disabled until a caller places and enables it; Release
            // repeats these two steps.
            mBody.Position = new Vector2( 0.0f, -1000.0f );
            mBody.Enabled = false;
        }

        /*======================================================================
         * Member Propertys
         *====================================================================*/

        public bool Enabled {
            get { return mBody.Enabled; }
            set { mBody.Enabled = value; }
        }

        public Vector2 Position {
            get { return mBody.Position; }
            set { mBody.Position = value; }
        }

        public float Rotation {
            get { return mBody.Rotation; }
            set { mBody.Rotation = value; }
        }

        
        /*======================================================================
         * Member Functions
         *====================================================================*/
        
        public void Draw( Graphics graphics ) {
            Sprite dropletSprite = GameplayManager.BloodManager.GetSprite( SpriteID );
            graphics.DrawSprite( dropletSprite, 0, Color.White, ( Units.ToDisplayUnits( mBody.Position ) ), mBody.Rotation, Vector2.One, dropletSprite.Origin, SpriteEffects.None, 0.0f );
        }

        public void RemoveFromWorld() {
            GameplayManager.World.RemoveBody( mBody );
        }

        public void ApplyLinearImpulse( Vector2 impulse ) {
            mBody.ApplyLinearImpulse( impulse );
        }

        public void Release() {
            SpriteID = -1;
            // Clears any velocity left from the last flight, so a reused droplet does not start
            // with old momentum.
            mBody.ResetDynamics();
            mBody.Position = new Vector2( 0.0f, -1000.0f );
            mBody.Enabled = false;
        }

        /*======================================================================
         * Private Methods
         *====================================================================*/

        bool Ground_OnCollision( Fixture fixtureA, Fixture fixtureB, Contact contact ) {
            GameplayManager.BloodManager.Remove( this );
            // Returning false tells the physics engine to ignore this contact, so the droplet
            // neither bounces nor rests on the ground in the step that removes it.
            return false; 
        }
    }
}
