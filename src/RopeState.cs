/*
 * Enumerates rope states as values 0 to 3, with None at 0, so an unset RopeState field reads as
 * None.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Farseer.Dynamics;
using Farseer.Dynamics.Joints;
using Farseer.Collision;
using Farseer.Factories;
using KeyboardState = Microsoft.Xna.Framework.Input.KeyboardState;
using Keys = Microsoft.Xna.Framework.Input.Keys;

namespace LorreNor.KingSwing
{
    public enum RopeState
    {
        None,
        Shooting,
        Retracting,
        Connected
    }
}
