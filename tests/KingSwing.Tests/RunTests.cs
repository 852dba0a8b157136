using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Farseer.Dynamics;
using Farseer.Dynamics.Joints;
using LorreNor.KingSwing.HighScores;
using Stubs.Gamepad;
using Xunit;

namespace LorreNor.KingSwing.Tests
{
    /// <summary>
    /// Jobs 5 to 11: the endless run (vine, swing, launch, bird, lake), the trial limit, time
    /// attack, ropes, night, pause and game over; issue 4's vine and lake through the game's own
    /// classes and issue 3's Overlay.
    /// </summary>
    public class RunTests
    {
        #region Endless

        [Fact]
        public void VineHooksTheAimedRockTheGorillaSwingsOnItAndReleaseLaunches()
        {
            GameHarness.StartRun(0, false);
            VirtualGamepad.Stick(0.7071f, 0.7071f);
            GameHarness.Frames(2);
            Vector2 rock = StandBelowLeftOfRock();
            ShootHeldVine();

            Assert.Equal(RopeState.Connected, Game(() => GameplayManager.Rope.State));
            Assert.Equal(rock, Game(() => GameplayManager.Rope.ConnectedPosition));
            float maxLength = Game(() => RopeJoint().MaxLength);
            Assert.InRange(maxLength, Rope.MinRopeLength, Rope.MaxRopeLength);
            // The gorilla swings down and forward on the vine, which never stretches and leaves
            // from the grapple origin.
            float stretch = 0, offHand = 0;
            GameHarness.WaitFor(() =>
            {
                stretch = System.Math.Max(stretch, Vector2.Distance(RopeJoint().WorldAnchorA, RopeJoint().WorldAnchorB) - maxLength);
                offHand = System.Math.Max(offHand, Vector2.Distance(RopeJoint().WorldAnchorA, GameplayManager.Player.GrappleOrigin));
                return GameplayManager.Player.Body.LinearVelocity.X > 4;
            }, "the swing");
            Assert.True(stretch < 0.05f, "stretched by " + stretch);
            Assert.True(offHand < 0.001f, "the vine leaves " + offHand + " from the grapple origin");

            // A again releases: the launch impulse speeds the gorilla up and it flies on.
            float before = Game(() => GameplayManager.Player.Body.LinearVelocity.Length());
            float after = 0;
            bool launching = false;
            VirtualGamepad.Down(Buttons.A);
            GameHarness.WaitFor(() =>
            {
                after = GameplayManager.Player.Body.LinearVelocity.Length();
                launching = GameHarness.Gameplay<bool>("sIsLaunching");
                return GameplayManager.Rope.State == RopeState.Retracting;
            }, "the release");
            VirtualGamepad.Up(Buttons.A);
            Assert.True(after > before + 1.5f, "speed " + before + " -> " + after);
            Assert.True(launching);
            float released = Read<float>("sDistanceTraveled");
            GameHarness.WaitFor(() => GameplayManager.Rope.State == RopeState.None, "the vine pulled back");
            GameHarness.WaitFor(() => GameHarness.Gameplay<float>("sDistanceTraveled") > released, "the distance to grow");
        }

        [Fact]
        public void VinePullingBackHooksTheRockItMeetsAndKeepsTheLengthItHookedAt()
        {
            GameHarness.StartRun(0, false);
            // Up and back, where no rock stands: the vine misses and pulls back. The gorilla is
            // then moved beyond a rock, which the vine meets on its next step.
            VirtualGamepad.Stick(-0.7071f, 0.7071f);
            GameHarness.Frames(2);
            VirtualGamepad.Down(Buttons.A);
            Vector2 rock = Vector2.Zero;
            GameHarness.WaitFor(() =>
            {
                if (GameplayManager.Rope.State != RopeState.Retracting)
                    return false;
                rock = PutRockOnTheNextPullBackStep();
                return true;
            }, "the vine to pull back");
            VirtualGamepad.Up(Buttons.A);
            VirtualGamepad.Stick(0, 0);
            GameHarness.WaitFor(() => GameplayManager.Rope.State != RopeState.Retracting, "the vine to hook");

            Assert.Equal(RopeState.Connected, Game(() => GameplayManager.Rope.State));
            Assert.Equal(rock, Game(() => GameplayManager.Rope.ConnectedPosition));
            // Once hooked, the vine pulls back no further.
            Assert.Equal(Game(() => RopeJoint().MaxLength), Game(() => RopeField<float>("mRopeLength")));
        }

