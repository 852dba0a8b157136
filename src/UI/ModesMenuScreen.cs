/*
 * Runs the mode menu as a small state machine. The player picks one of three game modes; the
 * chosen entry slides down while the others fade, then the player picks day or night and confirms.
 * Update advances the transition timer and the direction-indicator timer. HandleInput changes the
 * state, the selection and the day/night flag, and Draw renders the current state using the timer
 * as 0-to-1 progress. Confirming writes the mode, owning screen, night flag and personal best into
 * GameplayManager, resets and starts it, then exits. In trial mode only the first mode and day can
 * be chosen.
 */
using System;
using System.Linq;

using LorreNor.KingSwing.Input;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;

namespace LorreNor.KingSwing.UI {
    /// <summary>
    /// Lets the user select a game mode and start the game.
    /// </summary>
    public class ModesMenuScreen : Screen {
        #region State

        /// <summary>
        /// SelectingMode and SelectingTime accept input; the two transitioning states only animate,
        /// and Update moves each of them on to the next selecting state.
        /// </summary>
        private enum State {
            SelectingMode,
            TransitioningToTime,
            TransitioningFromTime,
            SelectingTime
        }

        #endregion

        #region Constants

        /// <summary>
        /// Length in seconds of the slide between the mode list and the day/night choice;
        /// mElapsedTransitionTime stays between 0 and this value.
        /// </summary>
        private const float TransitionTime = 0.3f;
        /// <summary>
        /// Seconds the indicator timer takes to reach its peak after a day/night switch.
        /// </summary>
        private const float IndicatorCycleTime = 0.1f;

        #endregion

        #region Fields

        private Texture mDay;
        private Texture mDayLarge;
        private Texture mNight;
        private Texture mNightDisabled;
        private Texture mNightLarge;

        /// <summary>
        /// Counts up from 0 when entering the day/night choice and down from TransitionTime when
        /// leaving it; Draw divides it by TransitionTime to get the progress.
        /// </summary>
        private float mElapsedTransitionTime;
        /// <summary>
        /// Indexes both mModes and mDescriptions, and is also the case number that HandleInput maps
        /// to a game mode, so all three must keep the same order and length.
        /// </summary>
        private int mSelectedIndex;
        private bool mIsNightSelected;

        /// <summary>
        /// Rises to IndicatorCycleTime while mIsIndicatorMovingAway is set, then falls back to 0
        /// once the direction in mSwitchDirection is no longer held.
        /// </summary>
        private float mElapsedIndicatorTime;
        private bool mIsIndicatorMovingAway;
        /// <summary>
        /// Starts as SelectingMode, the enum's default value.
        /// </summary>
        private State mState;
        private SwitchDirection mSwitchDirection;
        #endregion

        #region Strings
        /// <summary>
        /// The order here sets the case numbers in HandleInput: 0 is Endless, 1 is Time Attack and
        /// 2 is Ropes.
        /// </summary>
        private string[] mModes = new string[] {
            "ENDLESS",
            "TIME ATTACK",
            "ROPES"
        };

        /// <summary>
        /// One description per entry of mModes, at the same index.
        /// </summary>
        private string[] mDescriptions = new string[] {
            "travel as far as you can without dying",
            "get as far as you can in one minute",
            "travel as far as possible with limited ropes"
        };
        #endregion

        #region Y Positions

        /// <summary>
        /// Y of the first mode row; each further row is one line spacing lower.
        /// </summary>
        private float mModeBaseY = 220;

        /// <summary>
        /// Y where the selected mode ends its slide and where it is drawn while day or night is
        /// being chosen.
        /// </summary>
        private float mTimeBaseY = 565;
        private float mDescBaseY = 600;

        #endregion

        #region Positions

        /// <summary>
        /// Top-left positions of the small day and night textures; the large versions sit 50 pixels
        /// left and 28 pixels up from them.
        /// </summary>
        private Vector2 mDayPos = new Vector2(178, 100);
        private Vector2 mNightPos = new Vector2(702, 100);

        private Vector2 mDayLargePos = new Vector2(128f, 72);
        private Vector2 mNightLargePos = new Vector2(652, 72);

