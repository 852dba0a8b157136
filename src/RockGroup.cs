namespace LorreNor.KingSwing
{
    #region Using Statements

    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Audio;
    using Microsoft.Xna.Framework.Content;
    using Microsoft.Xna.Framework.GamerServices;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework.Input;
    using Microsoft.Xna.Framework.Media;
    #endregion

    /// <summary>
    /// A set of rocks treated as one unit, with a combined bounding box.
    /// </summary>
    public class RockGroup
    {
        #region Properties

        public List<Rock> Rocks { get; private set; }
        public RockGroupType Type { get; private set; }
        public RectangleF BoundingBox { get; private set; }
        #endregion

        #region Constructor

        public RockGroup(Rock[] rocks, RockGroupType type)
        {
            if (rocks == null)
                throw new ArgumentNullException("rocks");
            // The box needs at least one rock; with none, firstRock and lastRock would stay null.
            if (rocks.Length == 0)
                throw new ArgumentException("there must be at least one rock");

            this.Rocks = new List<Rock>(rocks);
            this.Type = type;

            // calculate group bounding box
            RectangleF groupBounds = new RectangleF(float.MaxValue, float.MaxValue, 0, 0);
            float right = float.MinValue;

            Rock firstRock = null;
            Rock lastRock = null;

            foreach(Rock r in rocks) {
                groupBounds.X = Math.Min(groupBounds.X, r.BoundingBox.X);
                groupBounds.Y = Math.Min(groupBounds.Y, r.BoundingBox.Y);
                right = Math.Max(right, r.BoundingBox.Right);
                // firstRock is the topmost rock by box Y, and lastRock the one whose box reaches
                // lowest, by its bottom edge.
                if(firstRock == null || (firstRock != null && r.BoundingBox.Y < firstRock.BoundingBox.Y)) {
                    firstRock = r;
                }
                if(lastRock == null || (lastRock != null && r.BoundingBox.Y + r.BoundingBox.Height > lastRock.BoundingBox.Y + lastRock.BoundingBox.Height)) {
                    lastRock = r;
                }
            }

            groupBounds.Width = right - groupBounds.Left;
            // Height runs from the top rock's top edge to the lowest bottom edge. Example: tops at
            // 2 and 10, the lower rock 3 tall, height is 11.
            groupBounds.Height = lastRock.BoundingBox.Y - firstRock.BoundingBox.Y + lastRock.BoundingBox.Height;

            this.BoundingBox = groupBounds;
        }

        #endregion
    }
}