        [Fact]
        public void BirdShowsUpAfterItsWaitAndHooksOnAShortVine()
        {
            GameHarness.StartRun(0, false);
            Assert.False(Game(() => GameplayManager.Bird.IsActive));
            GameHarness.OnGame(() => GameHarness.SetGameplay("sElapsedBirdSpawnTime", GameHarness.Gameplay<float>("sBirdSpawnTime") - 0.1f));
            GameHarness.WaitFor(() => GameplayManager.Bird.IsActive, "the bird");

            // Aim up and back at the bird, a little ahead of it as it flies forward.
            VirtualGamepad.Stick(-0.7071f, 0.7071f);
            GameHarness.Frames(2);
            GameHarness.OnGame(() => PutGrappleOrigin(GameplayManager.Bird.Position + new Vector2(4.8f, 4)));
            ShootHeldVine();

            Assert.Equal(Categories.Bird, Game(() => GameplayManager.Rope.ConnectedFixture.CollisionCategories));
            Assert.Equal(2f, Game(() => RopeJoint().MaxLength));
        }

        [Fact]
        public void LakeSplashesCallsPiranhasBleedsCostsOneLifeAndRespawnsNearARock()
        {
            GameHarness.StartRun(0, false);
            GameHarness.OnGame(() =>
            {
                GameplayManager.IsGoreEnabled = true;
                GameplayManager.Player.Reset(new Vector2(100, 37));
            });
            // The piranhas come when the gorilla reaches the strip above the water, and go again
            // within a second, so they are looked for on every frame of the fall. Each is placed
            // 25 to 75 display units above the pile's base at 2160, and the cluster moves them
            // together.
            bool piranhas = false;
            float highest = float.MaxValue, lowest = float.MinValue;
            GameHarness.WaitFor(() =>
            {
                foreach (PiranhaCluster cluster in Pooled<PiranhaCluster>(GameplayManager.PiranhaManager, "mClusters"))
                {
                    piranhas = true;
                    foreach (Piranha piranha in Pooled<Piranha>(cluster, "mPiranhas"))
                    {
                        float placed = piranha.Position.Y - Units.ToDisplayUnits(cluster.ClusterMovement);
                        highest = System.Math.Min(highest, placed);
                        lowest = System.Math.Max(lowest, placed);
                    }
                }
                return GameplayManager.Player.IsDead;
            }, "the fall into the lake");
            GameHarness.Frames(5);

            // Every part of the gorilla touches the water, yet it dies once.
            Assert.Equal(4, Read<int>("sLives"));
            Assert.NotNull(Read<object>("sSplashInstance"));
            Assert.True(piranhas);
            Assert.InRange(highest, 2160 - 75 - 0.5f, lowest);
            Assert.InRange(lowest, highest, 2160 - 25 + 0.5f);
            Assert.True(Game(() => Pooled<BloodDroplet>(GameplayManager.BloodManager, "mDroplets").Any()));

            GameHarness.OnGame(() => GameHarness.SetGameplay("sElapsedDeathTime", 2.9f));
            Vector2 position = Vector2.Zero;
            GameHarness.WaitFor(() =>
            {
                position = GameplayManager.Player.Position;
                return !GameplayManager.Player.IsDead;
            }, "the respawn");
            Assert.Equal(4, Read<int>("sLives"));
            // The respawn is 3 m before the start of a rock group at most 30 m back, high up.
            Assert.InRange(position.X, 60, 100);
            Assert.True(position.Y < 5);
            Assert.Equal("Running", State());
        }

