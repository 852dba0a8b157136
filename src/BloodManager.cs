/*
 * Loads ten blood sprites once, then on each Spawn bursts a random number of droplets out from the
 * player's position in random directions. Droplets come from a pool of 60 that Remove and Reset
 * return them to, and Draw walks the pool's entries.
 */
namespace LorreNor.KingSwing {
    #region Using Statements
    using System;
    using Microsoft.Xna.Framework;
    #endregion
    
    public class BloodManager {
        private Sprite[] mBloodSprites = new Sprite[10];
        private Pool<BloodDroplet> mDroplets = new Pool<BloodDroplet>(60);

        public BloodManager() {
            for (int i = 0; i < 10; i++) {
                Texture texture = Texture.Load("Environment/Blood/Blood" + (i + 1));
                // The origin is half the texture size, so each splat is centred on its middle and
                // rotates about it.
                mBloodSprites[i] = new Sprite(null, texture, texture.Size, texture.Size / 2f);
            }
        }

        public Sprite GetSprite(int index) {
            return mBloodSprites[index];
        }

        public void Spawn() {
            int count = RNG.Next(30, 60);

            for (int i = 0; i < count; i++) {
                float angle = MathHelper.ToRadians(RNG.Next(0, 360));
                // A whole-degree angle becomes a unit vector, and that one vector sets both the
                // start offset from the player (a random 0.1 to 1 along it) and the fixed 0.2
                // impulse.
                Vector2 direction = new Vector2((float)Math.Cos(angle), (float)Math.Sin(angle));
                BloodDroplet droplet = mDroplets.Next();
                droplet.SpriteID = RNG.Next(10);
                droplet.Position = GameplayManager.Player.Position + direction * RNG.NextFloat(0.1f, 1f);
                droplet.Rotation = angle;
                droplet.ApplyLinearImpulse(direction * 0.2f);
                droplet.Enabled = true;
            }
        }

        public void Remove(BloodDroplet droplet) {
            mDroplets.Release(droplet);
        }

        public void Reset() {
            mDroplets.Clear();
        }

        public void Draw(Graphics graphics) {
            for (int i = 0; i < mDroplets.Count; i++)
                mDroplets[i].Draw(graphics);
        }
    } // LorreNor.KingSwing.BloodManager class
} // LorreNor.KingSwing namespace
