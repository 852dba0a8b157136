#region Using Statements

using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using LorreNor.KingSwing.Audio;
using LorreNor.KingSwing.Input;

#endregion

namespace LorreNor.KingSwing.UI
{
    /// <summary>
    /// The main menu screen is the first thing displayed when the game starts up.
    /// </summary>
    public class MainMenuScreen : MenuScreen
    {
        #region Fields

        //the speed the cloud overlay moves
        private const float CloudSpeed = 50f;

        /// <summary>
        /// Seconds accumulated while waiting for the theme music; the music starts once this
        /// reaches the screen's transition-on time.
        /// </summary>
        private float mElapsedSoundDelay;
        /// <summary>
        /// Horizontal scroll offset of the cloud overlay in pixels. It grows without bound and is
        /// used as the source rectangle's X, so the wrapping sampler state is what makes it tile.
        /// </summary>
        private float mCloudDelta;

        private Texture mCloudOverlay;
        private Sound mThemeSound;
        /// <summary>
        /// Set once the theme starts so it is only started once for the lifetime of this screen
        /// instance.
        /// </summary>
        private bool mIsPlayingMusic;

        #endregion

        #region Initialization

        /// <summary>
        /// Constructor.
        /// </summary>
        public MainMenuScreen():base("Main Menu")
        {
            // Create our menu entries.
            MenuEntry playGameMenuEntry = new MenuEntry(this, "GAME MODES", 
                "select a game mode");
            MenuEntry highscoreMenuEntry = new MenuEntry(this, "HIGH SCORES", 
                "view the high scores");
            MenuEntry optionsMenuEntry = new MenuEntry(this, "OPTIONS", 
                "change game settings");
            MenuEntry howToPlayMenuEntry = new MenuEntry(this, "HOW TO PLAY",
                "learn how to play king swing");
            MenuEntry creditsMenuEntry = new MenuEntry(this, "CREDITS",
                "credits");
            MenuEntry exitMenuEntry = new MenuEntry(this, "EXIT", 
                "exit king swing");

            // Hook up menu event handlers.
            playGameMenuEntry.Selected += PlayGameMenuEntrySelected;
            highscoreMenuEntry.Selected += HighScoresMenuEntrySelected;
            optionsMenuEntry.Selected += OptionsMenuEntrySelected;
            howToPlayMenuEntry.Selected += HowToPlayMenuEntrySelected;
            creditsMenuEntry.Selected += CreditsMenuEntrySelected;
            exitMenuEntry.Selected += ExitMenuEntrySelected;

            // Add entries to the menu.
            MenuEntries.Add(playGameMenuEntry);
            MenuEntries.Add(highscoreMenuEntry);
            MenuEntries.Add(optionsMenuEntry);
            MenuEntries.Add(howToPlayMenuEntry);
            MenuEntries.Add(creditsMenuEntry);
            MenuEntries.Add(exitMenuEntry);
        }

        /// <summary>
        /// Loads the background, the cloud overlay and the theme music. The overlay must be loaded
        /// before Draw runs, because Draw reads its size.
        /// </summary>
        public override void Load(GraphicsDevice graphicsDevice, 
                                  Microsoft.Xna.Framework.Content.ContentManager contentManager)
        {
            base.Load(graphicsDevice, contentManager);

            Background = Texture.Load("UI/Screen/MainMenu");
            mCloudOverlay = Texture.Load("UI/Screen/MainMenuCloud");

            mThemeSound = Sound.Load("Theme/Main", SoundType.Music);
        }

        #endregion

        #region Update & Draw

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, 
                                    bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            //get the elapsed time
            float elapsedTime = (float)gameTime.ElapsedGameTime.TotalSeconds;

            //check if we're playing the music
            if (!mIsPlayingMusic)
            {
                mElapsedSoundDelay += elapsedTime;

                // Delaying the music until the transition has finished keeps it from starting
                // while the screen is still fading in.
                if (mElapsedSoundDelay >= TransitionOnTime.TotalSeconds)
                {
                    mIsPlayingMusic = true;

                    // The theme is started looping; this flag is never cleared here, so returning
                    // to this screen instance does not restart it.
                    SoundManager.PlaySound(mThemeSound, true, 0f, 0f);
                }
            }

