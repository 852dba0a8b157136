/*
 * Keeps the stack of shown screens, with the last in the list on top, and drives their updates,
 * input and drawing. Update walks a copy of the stack from top to bottom, so only the topmost
 * showing screen gets focus and non-popup screens cover the screens below them. Draw renders each
 * visible screen from the bottom up into an offscreen buffer and composites it by that screen's
 * opacity. Load must run first, because it sets the host, fonts and buffer.
 */
namespace LorreNor.KingSwing.UI {
    #region Using Statements
    using System;
    using System.Collections.Generic;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Content;
    using Microsoft.Xna.Framework.GamerServices;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework.Input;
    #endregion
    
    public static class UIManager {
        public static GraphicsDevice sDevice;
        public static ContentManager sContent;
        public static Game sHost;
        public static List<Screen> sActiveScreens = new List<Screen>();
        /// <summary>
        /// Scratch copy for Update, so screens added or removed during the walk do not disturb it.
        /// </summary>
        public static List<Screen> sScreensToUpdate = new List<Screen>();
        public static Font MenuFont { get; private set; }
        public static Font LargeFont { get; private set; }
        public static Font VeryLargeFont { get; private set; }
        public static RenderTarget2D ScreenBuffer { get; private set; }

        public static void Load(Game host, GraphicsDevice graphicsDevice, ContentManager content) {
            sHost = host;
            sDevice = graphicsDevice;
            sContent = content;

            MenuFont = Font.Load("UI/Menu");
            LargeFont = Font.Load("UI/Large");
            VeryLargeFont = Font.Load("UI/VeryLarge");
            ScreenBuffer = new RenderTarget2D(graphicsDevice, 1280, 720);
        }

        public static void Update(GameTime gameTime) {
            sScreensToUpdate.Clear();

            foreach (Screen screen in sActiveScreens)
                sScreensToUpdate.Add(screen);

            // This starts out true when the game window is not active, which leaves every screen
            // without focus for that frame.
            bool otherScreenHasFocus = !sHost.IsActive;
            bool coveredByOtherScreen = false;

            while (sScreensToUpdate.Count > 0) {
                Screen screen = sScreensToUpdate[sScreensToUpdate.Count - 1];

                sScreensToUpdate.RemoveAt(sScreensToUpdate.Count - 1);
                screen.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

                if (screen.ScreenState == ScreenState.TransitionOn
                ||  screen.ScreenState == ScreenState.Active) {
                    // Only a fully active screen gets input. A screen that is still fading in, or
                    // one shown while the Guide overlay is visible, gets none. Either way the
                    // screens below it get none.
                    if (otherScreenHasFocus == false && screen.ScreenState == ScreenState.Active && !Guide.IsVisible)
                        screen.HandleInput(gameTime);

                    // Once a showing screen is found, no screen below it gets focus. With a popup
                    // over a game, the popup takes input while the game stays visible but
                    // unfocused, because a popup does not set coveredByOtherScreen.
                    otherScreenHasFocus = true;
                }

                if (!screen.IsPopUp)
                    coveredByOtherScreen = true;
            }
        }

        public static void Draw(Graphics graphics, GameTime gameTime) {
            Screen lastScreen = null;

            foreach (Screen screen in sActiveScreens) {
                if (screen.ScreenState == ScreenState.Hidden)
                    continue;

                // Each screen must end with nothing pending, because the buffer is reused for the
                // next screen.
                if (graphics.IsRendering) {
                    if (lastScreen != null)
                        throw new InvalidOperationException("Screen " + screen.Name + " hasn't flushed its contents");
                    else
                        throw new InvalidOperationException("Engine hasn't flushed before drawing the UI");
                } else {
                    graphics.RenderTarget = ScreenBuffer;
                    graphics.Clear(Color.Black);
                    screen.Draw(graphics, gameTime);
                    graphics.Flush();
                    graphics.Reset(Color.Black);
                    // Multiplying white by opacity scales all four channels, so opacity 0.5 draws
                    // the buffer at half strength.
                    graphics.DrawRenderTarget(ScreenBuffer, Color.White * screen.Opacity, Vector2.Zero);
                    graphics.Flush();

                    lastScreen = screen;
                }
            }
        }

        public static void ShowScreen(Screen screen) {
            // Clears the exit flag so a screen that exited earlier runs normally when shown again;
            // the screen goes on top of the stack.
            screen.IsExiting = false;
            sActiveScreens.Add(screen);
        }

        public static void HideScreen(Screen screen) {
            sActiveScreens.Remove(screen);
            // The screen is also dropped from the scratch list, so a screen hidden mid-Update is
            // not updated later in the same pass.
            sScreensToUpdate.Remove(screen);
        }

        public static void ExitGame() {
            sHost.Exit();
        }
    }
} // LorreNor.KingSwing.UI namespace
