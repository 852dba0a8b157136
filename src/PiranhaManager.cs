/*
 * Spawns piranha clusters from a pool, rate-limited by a short cooldown, and retires each cluster
 * once it has risen and then sunk back. SpawnCluster starts a rising cluster and locks spawning.
 * Update advances the cooldown and every cluster, flipping a cluster's direction each time its
 * movement reaches magnitude 1 and releasing it on the second flip.
 */
using LorreNor.KingSwing.Audio;
namespace LorreNor.KingSwing {
    #region Using Statements
    using System;
    using Microsoft.Xna.Framework;
    #endregion

    public class PiranhaManager {
        private float mElapsedSpawnTimer = 0f;

        public const float RemoveThreshold = 51.2f;
        /// <summary>
        /// Seconds of cooldown after a spawn; at 60 updates per second that is about 12 updates.
        /// </summary>
        public const float MultiClusterDelay = 0.2f;

        private Pool<PiranhaCluster> mClusters = new Pool<PiranhaCluster>(100);
        private Sprite[] mPiranhaSprites = new Sprite[4];

        public Sprite[] PiranhaSprites {
            get {
                return mPiranhaSprites;
            }
        }

        public PiranhaManager() {
            mPiranhaSprites[0] = new Sprite(null, Texture.Load("Creature/Piranha/Piranha1"), Vector2.Zero, new Vector2(64f), new Vector2(32f), 2, true);
            mPiranhaSprites[1] = new Sprite(null, Texture.Load("Creature/Piranha/Piranha2"), Vector2.Zero, new Vector2(64f), new Vector2(32f), 4, true);
            mPiranhaSprites[2] = new Sprite(null, Texture.Load("Creature/Piranha/Piranha3"), Vector2.Zero, new Vector2(64f), new Vector2(32f), 4, true);
            mPiranhaSprites[3] = new Sprite(null, Texture.Load("Creature/Piranha/Piranha4"), Vector2.Zero, new Vector2(64f), new Vector2(32f), 4, true);
            CanSpawnAttackCluster = true;
        }

        public bool CanSpawnAttackCluster { get; private set; }

        /// <summary>
        /// Does not check CanSpawnAttackCluster itself; callers read it to respect the cooldown.
        /// </summary>
        public void SpawnCluster() {
            PiranhaCluster cluster = mClusters.Next();
            cluster.IsRaising = true;
            cluster.Spawn();
            CanSpawnAttackCluster = false;
        }

        public void Update(float deltaTime) {
            if (CanSpawnAttackCluster == false) {
                // The timer only runs while spawning is locked, and it restarts at zero, dropping
                // any overshoot past the delay.
                mElapsedSpawnTimer += deltaTime;

                if (mElapsedSpawnTimer >= PiranhaManager.MultiClusterDelay) {
                    mElapsedSpawnTimer = 0f;
                    CanSpawnAttackCluster = true;
                }
            }

            for (int i = 0; i < mClusters.Count; i++) {
                PiranhaCluster cluster = mClusters[i];

                cluster.Update(deltaTime);

                // The first crossing turns a raising cluster into a sinking one. The next crossing
                // flips it back to raising and releases it instead. The index is stepped back so
                // the same slot is checked again after the release.
                if (Math.Abs(cluster.ClusterMovement) >= 1f) {
                    cluster.IsRaising = !cluster.IsRaising;

                    if (cluster.IsRaising) {
                        mClusters.Release(cluster);
                        i--;
                    }
                }
            }
        }

        public void Draw(Graphics graphics) {
            for (int i = 0; i < mClusters.Count; i++)
                mClusters[i].Draw(graphics);
        }

        public void Clear() {
            mClusters.Clear();
        }
    } // LorreNor.KingSwing.PiranhaManager class
} // LorreNor.KingSwing namespace