        #endregion

        #region Trial limit

        [Fact]
        public void TrialLimitStopsAnEndlessRunPast400mUntilTheTestTurnsTheTrialOff()
        {
            GameHarness.StartRun(0, false);
            PassTrialLimit();
            // Buy asks the marketplace stand-in, which stays unpaid; resume is out of reach in
            // the trial, so up from buy wraps to retry.
            GameHarness.Press(Buttons.A);
            Assert.Equal("TrialLimit", State());
            Assert.True(Game(() => Guide.IsTrialMode));
            GameHarness.Press(Buttons.DPadUp);
            GameHarness.Press(Buttons.A);
            Assert.Equal("Running", State());
            Assert.True(Game(() => GameplayManager.Player.Position.X) < 5);

            PassTrialLimit();
            using (GameHarness.FullGame())
            {
                GameHarness.Press(Buttons.DPadDown);
                GameHarness.Press(Buttons.DPadDown);
                GameHarness.Press(Buttons.A);
                GameHarness.Frames(10);
                Assert.Equal("Running", State());
                Assert.True(Read<float>("sDistanceTraveled") > 400);
            }
        }

        private static void PassTrialLimit()
        {
            GameHarness.OnGame(() => GameplayManager.Player.Reset(new Vector2(410, 10)));
            GameHarness.WaitFor(() => GameHarness.GameplayState == "TrialLimit", "the trial limit");
        }

        #endregion

        #region Full game modes

        [Fact]
        public void TimeAttackTimerCountsDownAndAtZeroTheGorillaDiesIntoGameOver()
        {
            using (GameHarness.FullGame())
            {
                GameHarness.StartRun(1, false);
                float first = Game(() => GameplayManager.TimeRemaining);
                Assert.InRange(first, 50, 60);
                GameHarness.WaitFor(() => GameplayManager.TimeRemaining <= first - 0.05f, "the timer");
                // The HUD shows the time floored to hundredths: 2.3 s as 2.30.
                Assert.Equal("2.30", Game(() =>
                {
                    StringBuilderTools.Append(2.3f, 2);
                    string shown = StringBuilderTools.Instance.ToString();
                    StringBuilderTools.Clear();
                    return shown;
                }));

                GameHarness.OnGame(() => GameHarness.SetGameplay("sTimeRemaining", 0.05f));
                GameHarness.WaitFor(() => GameplayManager.Player.IsDead, "the time-out death");
                Assert.Equal(0f, Game(() => GameplayManager.TimeRemaining));
                // Time attack has no respawn: the delay leads to game over.
                GameHarness.OnGame(() => GameHarness.SetGameplay("sElapsedDeathTime", 2.9f));
                GameHarness.WaitFor(() => GameHarness.GameplayState == "Gameover", "game over");
            }
        }

        [Fact]
        public void RopesModeSpendsOneRopePerShotWithTheStickHeldAndNoneLeftShootsNothing()
        {
            using (GameHarness.FullGame())
            {
                GameHarness.StartRun(2, false);
                Assert.Equal(10, Game(() => GameplayManager.RopesRemaining));
                // Up and back, where no rock stands.
                VirtualGamepad.Stick(-0.7071f, 0.7071f);
                GameHarness.Frames(2);
                GameHarness.Press(Buttons.A);
                Assert.Equal(9, Game(() => GameplayManager.RopesRemaining));
                GameHarness.WaitFor(() => GameplayManager.Rope.State == RopeState.None, "the vine pulled back");

                // A centred stick shoots nothing and costs nothing.
                VirtualGamepad.Stick(0, 0);
                GameHarness.Frames(2);
                GameHarness.Press(Buttons.A);
                Assert.Equal(RopeState.None, Game(() => GameplayManager.Rope.State));
                Assert.Equal(9, Game(() => GameplayManager.RopesRemaining));

                GameHarness.OnGame(() => GameHarness.SetGameplay("sRopesRemaining", 0));
                VirtualGamepad.Stick(-0.7071f, 0.7071f);
                GameHarness.Frames(2);
                GameHarness.Press(Buttons.A);
                VirtualGamepad.Stick(0, 0);
                Assert.Equal(RopeState.None, Game(() => GameplayManager.Rope.State));
                Assert.Equal(0, Game(() => GameplayManager.RopesRemaining));
            }
        }

