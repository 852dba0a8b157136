// Stand-in for Farseer Physics' Body, written from the game's callers in src/. Bodies only
// translate: rotation is kept as set and never integrated.

using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Farseer.Dynamics.Contacts;

namespace Farseer.Dynamics
{
    /// <summary>
    /// How a body takes part in the simulation.
    /// </summary>
    public enum BodyType
    {
        Static,
        Dynamic
    }

    /// <summary>
    /// Called when a fixture of the body starts touching another; ownFixture is the body's own.
    /// The return value is not used, since touching bodies never push each other.
    /// </summary>
    public delegate bool OnCollisionEventHandler(Fixture ownFixture, Fixture otherFixture, Contact contact);

    /// <summary>
    /// A rigid body made of fixtures. Positions are in simulation units.
    /// </summary>
    public class Body
    {
        #region Fields

        internal readonly List<Fixture> mFixtures = new List<Fixture>();
        internal Vector2 mOldPosition;
        internal Vector2 mSubstepPosition;
        private Vector2 mLinearVelocity;
        private Category mCollisionCategories = Category.Cat1;
        private Category mCollidesWith = Category.All;

        #endregion

        #region Events

        public event OnCollisionEventHandler OnCollision;

        #endregion

        #region Initialization

        internal Body(World world)
        {
            Enabled = true;
            Awake = true;
            world.mBodies.Add(this);
        }

        #endregion

        #region Properties

        public Vector2 Position { get; set; }
        public float Rotation { get; set; }
        public BodyType BodyType { get; set; }
        public bool Enabled { get; set; }
        public bool IgnoreGravity { get; set; }
        public bool FixedRotation { get; set; }
        public bool Awake { get; set; }

        /// <summary>
        /// Setting a non-zero velocity wakes the body.
        /// </summary>
        public Vector2 LinearVelocity
        {
            get { return mLinearVelocity; }
            set
            {
                mLinearVelocity = value;
                if (value != Vector2.Zero)
                    Awake = true;
            }
        }

        /// <summary>
        /// Sets the category of every fixture.
        /// </summary>
        public Category CollisionCategories
        {
            get { return mCollisionCategories; }
            set
            {
                mCollisionCategories = value;
                foreach (Fixture fixture in mFixtures)
                    fixture.CollisionCategories = value;
            }
        }

        /// <summary>
        /// Sets the categories every fixture touches.
        /// </summary>
        public Category CollidesWith
        {
            get { return mCollidesWith; }
            set
            {
                mCollidesWith = value;
                foreach (Fixture fixture in mFixtures)
                    fixture.mCollidesWith = value;
            }
        }

        /// <summary>
        /// Area times density over the fixtures.
        /// </summary>
        internal float Mass
        {
            get
            {
                float mass = 0f;
                foreach (Fixture fixture in mFixtures)
                    mass += fixture.Area * fixture.mDensity;
                return mass;
            }
        }

        /// <summary>
        /// Whether the world moves the body: enabled, awake and dynamic.
        /// </summary>
        internal bool IsMoving
        {
            get { return Enabled && Awake && BodyType == BodyType.Dynamic; }
        }

        /// <summary>
        /// One over the mass for a moving body; zero for a body that does not yield.
        /// </summary>
        internal float InverseMass
        {
            get { return IsMoving ? 1f / Mass : 0f; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Adds impulse / mass to the velocity of a dynamic body and wakes it.
        /// </summary>
        public void ApplyLinearImpulse(Vector2 impulse)
        {
            if (BodyType != BodyType.Dynamic)
                return;
            mLinearVelocity += impulse / Mass;
            Awake = true;
        }

        public void ResetDynamics()
        {
            mLinearVelocity = Vector2.Zero;
        }

        public Vector2 GetLocalPoint(Vector2 worldPoint)
        {
            return Rotate(worldPoint - Position, -Rotation);
        }

        internal Vector2 GetWorldPoint(Vector2 localPoint)
        {
            return Position + Rotate(localPoint, Rotation);
        }

        internal void RaiseCollision(Fixture ownFixture, Fixture otherFixture, Contact contact)
        {
            if (OnCollision != null)
                OnCollision(ownFixture, otherFixture, contact);
        }

        private static Vector2 Rotate(Vector2 v, float angle)
        {
            float c = (float)Math.Cos(angle), s = (float)Math.Sin(angle);
            return new Vector2(c * v.X - s * v.Y, s * v.X + c * v.Y);
        }

        #endregion
    }
}
