/*
 * Drives the running game through GameHarness: each test presses pad buttons, then reads screen,
 * manager and sound state back through OnGame, often through private fields looked up by name.
 * MainMenuAt and Choose bring a freshly shown main menu to one entry and open it, so most tests
 * start from the same place. SwapScores puts a test's own score container into the score manager
 * and hands back the old one, which the test's finally block swaps back in. Sounds and Source read
 * SoundManager's private pool to see what is playing. Tests that change volumes or gore set them
 * back before they end.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using LorreNor.KingSwing.Audio;
using LorreNor.KingSwing.HighScores;
using LorreNor.KingSwing.UI;
using Xunit;

namespace LorreNor.KingSwing.Tests
{
    /// <summary>
    /// Jobs 3, 4, 12 and 15 to 18: the main menu and the screens it opens, played with the pad.
    /// </summary>
    public class MenuTests
    {
        #region Job 3: main menu

        [Fact]
        public void MainMenuWrapsOverItsEntriesLoopsTheThemeAndXLeavesTheTrialUnpaid()
        {
            MainMenuScreen menu = MainMenuAt(0);

            // The expected lines are each entry's Text and Description joined by ": ", in menu
            // order, read on the game thread where the list lives.
            Assert.Equal(new[]
            {
                "GAME MODES: select a game mode", "HIGH SCORES: view the high scores",
                "OPTIONS: change game settings", "HOW TO PLAY: learn how to play king swing",
                "CREDITS: credits", "EXIT: exit king swing"
            }, GameHarness.OnGame(() => GameHarness.Field<List<MenuEntry>>(menu, "mMenuEntries").Select(e => e.Text + ": " + e.Description).ToArray()));
            // From entry 0, up wraps to the last of the six entries, index 5.
            GameHarness.Press(Buttons.DPadUp);
            Assert.Equal(5, GameHarness.OnGame(() => menu.SelectedIndex));
            // The move's sound, once it has played, leaves the pool with its instance disposed.
            SoundEffectInstance navigate = GameHarness.OnGame(() => Source(Sounds().Last(s => s.Type == SoundType.Effect)));
            // Waits until no pooled sound still wraps that instance, then checks that it was
            // disposed.
            GameHarness.WaitFor(() => Sounds().All(s => Source(s) != navigate), "the move's sound to end");
            Assert.True(navigate.IsDisposed);
            // Two downs from 5: the first wraps to 0, the second gives 1.
            GameHarness.Press(Buttons.DPadDown);
            GameHarness.Press(Buttons.DPadDown);
            Assert.Equal(1, GameHarness.OnGame(() => menu.SelectedIndex));

            // X in the trial goes to the Guide stand-in, which sells nothing.
            GameHarness.Press(Buttons.X);
            // Still in the trial after X, so nothing was bought.
            Assert.True(GameHarness.OnGame(() => Guide.IsTrialMode));
            GameHarness.WaitActive("Main Menu");

            // The theme (a two second sound, played in real time) still plays once it has run past
            // its end.
            Thread.Sleep(2500);
            // 2.5 s is past the theme's 2 s length, so a Playing state here means it went round
            // again rather than ending.
            Assert.Equal(SoundState.Playing, GameHarness.OnGame(() =>
            {
                SoundInstance theme = Sounds().Single(s => s.Type == SoundType.Music);
                Assert.True(theme.IsLooped);
                return theme.State;
            }));
        }

        #endregion

        #region Job 4: modes menu

        [Fact]
        public void ModesMenuInTheTrialStartsAnEndlessDayRunWithItsSettingsAndBGoesBack()
        {
            // One record of 123 in list 1, which PersonalBest reports once the run starts.
            TopScoreListContainer saved = SwapScores(ScoresWith(1, 123));
            try
            {
                // Opens the modes menu, checks that B leaves it, then reopens it with A.
                Choose(0, "Modes Menu");
                GameHarness.Press(Buttons.B);
                GameHarness.WaitActive("Main Menu");
                GameHarness.Press(Buttons.A);
                GameHarness.WaitActive("Modes Menu");

                // The trial keeps the list on ENDLESS and the night shut.
                GameHarness.Press(Buttons.DPadDown);
                GameHarness.Press(Buttons.A);
                GameHarness.WaitModesMenu("SelectingTime");
                // Right would pick night, yet the run below is still by day.
                GameHarness.Press(Buttons.DPadRight);
                // B from the time choice goes back to the mode choice, not out of the menu.
                GameHarness.Press(Buttons.B);
                GameHarness.WaitModesMenu("SelectingMode");
                GameHarness.Press(Buttons.A);
                GameHarness.WaitModesMenu("SelectingTime");
                GameHarness.Press(Buttons.A);

                // The run screen is named after the mode, and GameplayManager must belong to that
                // same screen object.
                GameHarness.WaitFor(() => GameHarness.TopScreenName == "Endless", "the endless run");
                Assert.Equal(GameMode.Endless, GameHarness.OnGame(() => GameplayManager.Mode));
                Assert.Same(GameHarness.OnGame(() => AssetManager.Find<Screen>("Endless")), GameHarness.OnGame(() => GameplayManager.Owner));
                Assert.False(GameHarness.OnGame(() => GameplayManager.IsNight));
                Assert.Equal(123f, GameHarness.OnGame(() => GameplayManager.PersonalBest));
            }
            finally
            {
                SwapScores(saved);
            }
        }

        [Fact]
        public void ModesMenuInTheFullGameStartsTheChosenModeAtNight()
        {
            using (GameHarness.FullGame())
            {
                Choose(0, "Modes Menu");
                // Up from ENDLESS wraps to ROPES, then TIME ATTACK.
                GameHarness.Press(Buttons.DPadUp);
                GameHarness.Press(Buttons.DPadUp);
                GameHarness.Press(Buttons.A);
                GameHarness.WaitModesMenu("SelectingTime");
                // Right picks night, which IsNight confirms below.
                GameHarness.Press(Buttons.DPadRight);
                GameHarness.Press(Buttons.A);

                GameHarness.WaitFor(() => GameHarness.TopScreenName == "TimeAttack", "the time attack run");
                Assert.Equal(GameMode.TimeAttack, GameHarness.OnGame(() => GameplayManager.Mode));
                Assert.Same(GameHarness.OnGame(() => AssetManager.Find<Screen>("TimeAttack")), GameHarness.OnGame(() => GameplayManager.Owner));
                Assert.True(GameHarness.OnGame(() => GameplayManager.IsNight));
            }
        }

        #endregion

        #region Job 12: high scores

        [Fact]
        public void HighScoresSwitchGroupAndTableAndTheTriggersPageTheGlobalList()
        {
            // 25 time attack records from elsewhere, 250 down to 10: three pages of ten.
            TopScoreListContainer scores = ScoresWith(3, Enumerable.Range(1, 25).Select(i => i * 10).ToArray());
            // Ranked high to low, the 25 records fill page 0 with 250 down to 160, page 1 with 150
            // down to 60, and page 2 with the last five.
            TopScoreListContainer saved = SwapScores(scores);
            try
            {
                using (GameHarness.FullGame())
                {
                    // High scores open on group 1.
                    Screen screen = Choose(1, "HighScore");
                    Assert.Equal(1, GameHarness.OnGame(() => GameHarness.Field<int>(screen, "mSelectedGroupIndex")));

                    // Right on the table row moves from table 0 to table 1.
                    GameHarness.Press(Buttons.DPadRight);
                    Assert.Equal(1, GameHarness.OnGame(() => GameHarness.Field<int>(screen, "mSelectedTableIndex")));
                    // One page forward, so the first entry is 150.
                    GameHarness.Press(Buttons.RightTrigger);
                    Assert.Equal(150, GameHarness.OnGame(() => GameHarness.Field<TopScorePage>(screen, "mGlobalTimeAttackScores").Entries[0].Score));
                    // Two more presses from page 1 reach page 2 and stay there, since there is no
                    // fourth page.
                    GameHarness.Press(Buttons.RightTrigger);
                    GameHarness.Press(Buttons.RightTrigger);
                    Assert.Equal(2, GameHarness.OnGame(() => GameHarness.Field<int>(screen, "mPageIndex")));
                    GameHarness.Press(Buttons.LeftTrigger);
                    Assert.Equal(1, GameHarness.OnGame(() => GameHarness.Field<int>(screen, "mPageIndex")));

                    // Up picks the group row; a switch there shows MY SCORES from its first page.
                    GameHarness.Press(Buttons.DPadUp);
                    GameHarness.Press(Buttons.DPadRight);
                    // Group 1 becomes 2, and the page starts again at 0.
                    Assert.Equal(2, GameHarness.OnGame(() => GameHarness.Field<int>(screen, "mSelectedGroupIndex")));
                    Assert.Equal(0, GameHarness.OnGame(() => GameHarness.Field<int>(screen, "mPageIndex")));

                    GameHarness.Press(Buttons.B);
                    GameHarness.WaitActive("Main Menu");
                }
            }
            finally
            {
                SwapScores(saved);
            }
        }

        #endregion

        #region Job 15: options

        [Fact]
        public void OptionsStepTheVolumesInTenthsWithinRangeAndToggleGore()
        {
            GameHarness.PassTitle();
            // Known starting values, so each press below has a fixed expected result.
            GameHarness.OnGame(() =>
            {
                SoundManager.MasterVolume = 1f;
                SoundManager.EffectVolume = 0.5f;
                SoundManager.MusicVolume = 0.5f;
                GameplayManager.IsGoreEnabled = true;
            });
            try
            {
                Screen options = Choose(2, "Options");
                // Moves down, wrapping, until the master volume row is selected.
                while (GameHarness.OnGame(() => GameHarness.Field<int>(options, "mSelectedIndex")) != 0)
                    GameHarness.Press(Buttons.DPadDown);

                // Master stands full: right does nothing, left takes a tenth.
                GameHarness.Press(Buttons.DPadRight);
                GameHarness.Press(Buttons.DPadLeft);
                // Effects go from 0.5 to 0.4, music from 0.5 to 0.6, and right on the gore row
                // turns it from on to off.
                GameHarness.Press(Buttons.DPadDown);
                GameHarness.Press(Buttons.DPadLeft);
                GameHarness.Press(Buttons.DPadDown);
                GameHarness.Press(Buttons.DPadRight);
                GameHarness.Press(Buttons.DPadDown);
                GameHarness.Press(Buttons.DPadRight);

                // Checked to three decimals, since tenths added to floats are not exact.
                Assert.Equal(0.9f, GameHarness.OnGame(() => SoundManager.MasterVolume), 3);
                Assert.Equal(0.4f, GameHarness.OnGame(() => SoundManager.EffectVolume), 3);
                Assert.Equal(0.6f, GameHarness.OnGame(() => SoundManager.MusicVolume), 3);
                // The playing theme follows the music slider.
                Assert.Equal(0.6f, GameHarness.OnGame(() => Sounds().Single(s => s.Type == SoundType.Music).Volume), 3);
                Assert.False(GameHarness.OnGame(() => GameplayManager.IsGoreEnabled));

                GameHarness.Press(Buttons.B);
                GameHarness.WaitActive("Main Menu");
            }
            finally
            {
                // Sets master and gore back to the values given above.
                GameHarness.OnGame(() =>
                {
                    SoundManager.MasterVolume = 1f;
                    GameplayManager.IsGoreEnabled = true;
                });
            }
        }

        #endregion

        #region Jobs 16 and 17: how to play, credits

        [Fact]
        public void HowToPlayPagesForwardWithAAndBackWithBAndTheLastPageReturnsToTheMenu()
        {
            // Four tutorial pages in turn. A goes forward and B goes back, and A on TutorialD
            // returns to the main menu.
            Choose(3, "TutorialA");
            GameHarness.Press(Buttons.A);
            GameHarness.WaitActive("TutorialB");
            GameHarness.Press(Buttons.B);
            GameHarness.WaitActive("TutorialA");
            foreach (string page in new[] { "TutorialB", "TutorialC", "TutorialD", "Main Menu" })
            {
                GameHarness.Press(Buttons.A);
                GameHarness.WaitActive(page);
            }
        }

        [Fact]
        public void CreditsGoBackWithB()
        {
            Choose(4, "Credits");
            GameHarness.Press(Buttons.B);
            GameHarness.WaitActive("Main Menu");
        }

        #endregion

        #region Job 18: exit

        [Fact]
        public async Task ExitOnTheMainMenuEndsTheGameProcess()
        {
            // A folder of its own for each run holds the pad script and serves as the child's
            // XDG_CONFIG_HOME, so its settings are written there.
            string folder = Path.Combine(Path.GetTempPath(), "kingswing-exit-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            string script = Path.Combine(folder, "exit.pad");
            // Over and over: A passes the title, then up and A pick EXIT on the main menu; B backs
            // out of the modes menu should an up come before the menu takes input.
            File.WriteAllText(script, string.Concat(Enumerable.Repeat("press DPadUp\nwait 0.5\npress A\nwait 3\npress B\nwait 1\n", 60)));

            // On a display of its own, so its window does not take the focus from the tests' game.
            ProcessStartInfo info = new ProcessStartInfo("xvfb-run");
            // xvfb-run -a takes a free display number and -s passes the screen size to its server.
            // Then the dotnet host (DOTNET_HOST_PATH when set) starts the game's dll.
            foreach (string argument in new[] { "-a", "-s", "-screen 0 1280x720x24", Environment.GetEnvironmentVariable("DOTNET_HOST_PATH") ?? "dotnet", Path.Combine(AppContext.BaseDirectory, "KingSwing.dll") })
                info.ArgumentList.Add(argument);
            // The Stubs.dll startup hook goes into the child, and KINGSWING_PAD names the script
            // the 60 rounds are read from; each round lasts 5.5 s, 330 s in all, longer than the
            // 300 s wait below.
            info.Environment["DOTNET_STARTUP_HOOKS"] = Path.Combine(AppContext.BaseDirectory, "Stubs.dll");
            info.Environment["KINGSWING_PAD"] = script;
            info.Environment["XDG_CONFIG_HOME"] = folder;
            info.RedirectStandardOutput = true;
            info.RedirectStandardError = true;
            using (Process game = Process.Start(info))
            {
                // Both pipes are read while the game runs, so a full pipe cannot stall it. The
                // error text is kept for the messages below.
                _ = game.StandardOutput.ReadToEndAsync();
                Task<string> errorsRead = game.StandardError.ReadToEndAsync();
                // 300000 ms is five minutes. Past that, Kill(true) ends the whole process tree,
                // the virtual display's server included.
                bool exited = game.WaitForExit(300000);
                if (!exited)
                    game.Kill(true);
                string errors = await errorsRead;
                Assert.True(exited, "the game did not exit: " + errors);
                // Program.Main catches what Run throws, reports it and still returns 0.
                Assert.DoesNotContain("Unexpected Error", errors);
                // An exit code of 0 alone would not prove success, hence the error text check
                // above.
                Assert.Equal(0, game.ExitCode);
            }
            Directory.Delete(folder, true);
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Shows the main menu alone and moves its selection down to the given entry.
        /// </summary>
        private static MainMenuScreen MainMenuAt(int entry)
        {
            MainMenuScreen menu = (MainMenuScreen)GameHarness.ShowOnly("Main Menu");
            // At most six presses, one per entry, so a target that is never reached fails at the
            // assert instead of looping.
            for (int i = 0; i < 6 && GameHarness.OnGame(() => menu.SelectedIndex) != entry; i++)
                GameHarness.Press(Buttons.DPadDown);
            Assert.Equal(entry, GameHarness.OnGame(() => menu.SelectedIndex));
            return menu;
        }

        /// <summary>
        /// Picks a main menu entry with A and waits for the screen it opens.
        /// </summary>
        private static Screen Choose(int entry, string screen)
        {
            MainMenuAt(entry);
            GameHarness.Press(Buttons.A);
            GameHarness.WaitActive(screen);
            // Returns the screen object by name, for tests that read its private fields.
            return GameHarness.OnGame(() => AssetManager.Find<Screen>(screen));
        }

        /// <summary>
        /// Fresh tables with the given scores in one list (0 local endless, 1 its online list...).
        /// </summary>
        private static TopScoreListContainer ScoresWith(int list, params int[] scores)
        {
            TopScoreListContainer container = new TopScoreListContainer(KingSwing.ScoreManager, 6, 1000);
            foreach (int score in scores)
                container.addEntry(list, new TopScoreEntry("Player", score), null);
            return container;
        }

        private static TopScoreListContainer SwapScores(TopScoreListContainer scores)
        {
            return GameHarness.OnGame(() =>
            {
                // The swap runs on the game thread so no frame sees it half done. The old
                // container goes back to the caller to restore.
                TopScoreListContainer old = KingSwing.ScoreManager.mScores;
                KingSwing.ScoreManager.mScores = scores;
                return old;
            });
        }

        /// <summary>
        /// The sounds SoundManager keeps playing.
        /// </summary>
        private static IEnumerable<SoundInstance> Sounds()
        {
            // sMasterList is private and static, so it is read by reflection. ToList copies the
            // pool's items by index at the time of the call.
            Pool<SoundInstance> sounds = (Pool<SoundInstance>)typeof(SoundManager).GetField("sMasterList", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
            return Enumerable.Range(0, sounds.Count).Select(i => sounds[i]).ToList();
        }

        private static SoundEffectInstance Source(SoundInstance sound)
        {
            // The XNA sound instance wrapped by a pooled SoundInstance, read from its
            // SourceInstance field.
            return GameHarness.Field<SoundEffectInstance>(sound, "SourceInstance");
        }

        #endregion
    }
}