            //update the cloud overlay
            mCloudDelta += CloudSpeed * elapsedTime;
        }

        public override void HandleInput(GameTime gameTime)
        {
            //check if the game is in trial mode
            CheckTrialMode();

            // The "Action" input selects the highlighted entry directly, before base input
            // handling runs for the same frame.
            if (InputManager.IsPressed("Action"))
            {
                OnSelectEntry(SelectedIndex);
            }

            base.HandleInput(gameTime);
        }

        public override void Draw(Graphics graphics, GameTime gameTime)
        {
            base.Draw(graphics, gameTime);

            //flush the graphics pipeline just to be thorough
            graphics.Flush();
            // LinearWrap lets the source rectangle run past the texture's width so the clouds
            // repeat instead of clamping.
            graphics.SamplerState = SamplerState.LinearWrap;
            graphics.Transform = Matrix.Identity;
            // The overlay's bottom edge is placed at Y = 720, for example Y = 520 for a
            // 200-pixel-tall texture, which assumes a 720-pixel-high screen.
            graphics.DrawTexture(mCloudOverlay, Color.White, 
                                 new Vector2(0f, KingSwing.ViewportDisplayHeight - mCloudOverlay.Height),
                                 new Rectangle((int)mCloudDelta, 0,
                                               mCloudOverlay.Width,
                                               mCloudOverlay.Height));

            //select the font
            Font font = UIManager.MenuFont;

            //get the button text
            string buyText = "Buy";
            string acceptText = "Accept";

            // The button area width is the button image plus 120 pixels of room for the label
            // text.
            float buttonWidth = ButtonB.Width + 120f;
            // Each row is as tall as the larger of the button image and a text line, so both can
            // be centred vertically in it.
            float buttonHeight = Math.Max(ButtonB.Height, font.LineSpacing);

            //get the positional offset of the buttons
            Vector2 buttonOffset = (KingSwing.ViewportDisplaySize -
                                    new Vector2(buttonWidth + 128, buttonHeight + 72));

            //round the location of the button to prevent subpixel messes
            buttonOffset = new Vector2((int)buttonOffset.X,
                                       (int)buttonOffset.Y);

            //check if the game is in trial mode
            if (Guide.IsTrialMode)
            {
                // In trial mode the buy prompt is drawn one row above the accept prompt, which is
                // why buttonHeight is subtracted. It draws ButtonX but centres and offsets using
                // ButtonY's size.
                graphics.DrawTexture(ButtonX, Color.White,
                                     new Vector2(buttonOffset.X, (int)(buttonOffset.Y + ((buttonHeight - ButtonY.Height) / 2f) - buttonHeight)));
                graphics.DrawOutlinedText(UIManager.MenuFont, buyText,
                                          Color.Black, Color.White,
                                          new Vector2(buttonOffset.X + ButtonY.Width,
                                          (int)(buttonOffset.Y + ((buttonHeight - font.LineSpacing) / 2f) - buttonHeight)));
            }

            // The accept prompt always sits in the bottom row. Each Y value is truncated to an int
            // so the image and text land on whole pixels.
            graphics.DrawTexture(ButtonA, Color.White,
                                 new Vector2(buttonOffset.X, (int)(buttonOffset.Y + ((buttonHeight - ButtonA.Height) / 2f))));
            graphics.DrawOutlinedText(UIManager.MenuFont, acceptText,
                                      Color.Black, Color.White,
                                      new Vector2(buttonOffset.X + ButtonA.Width,
                                      (int)(buttonOffset.Y + ((buttonHeight - font.LineSpacing) / 2f))));
        }

        #endregion

        #region Handle Input


