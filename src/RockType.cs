/*
 * Enumerates rock variants: four sizes, each paired with an Alt form, plus Breather.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Farseer.Dynamics;
using Farseer.Dynamics.Joints;
using Farseer.Collision;
using Farseer.Factories;

namespace LorreNor.KingSwing
{
    public enum RockType
    {
        Large,
        LargeAlt,
        Medium,
        MediumAlt,
        Small,
        SmallAlt,
        Tiny,
        TinyAlt,
        /// <summary>
        /// Breather is the one value with no Alt counterpart.
        /// </summary>
        Breather
    }
}