        [Fact]
        public void NightRunDrawsNightRockArtAndTheOverlayTintsTheScene()
        {
            using (GameHarness.FullGame())
            {
                GameHarness.StartRun(0, true);
                Assert.True(Game(() => GameplayManager.IsNight));
                Vector2 rock = StandBelowLeftOfRock();
                GameHarness.Frames(2);
                GameHarness.OnGame(() =>
                {
                    RenderTarget2D scene = GameHarness.Gameplay<RenderTarget2D>("sShaderRender");
                    RenderTarget2D final = GameHarness.Gameplay<RenderTarget2D>("sFinalRender");
                    Vector2 offset = GameHarness.Gameplay<Camera>("sCamera").Offset;
                    Point onScreen = (Units.ToDisplayUnits(rock) - offset).ToPoint();
                    Assert.Equal(new Color(0x4b, 0x4d, 0x5e), Pixel(scene, onScreen));

                    // A patch of sky left of the gorilla, which the UI leaves alone.
                    Color sky = Pixel(scene, new Point(20, 360));
                    Color tinted = Pixel(final, new Point(20, 360));
                    Assert.True(tinted.R + tinted.G + tinted.B < sky.R + sky.G + sky.B - 60, sky + " -> " + tinted);
                    Assert.True(tinted.B - tinted.R > sky.B - sky.R, sky + " -> " + tinted);
                });
            }
        }

        [Fact]
        public void OverlayKeepsAPixelByDayAndMakesItDarkerAndBluerAtNight()
        {
            KingSwing game = GameHarness.Start();
            Color grey = new Color(120, 120, 120);
            Color[] result = GameHarness.OnGame(() =>
            {
                bool wasNight = GameplayManager.IsNight;
                Texture2D plain = new Texture2D(game.GraphicsDevice, 1, 1);
                plain.SetData(new[] { grey });
                RenderTarget2D target = new RenderTarget2D(game.GraphicsDevice, 1, 1);
                SpriteBatch batch = new SpriteBatch(game.GraphicsDevice);
                Effect overlay = Shader.Load("Overlay");
                Color[] pixels = new Color[2];
                for (int i = 0; i < 2; i++)
                {
                    GameplayManager.IsNight = i == 1;
                    game.GraphicsDevice.SetRenderTarget(target);
                    batch.Begin(SpriteSortMode.Immediate, BlendState.Opaque, null, null, null, overlay);
                    batch.Draw(plain, Vector2.Zero, Color.White);
                    batch.End();
                    game.GraphicsDevice.SetRenderTarget(null);
                    pixels[i] = Pixel(target, Point.Zero);
                }
                GameplayManager.IsNight = wasNight;
                batch.Dispose();
                target.Dispose();
                plain.Dispose();
                return pixels;
            });

            Assert.Equal(grey, result[0]);
            Assert.True(result[1].R + result[1].G + result[1].B < 3 * 120 - 60, result[1].ToString());
            Assert.True(result[1].B > result[1].R + 10, result[1].ToString());
        }

        #endregion

        #region Pause and game over