        /// <summary>
        /// Added to the small texture's position and also passed as the origin when the selected
        /// texture is scaled during the transition.
        /// </summary>
        private Vector2 mDayNightOffset = new Vector2(200, 112.5f);

        #endregion

        #region Initialization

        /// <summary>
        /// Screen-level fade times for entering and leaving, separate from the internal 0.3 second
        /// slide.
        /// </summary>
        public ModesMenuScreen()
            : base("Modes Menu") {
            TransitionOnTime = TimeSpan.FromSeconds(0.25);
            TransitionOffTime = TimeSpan.FromSeconds(0.25);
        }

        #endregion

        #region Load

        /// <summary>
        /// Loads all assets.
        /// </summary>
        /// <param name="graphicsDevice">The graphics device that will be used to draw the content.
        /// This is required for textures, so they know how big they are.</param>
        /// <param name="contentManager">The content manager that will be used to load content.</param>
        public override void Load(GraphicsDevice graphicsDevice, Microsoft.Xna.Framework.Content.ContentManager contentManager) {
            // Base loading runs first, then the background and the five day/night textures are
            // loaded by asset name.
            base.Load(graphicsDevice, contentManager);

            Background = Texture.Load("UI/Screen/SubMenu");

            mDay = Texture.Load("UI/Screen/Day");
            mNight = Texture.Load("UI/Screen/Night");
            mNightDisabled = Texture.Load("UI/Screen/NightDisabled");

            mDayLarge = Texture.Load("UI/Screen/DayLarge");
            mNightLarge = Texture.Load("UI/Screen/NightLarge");
        }
        #endregion
        
        #region Update and Handle Input

        /// <summary>
        /// Updates this screen.
        /// </summary>
        /// <param name="gameTime">The game time.</param>
        /// <param name="otherScreenHasFocus">If any other screen currently has focus.</param>
        /// <param name="coveredByOtherScreen">If this screen is covered by another one.</param>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen) {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            var elapsed = (float) gameTime.ElapsedGameTime.TotalSeconds;

            // Only the two transition states advance here; the selecting states wait for input. At
            // 60 frames per second, about 18 frames pass before the rising timer reaches 0.3 and
            // the state becomes SelectingTime. Leaving, the timer falls from 0.3 to 0 and the
            // state returns to SelectingMode.
            switch (mState) {
                case State.TransitioningToTime:
                    mElapsedTransitionTime += elapsed;
                    if (mElapsedTransitionTime >= TransitionTime) {
                        // Resetting to 0 gives the next TransitioningFromTime a known end point,
                        // and HandleInput sets the timer to TransitionTime itself when it starts
                        // that transition.
                        mElapsedTransitionTime = 0;
                        mState = State.SelectingTime;
                    }
                    break;

                case State.TransitioningFromTime:
                    mElapsedTransitionTime -= elapsed;
                    if (mElapsedTransitionTime <= 0) {
                        // Clamped so the next TransitioningToTime starts counting from exactly 0.
                        mElapsedTransitionTime = 0;
                        mState = State.SelectingMode;
                    }
                    break;
            }

            // Update the cycle time for direction indcatiors, if necessary
            if (mIsIndicatorMovingAway) {
                // First phase: after a switch, count up and cap at IndicatorCycleTime, then hand
                // over to the falling phase.
                mElapsedIndicatorTime += elapsed;
                if (mElapsedIndicatorTime >= IndicatorCycleTime) {
                    mElapsedIndicatorTime = IndicatorCycleTime;
                    mIsIndicatorMovingAway = false;
                }
            }
            else if (mElapsedIndicatorTime > 0) {
                // Second phase: the timer only falls while the button for the last switch
                // direction is released, so holding that button keeps the timer at its peak.
                if ((!InputManager.IsDown("MenuLeft") && mSwitchDirection == SwitchDirection.Left) ||
                    (!InputManager.IsDown("MenuRight") && mSwitchDirection == SwitchDirection.Right)) {
                    mElapsedIndicatorTime -= elapsed;
                    if (mElapsedIndicatorTime <= 0) {
                        mElapsedIndicatorTime = 0;
                    }
                }
            }
        }

