/*
 * Keeps a pooled set of piranhas that Spawn places in rows around the player's horizontal
 * position, then moves them up or down together and draws them. Spawn fills the piranha pool from
 * GameplayManager state, each Update shifts every piranha by the same vertical step and advances
 * its own animation, and Release resets the cluster so it can be reused from a pool.
 */
using Microsoft.Xna.Framework;

namespace LorreNor.KingSwing
{
    public class PiranhaCluster : IPoolable
    {
        #region Fields

        public const float Speed = 4;
        /// <summary>
        /// The capacity of 16 matches Spawn, which takes exactly 16 piranhas: four per pass over
        /// four passes.
        /// </summary>
        private Pool<Piranha> mPiranhas = new Pool<Piranha>(16);

        public float ClusterMovement;
        public bool IsRaising;

        #endregion

        #region Public Methods

        public void Update(float deltaTime)
        {
            // This step is in unconverted units, and IsRaising flips its sign so Y decreases. For
            // example, 4 units/s over a 0.5 s frame gives 2, or -2 when raising.
            float movement = Speed * (IsRaising ? -1 : 1) * deltaTime;
            // ClusterMovement totals these steps in the same unconverted units, not in display
            // units.
            ClusterMovement += movement;
            for (int index = 0; index < mPiranhas.Count; index++)
            {
                Piranha piranha = mPiranhas[index];
                // The step is converted before it is added because Spawn stores piranha positions
                // in display units.
                piranha.Position += new Vector2(0, Units.ToDisplayUnits(movement));
                piranha.Update(deltaTime);
            }
        }

        public void Draw(Graphics graphics)
        {
            for (int index = 0; index < mPiranhas.Count; index++)
            {
                Piranha piranha = mPiranhas[index];
                graphics.DrawSprite(piranha.Sprite, piranha.Frame, Color.White, piranha.Position);
            }
        }

        public void Spawn()
        {
            PiranhaManager manager = GameplayManager.PiranhaManager;
            var playerPosition = GameplayManager.Player.Position;
            // Player X is converted so it matches the display-unit positions given to each
            // piranha.
            float playerX = Units.ToDisplayUnits(playerPosition.X);

            float pileY = KingSwing.DisplayScreensHigh;
            for (int index = 1; index <= 4; index++)
            {
                // Each pass puts two piranhas left of the player and two right, index*20 away with
                // up to 10 jitter, one 25–50 and one 50–75 less than pileY. For index 3 the left
                // pair centers near playerX - 60.
                Piranha piranha1 = mPiranhas.Next();
                piranha1.Position = new Vector2(playerX - index * 20 + RNG.NextFloat(-10, 10), pileY - RNG.NextFloat(25, 50));
                piranha1.Sprite = manager.PiranhaSprites[RNG.Next(4)];
                // A random start time up to 0.15 staggers the animation frames between piranhas.
                piranha1.ElapsedFrameTime = RNG.NextFloat(0, .15f);

                Piranha piranha2 = mPiranhas.Next();
                piranha2.Position = new Vector2(playerX - index * 20 + RNG.NextFloat(-10, 10), pileY - RNG.NextFloat(50, 75));
                piranha2.Sprite = manager.PiranhaSprites[RNG.Next(4)];
                piranha2.ElapsedFrameTime = RNG.NextFloat(0, .15f);

                Piranha piranha3 = mPiranhas.Next();
                piranha3.Position = new Vector2(playerX + index * 20 + RNG.NextFloat(-10, 10), pileY - RNG.NextFloat(25, 50));
                piranha3.Sprite = manager.PiranhaSprites[RNG.Next(4)];
                piranha3.ElapsedFrameTime = RNG.NextFloat(0, .15f);

                Piranha piranha4 = mPiranhas.Next();
                piranha4.Position = new Vector2(playerX + index * 20 + RNG.NextFloat(-10, 10), pileY - RNG.NextFloat(50, 75));
                piranha4.Sprite = manager.PiranhaSprites[RNG.Next(4)];
                piranha4.ElapsedFrameTime = RNG.NextFloat(0, .15f);
            }
        }

        #endregion

        #region Pool Members

        public void Release()
        {
            // Resetting everything lets a pooled cluster start with zero movement, not raising and
            // with no piranhas until its next Spawn.
            ClusterMovement = 0;
            IsRaising = false;
            mPiranhas.Clear();
        }

        #endregion
    }
}