        [Fact]
        public void StartPausesTheRunThenResumeRetryAndModesMenuDoWhatTheySay()
        {
            GameHarness.StartRun(0, false);
            GameHarness.OnGame(() => GameplayManager.Player.Reset(new Vector2(50, 10)));
            GameHarness.Press(Buttons.Start);
            Assert.Equal("Paused", State());
            // The world stands still while paused.
            Vector2 paused = Game(() => GameplayManager.Player.Position);
            GameHarness.Frames(10);
            Assert.Equal(paused, Game(() => GameplayManager.Player.Position));

            GameHarness.Press(Buttons.A);
            Assert.Equal("Running", State());
            GameHarness.Press(Buttons.Start);
            GameHarness.Press(Buttons.DPadDown);
            GameHarness.Press(Buttons.A);
            Assert.Equal("Running", State());
            Assert.True(Game(() => GameplayManager.Player.Position.X) < 5);

            GameHarness.Press(Buttons.Start);
            GameHarness.Press(Buttons.DPadDown);
            GameHarness.Press(Buttons.DPadDown);
            GameHarness.Press(Buttons.A);
            GameHarness.WaitActive("Modes Menu");
        }

        [Fact]
        public void LivesGoneEndInGameOverWhichSavesTheScoreAndOffersShareToNobodyToo()
        {
            GameHarness.StartRun(0, false);
            GameHarness.OnGame(() =>
            {
                GameHarness.SetGameplay("sLives", 0);
                GameplayManager.Player.Reset(new Vector2(237, 37));
            });
            GameHarness.WaitFor(() => GameplayManager.Player.IsDead, "the fall into the lake");
            GameHarness.OnGame(() => GameHarness.SetGameplay("sElapsedDeathTime", 2.9f));
            GameHarness.WaitFor(() => GameHarness.GameplayState == "Gameover", "game over");
            float distance = Read<float>("sDistanceTraveled");
            Assert.InRange(distance, 237, 240);
            Assert.True(Game(() => GameplayManager.PersonalBest) >= distance);

            // With nobody signed in, up from retry wraps to share, which asks the Guide stand-in
            // to sign in; nobody does, so game over stays. Up twice more is high scores.
            GameHarness.Press(Buttons.DPadUp);
            Assert.Equal(3, Read<int>("sSelectedIndex"));
            GameHarness.Press(Buttons.A);
            Assert.Equal("Gameover", State());
            GameHarness.Press(Buttons.DPadUp);
            GameHarness.Press(Buttons.DPadUp);
            Assert.Equal(1, Read<int>("sSelectedIndex"));
            System.DateTime chosen = System.DateTime.UtcNow.AddSeconds(-1);
            GameHarness.Press(Buttons.A);
            GameHarness.WaitActive("HighScore");
            TopScoreEntry[] scores = Game(() => KingSwing.ScoreManager.GetScores(HighscoreTable.Endless, HighscoreTableFilter.Local, 100, 0).Entries);
            // Share and high scores both saved the run; the table holds it once.
            Assert.Single(scores, entry => entry != null && entry.Score == (int)distance);
            Assert.True(File.GetLastWriteTimeUtc(GameHarness.ScoreFile) >= chosen);
        }

        #endregion

        #region Helpers

        private static T Game<T>(System.Func<T> step)
        {
            return GameHarness.OnGame(step);
        }

        private static T Read<T>(string field)
        {
            return Game(() => GameHarness.Gameplay<T>(field));
        }

        private static string State()
        {
            return Game(() => GameHarness.GameplayState);
        }

        private static RopeJoint RopeJoint()
        {
            return RopeField<RopeJoint>("mRopeJoint");
        }

        private static T RopeField<T>(string field)
        {
            return GameHarness.Field<T>(GameplayManager.Rope, field);
        }

        private static IEnumerable<T> Pooled<T>(object owner, string pool) where T : IPoolable, new()
        {
            Pool<T> items = GameHarness.Field<Pool<T>>(owner, pool);
            for (int i = 0; i < items.Count; i++)
                yield return items[i];
        }

