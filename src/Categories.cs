/*
 * Gives the game's physics objects named collision categories by mapping each name onto one of the
 * physics engine's Category values. Rock through Bird map onto Cat1 through Cat8, while None and
 * All pass through unchanged.
 */
using Farseer.Dynamics;

namespace LorreNor.KingSwing
{
    public class Categories
    {
        public static Category None
        {
            get { return Category.None; }
        }
        public static Category All
        {
            get { return Category.All; }
        }
        /// <summary>
        /// Each named category maps to a different Cat value, so no two names share a category.
        /// </summary>
        public static Category Rock
        {
            get { return Category.Cat1; }
        }
        public static Category Rope
        {
            get { return Category.Cat2; }
        }
        public static Category Player
        {
            get { return Category.Cat3; }
        }
        public static Category Ground
        {
            get { return Category.Cat4; }
        }
        public static Category DeathThreshold
        {
            get { return Category.Cat5; }
        }
        public static Category PiranhaThreshold
        {
            get { return Category.Cat6; }
        }
        public static Category Blood
        {
            get { return Category.Cat7; }
        }
        public static Category Bird
        {
            get { return Category.Cat8; }
        }
        
    }
}