        /// <summary>
        /// Allows the screen to handle user input. Checks for button A and B being pressed. A confirms
        /// the currently selected option, and B cancels (or, if the time is selected, goes back to the
        /// mode menu.
        /// </summary>
        /// <param name="gameTime">The game time.</param>
        public override void HandleInput(GameTime gameTime) {
            // Handle being pressed
            if (InputManager.IsPressed("Action")) {
                // Confirm is ignored in the two transition states. In SelectingMode it only starts
                // the slide, relying on each transition having left the timer at 0.
                switch (mState) {
                    case State.SelectingMode:
                        mState = State.TransitioningToTime;
                        break;

                    case State.SelectingTime:

                        // This is checked to see if a new high score is reached
                        var manager = KingSwing.ScoreManager;
                        HighScores.TopScorePage page = null;
                        // Each index sets the game mode, the name of the screen to activate, and
                        // the high-score table read with the gamer filter.
                        switch (mSelectedIndex) {
                            case 0:
                                GameplayManager.Mode = GameMode.Endless;
                                ActivateScreen = "Endless";
                                page = manager.GetScores(HighScores.HighscoreTable.Endless, HighScores.HighscoreTableFilter.Gamer, 1, 0);
                                break;

                            case 1:
                                GameplayManager.Mode = GameMode.TimeAttack;
                                ActivateScreen = "TimeAttack";
                                page = manager.GetScores(HighScores.HighscoreTable.TimeAttack, HighScores.HighscoreTableFilter.Gamer, 1, 0);
                                break;

                            case 2:
                                GameplayManager.Mode = GameMode.Ropes;
                                ActivateScreen = "Ropes";
                                page = manager.GetScores(HighScores.HighscoreTable.Ropes, HighScores.HighscoreTableFilter.Gamer, 1, 0);
                                break;
                        }
                        // The owning screen is looked up by the same name just given to
                        // ActivateScreen, so that name must match a registered screen asset.
                        GameplayManager.Owner = AssetManager.Find<Screen>(ActivateScreen);

                        // Update day/night
                        GameplayManager.IsNight = mIsNightSelected;

                        // Update personal best display
                        if ((page != null) && (page.Entries[0] != null)) {
                            // The first entry of the player's own page becomes the personal best;
                            // with no page or no first entry it falls back to 0.
                            GameplayManager.PersonalBest = page.Entries[0].Score;
                        }
                        else {
                            GameplayManager.PersonalBest = 0;
                        }

                        // The mode, owner, night flag and personal best are all set before Reset
                        // and Start are called.
                        GameplayManager.Reset(false);
                        GameplayManager.Start();

                        ExitScreen();
                        break;
                }
            }
            // Handle being cancelled
            else if (InputManager.IsPressed("Cancel")) {
                // Back from the mode list leaves for the main menu. Back from the day/night choice
                // reverses the slide, starting the timer at its full value so it can count down.
                // Back during a transition is ignored.
                switch (mState) {
                    case State.SelectingMode:
                        ActivateScreen = "Main Menu";
                        ExitScreen();
                        break;

                    case State.SelectingTime:
                        mState = State.TransitioningFromTime;
                        mElapsedTransitionTime = TransitionTime;
                        break;
                }
            }

            // Purchase is only offered in trial mode. Any exception from the gamer or Guide calls
            // is caught and dropped. The Guide.IsVisible checks stop a Guide window from being
            // opened while one is already shown.
            if (Guide.IsTrialMode) {
                if (InputManager.IsPressed("Purchase")) {
                    try {
                        // Show full game purchase
                        SignedInGamer gamer = SignedInGamer.SignedInGamers[InputManager.ControllingPlayer];
                        if (gamer != null) {

                            // A signed-in gamer allowed to purchase content gets the Marketplace.
                            // A gamer without that privilege, like no gamer at all, gets the
                            // sign-in pane with one pane and online-only set to false.
                            if (gamer.Privileges.AllowPurchaseContent) {
                                if (!Guide.IsVisible) {
                                    Guide.ShowMarketplace(InputManager.ControllingPlayer);
                                }
                            }
                            else {
                                // Not signed in, show sign-in
                                if (!Guide.IsVisible) {
                                    Guide.ShowSignIn(1, false);
                                }
                            }
                        }
                        else {
                            // Not signed in, show sign-in
                            if (!Guide.IsVisible) {
                                Guide.ShowSignIn(1, false);
                            }
                        }
                    }
                    catch { }
                }
            }

            // Only the full game allows changing the selection
            if (!Guide.IsTrialMode) {
                // Navigation runs after confirm and cancel, so a confirm in the same frame uses
                // the selection from earlier frames. Trial mode skips navigation, which keeps
                // mSelectedIndex at 0 and day selected.
                switch (mState) {
                    case State.SelectingMode:
                        if (InputManager.IsPressed("MenuUp")) {
                            // Moving up wraps around: from 0 it goes to the last index, 2.
                            mSelectedIndex--;
                            if (mSelectedIndex < 0) {
                                mSelectedIndex = mModes.Length - 1;
                            }

                            Audio.SoundManager.PlaySound(NavigateUpDownSound);
                        }
                        else if (InputManager.IsPressed("MenuDown")) {
                            // Moving down wraps around: from 2 it goes back to 0.
                            mSelectedIndex++;
                            if (mSelectedIndex >= mModes.Length) {
                                mSelectedIndex = 0;
                            }

                            Audio.SoundManager.PlaySound(NavigateUpDownSound);
                        }
                        break;

                    case State.SelectingTime:
                        bool leftDown = InputManager.IsPressed("MenuLeft");
                        bool rightDown = InputManager.IsPressed("MenuRight");

                        // Left only acts when night is selected, and right only when day is, so
                        // pressing toward the current side does nothing. Each switch restarts the
                        // indicator timer in that direction.
                        if (InputManager.IsPressed("MenuLeft") && mIsNightSelected) {
                            Audio.SoundManager.PlaySound(NavigateLeftRightSound);
                            mIsNightSelected = false;

                            mIsIndicatorMovingAway = true;
                            mSwitchDirection = SwitchDirection.Left;
                        }
                        else if (InputManager.IsPressed("MenuRight") && !mIsNightSelected) {
                            Audio.SoundManager.PlaySound(NavigateLeftRightSound);
                            mIsNightSelected = true;

                            mIsIndicatorMovingAway = true;
                            mSwitchDirection = SwitchDirection.Right;
                        }
                        break;
                }
            }
            base.HandleInput(gameTime);
        }