        private static Color Pixel(RenderTarget2D target, Point point)
        {
            Color[] pixel = new Color[1];
            target.GetData(0, new Rectangle(point.X, point.Y, 1, 1), pixel, 0, 1);
            return pixel[0];
        }

        /// <summary>
        /// Moves the whole gorilla, standing upright, so that its grapple origin is at the point.
        /// </summary>
        private static void PutGrappleOrigin(Vector2 point)
        {
            Player player = GameplayManager.Player;
            player.Reset(Vector2.Zero);
            player.Reset(point - player.GrappleOrigin);
        }

        /// <summary>
        /// The rocks of the visible course.
        /// </summary>
        private static IEnumerable<Rock> VisibleRocks()
        {
            IList chunks = GameHarness.Field<IList>(GameplayManager.RockManager, "mVisibleChunks");
            foreach (Chunk chunk in chunks)
                for (int i = 0; i < chunk.Count; i++)
                    foreach (Rock rock in chunk[i].Rocks)
                        yield return rock;
        }

        /// <summary>
        /// The first rock the segment enters and where, or null.
        /// </summary>
        private static Body FirstRock(Vector2 from, Vector2 to, out Vector2 point)
        {
            Body first = null;
            Vector2 entered = Vector2.Zero;
            GameplayManager.World.RayCast((fixture, hit, normal, fraction) =>
            {
                if (fixture.CollisionCategories != Categories.Rock)
                    return -1;
                first = fixture.Body;
                entered = hit;
                return 0;
            }, from, to);
            point = entered;
            return first;
        }

        /// <summary>
        /// Moves the gorilla 5 m down and 5 m back from a rock of the visible course that nothing
        /// hides from there, so that the stick held up and forward aims at it; returns the rock's
        /// position.
        /// </summary>
        private static Vector2 StandBelowLeftOfRock()
        {
            return Game(() =>
            {
                foreach (Rock rock in VisibleRocks())
                {
                    Vector2 origin = rock.Position + new Vector2(-5, 5);
                    if (rock.Position.Y < 15 || rock.Position.Y > 32 || GameplayManager.World.TestPoint(origin) != null)
                        continue;
                    Vector2 point;
                    Body first = FirstRock(origin, rock.Position, out point);
                    if (first != null && first.Position == rock.Position)
                    {
                        PutGrappleOrigin(origin);
                        return rock.Position;
                    }
                }
                Assert.Fail("no rock to aim at in view");
                return Vector2.Zero;
            });
        }

        /// <summary>
        /// Inside the game loop, with the vine pulling back: moves the gorilla onto the line from
        /// the vine's aim point through a rock, beyond the rock, so that the vine's next step
        /// crosses the side of the rock that faces the aim point; returns the rock's position.
        /// </summary>
        private static Vector2 PutRockOnTheNextPullBackStep()
        {
            Vector2 aim = RopeField<Vector2>("mDestination");
            float length = RopeField<float>("mRopeLength");
            foreach (Rock rock in VisibleRocks())
            {
                Vector2 side;
                Body first = FirstRock(aim, rock.Position, out side);
                Vector2 origin = side + Vector2.Normalize(side - aim) * (length - Rope.SectionLength / 2);
                if (first == null || first.Position != rock.Position || origin.Y > 30 || GameplayManager.World.TestPoint(origin) != null)
                    continue;
                PutGrappleOrigin(origin);
                return rock.Position;
            }
            Assert.Fail("no rock to put in the vine's way");
            return Vector2.Zero;
        }

        /// <summary>
        /// Presses A with the stick held and waits until the vine has connected.
        /// </summary>
        private static void ShootHeldVine()
        {
            VirtualGamepad.Down(Buttons.A);
            GameHarness.WaitFor(() => GameplayManager.Rope.State == RopeState.Connected, "the vine to connect");
            VirtualGamepad.Up(Buttons.A);
            VirtualGamepad.Stick(0, 0);
        }

        #endregion
    }
}
