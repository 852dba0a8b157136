/*
 * A parrot whose collision shape is traced from its texture's pixels and which, once spawned,
 * flies right at a set speed through the Farseer world. Draw renders its sprite at the body
 * position. It starts parked far out of play. Spawn places it relative to the player, Update sets
 * its velocity from the player's lead and from whether the rope is hooked to a bird, and Despawn
 * parks it again.
 */
namespace LorreNor.KingSwing
{
    #region Using Statements

    using System.Collections.Generic;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Audio;
    using Microsoft.Xna.Framework.Content;
    using Microsoft.Xna.Framework.GamerServices;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework.Input;
    using Microsoft.Xna.Framework.Media;

    using Farseer;
    using Farseer.Dynamics;
    using Farseer.Dynamics.Contacts;
    using Farseer.Dynamics.Joints;
    using Farseer.Common;
    using Farseer.Common.Decomposition;
    using Farseer.Factories;
    #endregion

    public class Bird
    {
        #region Fields

        private World mWorld;
        private Sprite mSprite;
        private Body mBody;

        #endregion
        #region Properties

        public bool IsActive { get; private set; }
        public Vector2 Position { get { return mBody.Position; } }

        #endregion
        #region Initialization

        public Bird(World world)
        {
            mWorld = world;

            Texture parrotTex = Texture.Load("Creature/Parrot/Parrot");
            mSprite = new Sprite(null, parrotTex, parrotTex.Size, parrotTex.Size * 0.5f);

            // morphology
            uint[] data = new uint[parrotTex.Length];
            parrotTex.GetData(data);

            // The steps trace an outline from the pixel data and shift it so the sprite's center
            // is the shape's origin. They then scale it from display to simulation units and split
            // it into convex pieces, since Farseer polygon fixtures must be convex.
            Vertices vertices = PolygonTools.CreatePolygon(data, parrotTex.Width, false);
            vertices.Translate(-mSprite.Origin);

            Vector2 displayUnitSize = Units.ToSimUnits(Vector2.One);
            vertices.Scale(ref displayUnitSize);

            List<Vertices> convexCollisionPolys = BayazitDecomposer.ConvexPartition(vertices);

            // physics
            mBody = BodyFactory.CreateCompoundPolygon(world, convexCollisionPolys, 50f);
            mBody.BodyType = BodyType.Dynamic;
            // With no gravity and fixed rotation, the body moves only by the velocity Update sets.
            mBody.IgnoreGravity = true;
            mBody.FixedRotation = true;

            // The Bird category is what the rope's ray callbacks check to hook onto it, even
            // though the body collides with nothing.
            mBody.CollisionCategories = Categories.Bird;
            mBody.CollidesWith = Categories.None;
            // A Y of float.MinValue keeps the body far out of play until Spawn moves it.
            mBody.Position = new Vector2(0f, float.MinValue);
        }

        #endregion
        #region Methods

        public void Spawn() {
            // Places the bird 51.2 units left of the player, at a fixed height of about 21.6.
            mBody.Position = new Vector2(GameplayManager.Player.Position.X - 51.2f, 21.599998f);
            IsActive = true;            
        }
        public void Despawn() {
            mBody.Position = new Vector2(0f, float.MinValue);
            mBody.LinearVelocity = Vector2.Zero;
            // Putting the body to sleep keeps the solver from moving it while it is parked.
            mBody.Awake = false;
            IsActive = false;
        }

        public void Update(float deltaTime)
        {
            if (IsActive)
            {
                Player p = GameplayManager.Player;
                Rope rope = GameplayManager.Rope;
                // Vertical speed is 0, or 0.7 while the rope is hooked to any Bird fixture, since
                // the check is on the category only. Horizontal speed is 20 when the player leads
                // by more than 15.36 units, otherwise 10. For example, a gap of 20 gives 20 and a
                // gap of 5 gives 10.
                float slowMultiplier = 0f;
                if (rope.ConnectedFixture != null && 
                    rope.ConnectedFixture.CollisionCategories == Categories.Bird)
                {
                    slowMultiplier = 0.7f;
                }
                Vector2 linearVelocity = p.Position.X - this.Position.X > 15.360001f 
                    ? new Vector2(20 , slowMultiplier) // Far behind player -> move faster
                    : new Vector2(10 , slowMultiplier);
                    
                mBody.LinearVelocity = linearVelocity;
            }
        }
        public void Draw(Graphics graphics)
        {
            // The body position is in simulation units and is converted to display units. The
            // sprite pivots on its own center.
            graphics.DrawSprite(mSprite, 0, Color.White, 
                Units.ToDisplayUnits(mBody.Position), mBody.Rotation, 
                Vector2.One, mSprite.Origin, SpriteEffects.None, 0f);
        }

        #endregion
    }
}
