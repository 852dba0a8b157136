// Stand-in for Farseer Physics' joint base, written from the game's callers in src/.

using Microsoft.Xna.Framework;

namespace Farseer.Dynamics.Joints
{
    /// <summary>
    /// Ties a point on one body to a point on another. The world moves the bodies to satisfy it,
    /// each in proportion to its inverse mass.
    /// </summary>
    public abstract class Joint
    {
        #region Initialization

        protected Joint(Body bodyA, Body bodyB, Vector2 localAnchorA, Vector2 localAnchorB)
        {
            BodyA = bodyA;
            BodyB = bodyB;
            LocalAnchorA = localAnchorA;
            LocalAnchorB = localAnchorB;
        }

        #endregion

        #region Properties

        internal Body BodyA { get; private set; }
        internal Body BodyB { get; private set; }
        internal Vector2 LocalAnchorA { get; private set; }
        internal Vector2 LocalAnchorB { get; private set; }

        public Vector2 WorldAnchorA
        {
            get { return BodyA.GetWorldPoint(LocalAnchorA); }
        }

        public Vector2 WorldAnchorB
        {
            get { return BodyB.GetWorldPoint(LocalAnchorB); }
        }

        #endregion

        #region Methods

        /// <summary>
        /// How far the anchors must close along their separation to satisfy the joint; zero or
        /// less when it already holds.
        /// </summary>
        protected abstract float GetError(float distance);

        /// <summary>
        /// Moves both bodies to close the error, unless neither body yields.
        /// </summary>
        internal void SolvePosition()
        {
            if (!BodyA.Enabled || !BodyB.Enabled)
                return;
            float wA = BodyA.InverseMass, wB = BodyB.InverseMass;
            Vector2 separation = WorldAnchorB - WorldAnchorA;
            float distance = separation.Length();
            float error = GetError(distance);
            if (wA + wB == 0f || error <= 0f)
                return;
            Vector2 correction = separation * (error / distance / (wA + wB));
            BodyA.Position += correction * wA;
            BodyB.Position -= correction * wB;
        }

        #endregion
    }
}
