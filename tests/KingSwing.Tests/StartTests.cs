using System.Linq;
using Microsoft.Xna.Framework;
using LorreNor.KingSwing.Input;
using LorreNor.KingSwing.UI;
using Xunit;

namespace LorreNor.KingSwing.Tests
{
    /// <summary>
    /// Jobs 1 and 2: the start from the loading bar to PRESS START, and the title.
    /// </summary>
    public class StartTests
    {
        [Fact]
        public void StartBuildsTheCourseThenShowsTheLogosAndTheTitle()
        {
            KingSwing game = GameHarness.Start();

            Assert.Equal(new[] { "Loading", "QualetroLogo", "DGLogo", "Title" }, GameHarness.ScreenHistory.Take(4));
            Assert.Equal(new Point(1280, 720), GameHarness.OnGame(() => new Point(game.GraphicsDevice.PresentationParameters.BackBufferWidth, game.GraphicsDevice.PresentationParameters.BackBufferHeight)));
            // The bar fills while the course is built, then stands full.
            Assert.True(GameHarness.LoadingProgress.Count > 100);
            Assert.True(GameHarness.LoadingProgress.Last() >= 0.98f);
            Assert.True(GameHarness.OnGame(() => GameplayManager.RockManager.UsedChunkCount) > 0);
        }

        [Fact]
        public void StartOnTheTitleMakesThePadTheControllingPlayerAndLoadsTheScores()
        {
            GameHarness.PassTitle();

            Assert.Equal(PlayerIndex.One, GameHarness.OnGame(() => InputManager.ControllingPlayer));
            // Whichever test passed the title first, the screen after it was the main menu.
            Assert.Equal("Main Menu", GameHarness.OnGame(() => GameHarness.ScreenHistory[GameHarness.ScreenHistory.IndexOf("Title") + 1]));
            Assert.NotNull(GameHarness.OnGame(() => KingSwing.ScoreManager.mScores));
        }
    }
}
