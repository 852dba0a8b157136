/*
 * Converts between simulation and display units for floats, vectors and rectangles at a fixed
 * scale of 50 display units per simulation unit. Every ToDisplayUnits overload multiplies by 50,
 * and every ToSimUnits overload multiplies by 0.02.
 */
using Microsoft.Xna.Framework;

namespace LorreNor.KingSwing
{
    public class Units
    {
        public const float DisplayToSimUnitRatio = 50.0f;
        /// <summary>
        /// Equals 1/50 = 0.02 and is the factor for going from display to simulation units, so 100
        /// display units become 2.
        /// </summary>
        public const float SimToDisplayUnitRatio = 1 / DisplayToSimUnitRatio;

        public static float ToDisplayUnits(float simUnits)
		{
			return (DisplayToSimUnitRatio * simUnits);
		}

		public static Vector2 ToDisplayUnits(Vector2 simUnits)
		{
			return (DisplayToSimUnitRatio * simUnits);
		}

        /// <summary>
        /// The input components are already whole numbers, so scaling up by 50 keeps them exact.
        /// </summary>
        public static Rectangle ToDisplayUnits(Rectangle simUnits)
        {
            return new Rectangle(
                (int)(DisplayToSimUnitRatio * simUnits.X),
                (int)(DisplayToSimUnitRatio * simUnits.Y),
                (int)(DisplayToSimUnitRatio * simUnits.Width),
                (int)(DisplayToSimUnitRatio * simUnits.Height));
        }

        public static RectangleF ToDisplayUnits(RectangleF simUnits)
        {
            return new RectangleF(
                DisplayToSimUnitRatio * simUnits.X,
                DisplayToSimUnitRatio * simUnits.Y,
                DisplayToSimUnitRatio * simUnits.Width,
                DisplayToSimUnitRatio * simUnits.Height);
        }

        public static float ToSimUnits(float displayUnits)
		{
			return (SimToDisplayUnitRatio * displayUnits);
        }

        public static Vector2 ToSimUnits(Vector2 displayUnits)
        {
            return (SimToDisplayUnitRatio * displayUnits);
        }

        /// <summary>
        /// Each component is truncated toward zero after scaling, so small rectangles collapse:
        /// (75, 120, 30, 10) becomes (1, 2, 0, 0).
        /// </summary>
        public static Rectangle ToSimUnits(Rectangle displayUnits)
        {
            return new Rectangle(
                (int)(SimToDisplayUnitRatio * displayUnits.X),
                (int)(SimToDisplayUnitRatio * displayUnits.Y),
                (int)(SimToDisplayUnitRatio * displayUnits.Width),
                (int)(SimToDisplayUnitRatio * displayUnits.Height));
        }

        public static RectangleF ToSimUnits(RectangleF displayUnits)
        {
            return new RectangleF(
                SimToDisplayUnitRatio * displayUnits.X,
                SimToDisplayUnitRatio * displayUnits.Y,
                SimToDisplayUnitRatio * displayUnits.Width,
                SimToDisplayUnitRatio * displayUnits.Height);
        }
    }
}
