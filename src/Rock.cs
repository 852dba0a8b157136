/*
 * Builds one static rock obstacle of a given RockType. The constructor derives a bounding box
 * centred on the given position from sizes fixed per type. It then creates a compound-polygon
 * physics body from the matching vertex set held by the RockManager. The body starts disabled, so
 * it takes part in collisions only after Enabled is set to true. Draw places the sprite at the
 * body's position converted to display units, shifted back by the sprite origin.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Farseer.Dynamics;
using Farseer.Factories;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Vector2 = Microsoft.Xna.Framework.Vector2;

namespace LorreNor.KingSwing {
    /// <summary>
    /// Pairs a physics body with a box and offset that are computed once in the constructor; Type,
    /// BoundingBox and Offset have private setters and are only assigned there.
    /// </summary>
    public class Rock {
        #region Fields

        /// <summary>
        /// Created in the constructor and held by this rock; Position and Draw read it, and Enabled
        /// writes to it.
        /// </summary>
        private Body mBody;

        #endregion

        #region Initialization

        public Rock(RockManager manager, Vector2 position, RockType type) {
            // Collision boxes are determined from graphics size, NOT collision size
            // This leaves room for surfaces
            Type = type;
            // Each box is centred on position: X and Y step back by half the width and height. For
            // Large at (10, 20), the box starts at (8, 17.5) and is 4 wide and 5 tall. A type not
            // listed here leaves BoundingBox at its default value.
            switch (type) {
                case RockType.Large:
                    BoundingBox = new RectangleF(position.X - 2, position.Y - 2.5f, 4, 5);
                    break;

                case RockType.LargeAlt:
                    BoundingBox = new RectangleF(position.X - 2, position.Y - 2, 4, 4);
                    break;

                case RockType.Medium:
                    BoundingBox = new RectangleF(position.X - 2, position.Y - 1.5f, 4, 3);
                    break;

                case RockType.MediumAlt:
                    BoundingBox = new RectangleF(position.X - 1.5f, position.Y - 2, 3, 4);
                    break;

                case RockType.Small:
                    BoundingBox = new RectangleF(position.X - 1.5f, position.Y - 1.5f, 3, 3);
                    break;

                case RockType.SmallAlt:
                    BoundingBox = new RectangleF(position.X - 1, position.Y - 1.5f, 2, 3);
                    break;

                case RockType.Tiny:
                    BoundingBox = new RectangleF(position.X - 1, position.Y - 1, 2, 2);
                    break;

                case RockType.TinyAlt:
                    BoundingBox = new RectangleF(position.X - 0.5f, position.Y - 1, 1, 2);
                    break;

                case RockType.Breather:
                    BoundingBox = new RectangleF(position.X - 4, position.Y - 1, 8, 2);
                    break;
            }

            // The top-left corner of the box; for the Large example it is (8, 17.5).
            Offset = new Vector2(BoundingBox.X, BoundingBox.Y);

            // Create the collision body
            List<Farseer.Common.Vertices> vertices = null;
            // The vertex set must match the type chosen in the switch above, so a new RockType
            // needs a case in both switches and a vertex list on RockManager.
            switch (type) {
                case RockType.Large:
                    vertices = manager.LargeVertices;
                    break;

                case RockType.LargeAlt:
                    vertices = manager.LargeAltVertices;
                    break;

                case RockType.Medium:
                    vertices = manager.MediumVertices;
                    break;

                case RockType.MediumAlt:
                    vertices = manager.MediumAltVertices;
                    break;

                case RockType.Small:
                    vertices = manager.SmallVertices;
                    break;

                case RockType.SmallAlt:
                    vertices = manager.SmallAltVertices;
                    break;

                case RockType.Tiny:
                    vertices = manager.TinyVertices;
                    break;

                case RockType.TinyAlt:
                    vertices = manager.TinyAltVertices;
                    break;

                case RockType.Breather:
                    vertices = manager.BreatherVertices;
                    break;
            }

            // Creates the body in the shared gameplay world with density 1000 at the rock's
            // position. It is then made static and disabled, so it neither moves nor collides
            // until Enabled is set.
            mBody = BodyFactory.CreateCompoundPolygon(GameplayManager.World, vertices, 1000, position);
            mBody.BodyType = BodyType.Static;
            mBody.Enabled = false;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets a value indicating whether the rock's body is enabled.
        /// </summary>
        /// <value><c>true</c> if enabled; otherwise, <c>false</c>.</value>
        public bool Enabled {
            // Write-only; it toggles whether the body takes part in the physics simulation.
            set { mBody.Enabled = value; }
        }

        /// <summary>
        /// Gets the position.
        /// </summary>
        /// <value>The position.</value>
        public Vector2 Position {
            // Read live from the body rather than kept from the constructor argument.
            get { return mBody.Position; }
        }

        /// <summary>
        /// Gets the offset of the bounding box.
        /// </summary>
        /// <value>The offset.</value>
        public Vector2 Offset { get; private set; }

        /// <summary>
        /// Gets the type.
        /// </summary>
        /// <value>The type.</value>
        public RockType Type { get; private set; }

        /// <summary>
        /// Gets the bounding box.
        /// </summary>
        /// <value>The bounding box.</value>
        public RectangleF BoundingBox { get; private set; }

        #endregion

        #region Methods

        /// <summary>
        /// Draws the rock with the specified graphics utility.
        /// </summary>
        /// <param name="graphics">The graphics utility.</param>
        /// <param name="sprite">The rock sprite.</param>
        public void Draw(Graphics graphics, Sprite sprite) {
            // Converts the body position to display units and subtracts the sprite origin; the
            // sprite is drawn unrotated and untinted.
            graphics.DrawSprite(sprite, 0, Color.White, Units.ToDisplayUnits(mBody.Position) - sprite.Origin);
        }

        #endregion
    }
}
