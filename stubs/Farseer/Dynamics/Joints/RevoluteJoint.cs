// Stand-in for Farseer Physics' RevoluteJoint, written from the game's callers in src/.

using Microsoft.Xna.Framework;

namespace Farseer.Dynamics.Joints
{
    /// <summary>
    /// Pins the two anchors together. The angle limits are kept but not enforced, since bodies
    /// do not rotate.
    /// </summary>
    public class RevoluteJoint : Joint
    {
        public RevoluteJoint(Body bodyA, Body bodyB, Vector2 localAnchorA, Vector2 localAnchorB)
            : base(bodyA, bodyB, localAnchorA, localAnchorB)
        {
        }

        public float LowerLimit { get; set; }
        public float UpperLimit { get; set; }
        public bool LimitEnabled { get; set; }

        protected override float GetError(float distance)
        {
            return distance;
        }
    }
}