        #endregion

        #region Draw

        /// <summary>
        /// Draws the screen.
        /// </summary>
        /// <param name="graphics">The graphics utility object to draw with.</param>
        public override void Draw(Graphics graphics, GameTime gameTime) {
            base.Draw(graphics, gameTime);

            // Draw the menu options
            var menuFont = UIManager.MenuFont;
            // Progress of the slide from 0 to 1, derived from the transition timer;
            // inverseNormalized fades out what the slide leaves behind.
            var normalized = mElapsedTransitionTime / TransitionTime;
            var inverseNormalized = 1 - normalized;

            // Mode rows are the font's line spacing plus 8 pixels apart.
            float lineSpacing = menuFont.LineSpacing + 8;
            Vector2 pos;
            string mode;
            Color color;
            float width;
            Vector2 selectedPos, descPos;
            switch (mState) {
                case State.SelectingMode:
                    // Draw the underlay
                    pos = new Vector2((int) ((KingSwing.ViewportDisplayWidth - MenuUnderlay.Width) / 2f), (int) (mModeBaseY + mSelectedIndex * lineSpacing + lineSpacing / 2f - MenuUnderlay.Height / 2f));
                    // The underlay is centred on the selected row: its top is mModeBaseY + index *
                    // lineSpacing + lineSpacing / 2 - underlay height / 2, truncated to whole
                    // pixels.
                    graphics.DrawTexture(MenuUnderlay, Color.White, pos);

                    // Draw the menu options
                    for (int i = 0; i < mModes.Length; i++) {
                        mode = mModes[i];

                        width = menuFont.MeasureText(mode).X;
                        pos = new Vector2((int) ((KingSwing.ViewportDisplayWidth - width) / 2), (int) (mModeBaseY + i * lineSpacing));
                        // In trial mode every mode but the first is drawn dim gray, matching the
                        // rule that only index 0 can be chosen.
                        color = Guide.IsTrialMode && i != 0 ? Color.DimGray : Color.White;

                        graphics.DrawOutlinedText(menuFont, mode, Color.Black, color, pos);
                    }

                    // Draw the description for the currently selected selection
                    string description = mDescriptions[mSelectedIndex];

                    width = menuFont.MeasureText(description).X;
                    descPos = new Vector2((int) ((KingSwing.ViewportDisplayWidth - width) / 2), (int) mDescBaseY);

                    graphics.DrawOutlinedText(menuFont, description, Color.Black, Color.White, descPos);

                    break;

                // This case and TransitioningFromTime draw the same way; only the direction of the
                // timer differs, so leaving plays the slide in reverse.
                case State.TransitioningToTime:
                    // Draw all non selected options
                    for (int i = 0; i < mModes.Length; i++) {
                        mode = mModes[i];

                        width = menuFont.MeasureText(mode).X;
                        pos = new Vector2((int) ((KingSwing.ViewportDisplayWidth - width) / 2), (int) (mModeBaseY + i * lineSpacing));
                        if (i != mSelectedIndex) {
                            color = Guide.IsTrialMode && i != 0 ? Color.DimGray : Color.White;
                            graphics.DrawOutlinedText(menuFont, mode, Color.Black * inverseNormalized, color * inverseNormalized, pos);
                        }
                    }

                    // Draw the selected option
                    mode = mModes[mSelectedIndex];

                    width = menuFont.MeasureText(mode).X;
                    // The selected row slides from its list position toward mTimeBaseY. With index
                    // 1 and a line spacing of 40, it starts at 260. At progress 0.5 it sits at 260
                    // + 0.5 * 305 = 412.5, truncated to 412, and at 1 it reaches 565. Math.Max
                    // keeps the shift from going negative.
                    pos = new Vector2((int) ((KingSwing.ViewportDisplayWidth - width) / 2), (int) (mModeBaseY + mSelectedIndex * lineSpacing + Math.Max(normalized * (mTimeBaseY - mModeBaseY - mSelectedIndex * lineSpacing), 0)));

                    graphics.DrawOutlinedText(menuFont, mode, Color.Black, Color.White, pos);

                    // Draw the description
                    description = mDescriptions[mSelectedIndex];

                    width = menuFont.MeasureText(description).X;
                    descPos = new Vector2((int) ((KingSwing.ViewportDisplayWidth - width) / 2), (int) mDescBaseY);

                    graphics.DrawOutlinedText(menuFont, description, Color.Black * inverseNormalized, Color.White * inverseNormalized, descPos);

                    // Draw the day and night textures
                    if (mIsNightSelected) {
                        graphics.DrawTexture(mDay, Color.White * normalized, mDayPos);
                        graphics.DrawTexture(mNight, Color.White * normalized, mNightPos + mDayNightOffset, 0, new Vector2(1 + 0.25f * normalized), mDayNightOffset, SpriteEffects.None);
                    }
                    else {
                        graphics.DrawTexture(mDay, Color.White * normalized, mDayPos + mDayNightOffset, 0, new Vector2(1 + 0.25f * normalized), mDayNightOffset, SpriteEffects.None);
                        graphics.DrawTexture(Guide.IsTrialMode ? mNightDisabled : mNight, Color.White * normalized, mNightPos);
                    }
                    break;

                // Because the timer counts down here, the selected row rises back to its list
                // position and the day and night textures fade out.
                case State.TransitioningFromTime:
                    // Draw all non selected options
                    for (int i = 0; i < mModes.Length; i++) {
                        mode = mModes[i];

                        width = menuFont.MeasureText(mode).X;
                        pos = new Vector2((int) ((KingSwing.ViewportDisplayWidth - width) / 2), (int) (mModeBaseY + i * lineSpacing));
                        if (i != mSelectedIndex) {
                            color = Guide.IsTrialMode && i != 0 ? Color.DimGray : Color.White;
                            graphics.DrawOutlinedText(menuFont, mode, Color.Black * inverseNormalized, color * inverseNormalized, pos);
                        }
                    }

                    // Draw the selected option
                    mode = mModes[mSelectedIndex];

                    width = menuFont.MeasureText(mode).X;
                    pos = new Vector2((int) ((KingSwing.ViewportDisplayWidth - width) / 2), (int) (mModeBaseY + mSelectedIndex * lineSpacing + Math.Max(normalized * (mTimeBaseY - mModeBaseY - mSelectedIndex * lineSpacing), 0)));

                    graphics.DrawOutlinedText(menuFont, mode, Color.Black, Color.White, pos);

                    // Draw the description
                    description = mDescriptions[mSelectedIndex];

                    width = menuFont.MeasureText(description).X;
                    descPos = new Vector2((int) ((KingSwing.ViewportDisplayWidth - width) / 2), (int) mDescBaseY);

                    graphics.DrawOutlinedText(menuFont, description, Color.Black * inverseNormalized, Color.White * inverseNormalized, descPos);

                    // Draw the day and night textures
                    if (mIsNightSelected) {
                        graphics.DrawTexture(mDay, Color.White * normalized, mDayPos);
                        graphics.DrawTexture(mNight, Color.White * normalized, mNightPos + mDayNightOffset, 0, new Vector2(1 + 0.25f * normalized), mDayNightOffset, SpriteEffects.None);
                    }
                    else {
                        graphics.DrawTexture(mDay, Color.White * normalized, mDayPos + mDayNightOffset, 0, new Vector2(1 + 0.25f * normalized), mDayNightOffset, SpriteEffects.None);
                        graphics.DrawTexture(Guide.IsTrialMode ? mNightDisabled : mNight, Color.White * normalized, mNightPos);
                    }
                    break;

                case State.SelectingTime:

                    // Draw the currently selected mode
                    mode = mModes[mSelectedIndex];

                    width = menuFont.MeasureText(mode).X;
                    // The selected mode rests at mTimeBaseY, where the slide ended.
                    pos = new Vector2((int) ((KingSwing.ViewportDisplayWidth - width) / 2), (int) mTimeBaseY);

                    graphics.DrawOutlinedText(menuFont, mode, Color.Black, Color.White, pos);

                    // Draw the direction indicator
                    var indicatorY = (int) (pos.Y + menuFont.LineSpacing / 2f - DirectionIndicatorHorizontal.Height / 2f);
                    // The indicator is drawn unflipped at x 507 when night is selected, and
                    // flipped at x 749 when day is selected. In trial mode it is left out for day,
                    // since night cannot be chosen.
                    if (mIsNightSelected) {
                        graphics.DrawTexture(DirectionIndicatorHorizontal, new Vector2(507, indicatorY));
                    }
                    else if (!Guide.IsTrialMode) {
                        graphics.DrawTexture(DirectionIndicatorHorizontal, new Vector2(749, indicatorY), SpriteEffects.FlipHorizontally);
                    }

                    // Draw the options
                    // Highlighted
                    if (mIsNightSelected) {
                        // The selected time uses its large texture, with an underlay 10 pixels
                        // below it and the Day or Night label centred over that underlay; the
                        // other time uses its small texture.
                        graphics.DrawTexture(mDay, Color.White, mDayPos);
                        graphics.DrawTexture(mNightLarge, Color.White, mNightLargePos);

                        // Draw the underlay
                        pos = new Vector2((int) ((mNightLarge.Width - MenuUnderlay.Width) / 2f) + mNightLargePos.X, (int) (mNightLargePos.Y + mNightLarge.Height + 10));
                        graphics.DrawTexture(MenuUnderlay, Color.White, pos);

                        // Draw the option text
                        mode = "Night";

                        var dimensions = menuFont.MeasureText(mode);
                        // The label is centred on the large texture's width, and its Y adds half
                        // the text height to the underlay's top.
                        descPos = new Vector2((int) ((mNightLarge.Width - dimensions.X) / 2) + mNightLargePos.X, (int) (mNightLargePos.Y + mNightLarge.Height + 10 + dimensions.Y / 2f));

                        graphics.DrawOutlinedText(menuFont, mode, Color.Black, Color.White, descPos);
                    }
                    // Not highlighted
                    else {
                        graphics.DrawTexture(mDayLarge, Color.White, mDayLargePos);
                        graphics.DrawTexture(Guide.IsTrialMode ? mNightDisabled : mNight, Color.White, mNightPos);

                        // Draw the underlay
                        pos = new Vector2((int) ((mDayLarge.Width - MenuUnderlay.Width) / 2f) + mDayLargePos.X, (int) (mDayLargePos.Y + mDayLarge.Height + 10));
                        graphics.DrawTexture(MenuUnderlay, Color.White, pos);

                        // Draw the option text
                        mode = "Day";

                        var dimensions = menuFont.MeasureText(mode);
                        descPos = new Vector2((int) ((mDayLarge.Width - dimensions.X) / 2) + mDayLargePos.X, (int) (mDayLargePos.Y + mDayLarge.Height + 10 + dimensions.Y / 2f));

                        graphics.DrawOutlinedText(menuFont, mode, Color.Black, Color.White, descPos);
                    }
                    break;
            }

            var buyText = "Buy";
            var acceptText = "Accept";
            var cancelText = "Back";

            const float BorderX = 128f;
            const float BorderY = 72f;

            const float ButtonOffsetX = 120f;

            // Button rows use the taller of the B button texture and the font's line spacing as
            // their height.
            var maxHeight = Math.Max(ButtonB.Height, menuFont.LineSpacing);

            // The button column is anchored from the bottom-right corner. Across, it is the
            // viewport width minus ButtonOffsetX, the button width and BorderX; down, it is the
            // viewport height minus one row height and BorderY. The result is truncated to whole
            // pixels.
            var buttonPos = KingSwing.ViewportDisplaySize - new Vector2(ButtonOffsetX + ButtonB.Width + BorderX, maxHeight + BorderY);
            buttonPos = new Vector2((int) buttonPos.X, (int) buttonPos.Y);

            // The Buy row appears only in trial mode, two row heights above Back. Accept sits one
            // row above Back, which is the bottom row. Each icon is centred vertically in its row,
            // with its label starting just right of it.
            if (Guide.IsTrialMode) {
                graphics.DrawTexture(ButtonX, Color.White, new Vector2(buttonPos.X, (int) (buttonPos.Y + (maxHeight - ButtonY.Height) / 2f) - maxHeight * 2));
                graphics.DrawOutlinedText(UIManager.MenuFont, buyText, Color.Black, Color.White, new Vector2(buttonPos.X + ButtonY.Width, (int) (buttonPos.Y + (maxHeight - menuFont.LineSpacing) / 2f - maxHeight * 2)));
            }

            graphics.DrawTexture(ButtonA, Color.White, new Vector2(buttonPos.X, (int) (buttonPos.Y + (maxHeight - ButtonA.Height) / 2f) - maxHeight));
            graphics.DrawOutlinedText(UIManager.MenuFont, acceptText, Color.Black, Color.White, new Vector2(buttonPos.X + ButtonA.Width, (int) (buttonPos.Y + (maxHeight - menuFont.LineSpacing) / 2f) - maxHeight));

            graphics.DrawTexture(ButtonB, Color.White, new Vector2(buttonPos.X, (int) (buttonPos.Y + (maxHeight - ButtonB.Height) / 2f)));
            graphics.DrawOutlinedText(UIManager.MenuFont, cancelText, Color.Black, Color.White, new Vector2(buttonPos.X + ButtonB.Width, (int) (buttonPos.Y + (maxHeight - menuFont.LineSpacing) / 2f)));
        }

        #endregion

        #region Reset

        /// <summary>
        /// Resets this screen.
        /// </summary>
        public void Reset() {
            // Returns the menu to the first mode, with day selected and mode selection active.
            mIsNightSelected = false;
            mState = State.SelectingMode;
            mSelectedIndex = 0;
        }

        #endregion
    }
}
