/*
 * Shows a logo splash that fades in over a quarter second and stays for one second once fully
 * active. It then fades out and hands over to the screen named "Title".
 */
namespace LorreNor.KingSwing.UI {
    #region Using Statements
    using System;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Content;
    using Microsoft.Xna.Framework.Graphics;
    using Texture = LorreNor.KingSwing.Texture;
    #endregion
    
    public class DGLogoScreen : Screen {
        private const float Delay = 1f;
        private float mElapsedTime;

        public DGLogoScreen() : base("DGLogo") {
            TransitionOnTime = TimeSpan.FromSeconds(0.25);
            TransitionOffTime = TimeSpan.FromSeconds(0.25);
        }

        public override void Load(GraphicsDevice graphicsDevice, ContentManager contentManager) {
            base.Load(graphicsDevice, contentManager);

            Background = Texture.Load("UI/Screen/DGLogo");
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen) {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            // Time is only counted while Active, so the one-second hold starts after the fade-in
            // finishes.
            if (ScreenState == ScreenState.Active) {
                mElapsedTime += (float)gameTime.ElapsedGameTime.TotalSeconds;

                if (mElapsedTime >= Delay) {
                    // Set before ExitScreen because Screen.Update looks this name up and shows
                    // that screen when the fade-out ends.
                    ActivateScreen = "Title";
                    ExitScreen();
                }
            }
        }
    } // LorreNor.KingSwing.UI.DGLogoScreen class
} // LorreNor.KingSwing.UI namespace