        /// <summary>
        /// Event handler for when the Play Game menu entry is selected.
        /// </summary>
        void PlayGameMenuEntrySelected(object sender, EventArgs e)
        {
            //load the modes screen
            ActivateScreen = "Modes Menu";
            //reset the modes screen
            ((ModesMenuScreen)AssetManager.Find<Screen>("Modes Menu")).Reset();
            //exit this screen
            ExitScreen();
        }

        /// <summary>
        /// Event handler for when the high scores menu entry is selected.
        /// </summary>
        void HighScoresMenuEntrySelected(object sender, EventArgs e)
        {
            //load the next screen
            ActivateScreen = "HighScore";
            ((HighscoreScreen)AssetManager.Find<Screen>("HighScore")).Reset(
                HighScores.HighscoreTableFilter.Global, HighScores.HighscoreTable.Endless);
            //exit this screen
            ExitScreen();
        }

        /// <summary>
        /// Event handler for when the options menu entry is selected.
        /// </summary>
        void OptionsMenuEntrySelected(object sender, EventArgs e)
        {
            //load the next screen
            ActivateScreen = "Options";
            //exit this screen
            ExitScreen();
        }

        /// <summary>
        /// Event handler for when the how to play menu entry is selected.
        /// </summary>
        void HowToPlayMenuEntrySelected(object sender, EventArgs e)
        {
            //load the next screen
            ActivateScreen = "TutorialA";
            //exit this screen
            ExitScreen();
        }

        /// <summary>
        /// Event handler for when the credits menu entry is selected.
        /// </summary>
        void CreditsMenuEntrySelected(object sender, EventArgs e)
        {
            //load the next screen
            ActivateScreen = "Credits";
            //exit this screen
            ExitScreen();
        }

        /// <summary>
        /// Event handler for when the Exit menu entry is selected.
        /// </summary>
        void ExitMenuEntrySelected(object sender, EventArgs e)
        {
            // Leaving the game is handed to the score manager rather than being done by this
            // screen.
            KingSwing.ScoreManager.ExitGame();
        }

        /// <summary>
        /// Event handler for when a signed out event occurs
        /// </summary>
        private void SignedOut(object sender, SignedOutEventArgs e)
        {
            //check if this is the controlling player that signed out
            if (e.Gamer.PlayerIndex == InputManager.ControllingPlayer)
            {
                //move back to the splash screen
                ExitScreen();
                // The next screen is set after ExitScreen is called here, while the other handlers
                // set it first.
                ActivateScreen = "Splash";
            }
        }

        /// <summary>
        /// Handles the trial-mode purchase input. Guide calls are made only while the Guide is not
        /// already visible.
        /// </summary>
        private void CheckTrialMode()
        {
            //check if the game is in trial mode
            if (Guide.IsTrialMode && InputManager.IsPressed("Purchase"))
            {
                // Any exception from the gamer lookup or the Guide calls is swallowed, so a failed
                // purchase attempt never interrupts the menu.
                try
                {
                    //check if the current gamer can purchase content
                    SignedInGamer gamer = Gamer.SignedInGamers[InputManager.ControllingPlayer];

                    // If no gamer is signed in on the controlling slot, the sign-in guide is shown
                    // instead of the marketplace.
                    if (gamer != null)
                    {
                        // A signed-in gamer who is not allowed to purchase content is also sent to
                        // the sign-in guide.
                        if (gamer.Privileges.AllowPurchaseContent)
                        {
                            if (!Guide.IsVisible)
                            {
                                //launch the marketplace if the player is signed in and allowed
                                //to make purchases
                                Guide.ShowMarketplace(InputManager.ControllingPlayer);
                            }
                        }
                        else if (!Guide.IsVisible)
                        {
                            //otherwise attempt to open the Sign-In guide
                            Guide.ShowSignIn(1, false);
                        }
                    }
                    else if(!Guide.IsVisible)
                    {
                        //otherwise attempt to open the Sign-In guide
                        Guide.ShowSignIn(1, false);
                    }
                }
                catch
                {                    
                }
            }
        }

        #endregion

    }
}
