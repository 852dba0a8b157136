/*
 * Holds a checkpoint's position and distance traveled, resets both when returned to a pool through
 * IPoolable, and compares two checkpoints by reference first and then by exact equality of both
 * values.
 */
using System;

using Microsoft.Xna.Framework;

namespace LorreNor.KingSwing
{
    /// <summary>
    /// Summary description for Checkpoint.
    /// </summary>
    public class Checkpoint : IPoolable, IEquatable<Checkpoint>
    {
        public Vector2 Position;
        public float DistanceTraveled;

        public void Release()
        {
            // Resets to fixed values so a reused instance carries nothing over from its previous
            // use.
            Position = new Vector2(0, -1000);
            DistanceTraveled = 0;
        }

        public bool Equals(Checkpoint other)
        {
            if (object.ReferenceEquals(this, other))
                return true;

            if (object.ReferenceEquals(other, null))
                return false;

            if (Position == other.Position && DistanceTraveled == other.DistanceTraveled)
                return true;

            return false;
        }
    }
}
