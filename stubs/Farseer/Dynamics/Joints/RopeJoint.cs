// Stand-in for Farseer Physics' RopeJoint, written from the game's callers in src/.

using Microsoft.Xna.Framework;

namespace Farseer.Dynamics.Joints
{
    /// <summary>
    /// Keeps the two anchors no farther apart than MaxLength.
    /// </summary>
    public class RopeJoint : Joint
    {
        public RopeJoint(Body bodyA, Body bodyB, Vector2 localAnchorA, Vector2 localAnchorB)
            : base(bodyA, bodyB, localAnchorA, localAnchorB)
        {
        }

        public float MaxLength { get; set; }

        protected override float GetError(float distance)
        {
            return distance - MaxLength;
        }
    }
}
