using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using LorreNor.KingSwing;
using LorreNor.KingSwing.UI;
using Stubs.Gamepad;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace LorreNor.KingSwing.Tests
{
    /// <summary>
    /// Runs the one KingSwing instance as Program.Main does (Run: Initialize, LoadContent, the game
    /// loop) on a thread of its own, which owns the GL context, with the virtual pad attached.
    /// Tests hand their steps to a probe component that runs them inside the game loop.
    /// </summary>
    public static class GameHarness
    {
        #region Fields

        private static readonly object sLock = new object();
        private static readonly ConcurrentQueue<Action> sSteps = new ConcurrentQueue<Action>();
        private static KingSwing sGame;
        private static Exception sFailure;
        private static bool sTitlePassed;

        /// <summary>
        /// How long a wait may take before it fails, in wall-clock seconds.
        /// </summary>
        private const double Patience = 60;

        /// <summary>
        /// The top screen's name each time it changed, from the first frame on.
        /// </summary>
        public static readonly List<string> ScreenHistory = new List<string>();

        /// <summary>
        /// The loading screen's bar width over the frames it was drawn, read by the probe.
        /// </summary>
        public static readonly List<float> LoadingProgress = new List<float>();

        /// <summary>
        /// XDG_CONFIG_HOME of the test run: the save device writes under it.
        /// </summary>
        public static string ConfigFolder { get; private set; }

        /// <summary>
        /// The file the save device keeps the score tables in.
        /// </summary>
        public static string ScoreFile
        {
            get { return Path.Combine(ConfigFolder, "King Swing", "Highscores.txt"); }
        }

        #endregion

        #region Game

        /// <summary>
        /// Starts the game once and waits until its title screen shows.
        /// </summary>
        public static KingSwing Start()
        {
            lock (sLock)
            {
                if (sGame == null)
                {
                    ConfigFolder = Path.Combine(Path.GetTempPath(), "kingswing-tests-" + Guid.NewGuid().ToString("N"));
                    Directory.CreateDirectory(ConfigFolder);
                    Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", ConfigFolder);

                    ManualResetEventSlim created = new ManualResetEventSlim();
                    Thread thread = new Thread(() =>
                    {
                        try
                        {
                            sGame = new KingSwing();
                            sGame.Components.Add(new Probe(sGame));
                            created.Set();
                            sGame.Run();
                        }
                        catch (Exception e)
                        {
                            sFailure = e;
                            created.Set();
                        }
                    });
                    thread.IsBackground = true;
                    thread.Start();
                    created.Wait();
                    if (sFailure != null)
                        throw sFailure;
                    VirtualGamepad.Attach();
                    WaitFor(() => TopScreenName == "Title", "the title screen", 180);
                }
            }
            return sGame;
        }

        /// <summary>
        /// Presses Start on the title screen once, which the title takes only once.
        /// </summary>
        public static KingSwing PassTitle()
        {
            KingSwing game = Start();
            lock (sLock)
            {
                if (!sTitlePassed)
                {
                    WaitActive("Title");
                    Press(Buttons.Start);
                    WaitActive("Main Menu");
                    sTitlePassed = true;
                }
            }
            return game;
        }

        /// <summary>
        /// Runs a step inside the game loop and returns its result.
        /// </summary>
        public static T OnGame<T>(Func<T> step)
        {
            TaskCompletionSource<T> result = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
            sSteps.Enqueue(() =>
            {
                try
                {
                    result.SetResult(step());
                }
                catch (Exception e)
                {
                    result.SetException(e);
                }
            });
            if (!result.Task.Wait(TimeSpan.FromSeconds(30)))
                throw new TimeoutException("the game loop did not run the step", sFailure);
            return result.Task.Result;
        }

        public static void OnGame(Action step)
        {
            OnGame(() => { step(); return true; });
        }

        /// <summary>
        /// Waits until the condition holds, checked inside the game loop on every frame, so that a
        /// state the game passes through is seen however fast or slow the frames come. The deadline
        /// only bounds a failing wait: slow frames make game time fall behind wall time.
        /// </summary>
        public static void WaitFor(Func<bool> condition, string what, double seconds = Patience)
        {
            TaskCompletionSource<bool> held = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            Action check = null;
            check = () =>
            {
                try
                {
                    if (condition())
                        held.TrySetResult(true);
                    else if (!held.Task.IsCompleted)
                        sSteps.Enqueue(check);
                }
                catch (Exception e)
                {
                    held.TrySetException(e);
                }
            };
            sSteps.Enqueue(check);
            if (!held.Task.Wait(TimeSpan.FromSeconds(seconds)))
            {
                held.TrySetCanceled();
                Assert.Fail("timed out waiting for " + what + "; screens: " + string.Join(", ", ScreenHistory));
            }
        }

        public static string TopScreenName
        {
            get { return UIManager.sActiveScreens.Count > 0 ? UIManager.sActiveScreens[UIManager.sActiveScreens.Count - 1].Name : null; }
        }

        /// <summary>
        /// Waits until the named screen is on top and takes input.
        /// </summary>
        public static void WaitActive(string screen)
        {
            WaitFor(() => TopScreenName == screen && UIManager.sActiveScreens[UIManager.sActiveScreens.Count - 1].ScreenState == ScreenState.Active, screen);
        }

        /// <summary>
        /// Puts the named screen alone on the stack, as a screen's exit does, and waits for it.
        /// </summary>
        public static Screen ShowOnly(string screen)
        {
            PassTitle();
            Screen shown = OnGame(() =>
            {
                UIManager.sActiveScreens.Clear();
                Screen found = AssetManager.Find<Screen>(screen);
                UIManager.ShowScreen(found);
                return found;
            });
            WaitActive(screen);
            return shown;
        }

        /// <summary>
        /// Starts a run from the modes menu with the pad: mode 0 Endless, 1 Time Attack, 2 Ropes
        /// (moving off Endless needs the full game), then day or night, and waits for the run.
        /// </summary>
        public static void StartRun(int mode, bool night)
        {
            PassTitle();
            OnGame(() => ((ModesMenuScreen)AssetManager.Find<Screen>("Modes Menu")).Reset());
            ShowOnly("Modes Menu");
            for (int i = 0; i < mode; i++)
                Press(Buttons.DPadDown);
            Press(Buttons.A);
            // The list slides over to the day and night choice.
            WaitModesMenu("SelectingTime");
            if (night)
                Press(Buttons.DPadRight);
            Press(Buttons.A);
            WaitActive(new[] { "Endless", "TimeAttack", "Ropes" }[mode]);
        }

        /// <summary>
        /// Waits until the modes menu's private state has the given name: SelectingMode,
        /// SelectingTime...
        /// </summary>
        public static void WaitModesMenu(string state)
        {
            WaitFor(() => Field<object>(AssetManager.Find<Screen>("Modes Menu"), "mState").ToString() == state, "the modes menu's " + state);
        }

        /// <summary>
        /// Turns the trial off until the returned object is disposed: a test's own call, as
        /// XNA's Guide.SimulateTrialMode is.
        /// </summary>
        public static IDisposable FullGame()
        {
            Guide.SimulateTrialMode = false;
            return new TrialRestorer();
        }

        private class TrialRestorer : IDisposable
        {
            public void Dispose()
            {
                Guide.SimulateTrialMode = true;
            }
        }

        /// <summary>
        /// Presses a pad button, holding it until the game has read it down, and waits a few
        /// frames for the game to take it.
        /// </summary>
        public static void Press(Buttons button)
        {
            VirtualGamepad.Down(button);
            Frames(2);
            VirtualGamepad.Up(button);
            Frames(3);
        }

        /// <summary>
        /// Waits for the given number of game frames.
        /// </summary>
        public static void Frames(int count)
        {
            for (int i = 0; i < count; i++)
                OnGame(() => true);
        }

        #endregion

        #region Private state

        /// <summary>
        /// Reads a private instance field of the object's class or of one of its base classes.
        /// </summary>
        public static T Field<T>(object target, string name)
        {
            Type type = target.GetType();
            while (type.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic) == null)
                type = type.BaseType;
            return (T)type.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);
        }

        /// <summary>
        /// Reads a static field of GameplayManager that the game keeps private.
        /// </summary>
        public static T Gameplay<T>(string field)
        {
            return (T)GameplayField(field).GetValue(null);
        }

        public static void SetGameplay(string field, object value)
        {
            GameplayField(field).SetValue(null, value);
        }

        /// <summary>
        /// The name of GameplayManager's private state: Running, Paused, Gameover, TrialLimit...
        /// </summary>
        public static string GameplayState
        {
            get { return GameplayField("sState").GetValue(null).ToString(); }
        }

        private static FieldInfo GameplayField(string field)
        {
            return typeof(GameplayManager).GetField(field, BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public);
        }

        #endregion

        #region Probe

        /// <summary>
        /// The tests' component inside the game loop: runs their steps and records what shows.
        /// </summary>
        private class Probe : GameComponent
        {
            public Probe(Game game)
                : base(game)
            {
            }

            public override void Update(GameTime gameTime)
            {
                string top = TopScreenName;
                if (top != null && (ScreenHistory.Count == 0 || ScreenHistory[ScreenHistory.Count - 1] != top))
                    ScreenHistory.Add(top);
                if (top == "Loading")
                    LoadingProgress.Add(Field<float>(UIManager.sActiveScreens[0], "mRockGenerationProgress"));

                // Only the steps queued before this frame: a wait that queues its check again has
                // it run on the next frame.
                Action step;
                for (int count = sSteps.Count; count > 0 && sSteps.TryDequeue(out step); count--)
                    step();
            }
        }

        #endregion
    }
}
