/*
 * Shows one page of high scores chosen by two wrapping selectors: a group (local, global or the
 * player's own) and a game mode table (endless, time attack, ropes). HandleInput moves between the
 * two selector rows, steps the active selector on left/right with auto-repeat, pages global scores
 * with the toggle buttons and offers purchase in trial mode. Each selection change calls
 * RefreshPage, which reloads pages from KingSwing.ScoreManager and recomputes mPageCount. Draw
 * reads the same selection fields to pick one of nine cached TopScorePage fields, and Reset, also
 * run when the HighscoreManager load completes, starts score sharing and loads the first page of
 * every table.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using LorreNor.KingSwing;
using LorreNor.KingSwing.Audio;
using LorreNor.KingSwing.HighScores;
using LorreNor.KingSwing.Input;

namespace LorreNor.KingSwing.UI
{
    /// <summary>
    /// Screen that displays the local, global and personal high score tables.
    /// </summary>
    public class HighscoreScreen : Screen
    {
        /// <summary>
        /// Rows per page, used both when requesting pages and when turning a row index into a rank.
        /// </summary>
        private const int PageSize = 10;
        /// <summary>
        /// Seconds for a direction arrow to slide fully out by 15 pixels, or fully back.
        /// </summary>
        private const float IndicatorCycleTime = .1f;

        #region Scores

        /// <summary>
        /// One cached page per group and mode, and Draw picks among these nine by
        /// mSelectedGroupIndex and mSelectedTableIndex. The local pages are assigned only in Reset,
        /// always with page index 0.
        /// </summary>
        private TopScorePage mLocalEndlessScores;
        private TopScorePage mGlobalEndlessScores;
        private TopScorePage mGamerEndlessScores;

        private TopScorePage mLocalTimeAttackScores;
        private TopScorePage mGlobalTimeAttackScores;
        private TopScorePage mGamerTimeAttackScores;

        private TopScorePage mLocalRopesScores;
        private TopScorePage mGlobalRopesScores;
        private TopScorePage mGamerRopesScores;

        /// <summary>
        /// Index order matters: 0 local, 1 global, 2 my scores, matching the switch in Draw and the
        /// cast in RefreshCount.
        /// </summary>
        private string[] mGroupNames = new string[] { "LOCAL SCORES", "GLOBAL SCORES", "MY SCORES" };
        private string[] mModeNames = new string[] { "ENDLESS", "TIME ATTACK", "ROPES" };
        /// <summary>
        /// Active selector row: 0 is the group row and 1 the table row. Starting at 1 means
        /// left/right first change the game mode.
        /// </summary>
        private int mSelectedIndex = 1;
        private int mSelectedGroupIndex;
        private int mSelectedTableIndex;
        private int mPageIndex;
        /// <summary>
        /// Set by RefreshCount. With 0 pages, ToggleRight can never advance, because mPageIndex
        /// &lt; -1 fails.
        /// </summary>
        private int mPageCount;

        /// <summary>
        /// Auto-repeat timing: mElapsedSwitchTime counts toward mSwitchDelay while mIsSwitching is
        /// set.
        /// </summary>
        private float mElapsedSwitchTime;
        private float mSwitchDelay;
        private bool mIsSwitching;
        /// <summary>
        /// Arrow animation: the time grows to IndicatorCycleTime while moving away, then shrinks
        /// back to 0 once the direction is released. mSwitchDirection says which arrow moves.
        /// </summary>
        private float mElapsedIndicatorTime;
        private bool mIsIndicatorMovingAway;
        private SwitchDirection mSwitchDirection;

        /// <summary>
        /// Initializes a new instance of the HighscoreScreen class.
        /// </summary>
        public HighscoreScreen()
            : base("HighScore")
        {
            this.TransitionOnTime = TimeSpan.FromSeconds(.25);
            this.TransitionOffTime = TimeSpan.FromSeconds(.25);
            // Each time the manager's LoadCompleted event fires, the handler runs Reset, which
            // loads every page again.
            HighscoreManager.LoadCompleted += new EventHandler(HighscoreManager_LoadCompleted);
        }

        /// <see cref="Screen.Load(GraphicsDevice, ContentManager)"/>
        public override void Load(GraphicsDevice graphicsDevice, ContentManager contentManager)
        {
            base.Load(graphicsDevice, contentManager);
            this.Background = Texture.Load("UI/Screen/SubMenu");
        }

        #endregion


        #region HandleInput / Draw

        /// <summary>
        /// Handles user input for the given game time.
        /// </summary>
        /// <param name="gameTime">Time passed since the last call to HandleInput.</param>
        public override void HandleInput(GameTime gameTime)
        {
            float deltaTime = (float)gameTime.ElapsedGameTime.TotalSeconds;
            if (InputManager.IsPressed("MenuUp"))
            {
                // Up and down wrap between the two rows only (1 to 0 to 1), and the arrow
                // animation restarts at rest for the new row.
                mSelectedIndex--;
                if (mSelectedIndex < 0)
                {
                    mSelectedIndex = 1;
                }
                mElapsedIndicatorTime = 0;
                mSwitchDirection = SwitchDirection.None;
            }
            else if (InputManager.IsPressed("MenuDown"))
            {
                mSelectedIndex++;
                if (mSelectedIndex > 1)
                {
                    mSelectedIndex = 0;
                }
                mElapsedIndicatorTime = 0;
                mSwitchDirection = SwitchDirection.None;
            }
            
            // A press steps once right away, then arms auto-repeat with a half-second delay, and
            // the arrow on the pressed side starts sliding out.
            if (InputManager.IsPressed("MenuLeft"))
            {
                if (mSelectedIndex == 0)
                {
                    SwitchGroupLeft();

                }
                else
                {
                    SwitchTableLeft();
                }
                mIsSwitching = true;
                mElapsedSwitchTime = 0;
                mSwitchDelay = .50f;
                mSwitchDirection = SwitchDirection.Left;
                mIsIndicatorMovingAway = true;
            }
            else if (InputManager.IsPressed("MenuRight"))
            {
                if (mSelectedIndex == 0)
                {
                    SwitchGroupRight();
                }
                else
                {
                    SwitchTableRight();
                }
                mIsSwitching = true;
                mElapsedSwitchTime = 0;
                mSwitchDelay = .50f;
                mSwitchDirection = SwitchDirection.Right;
                mIsIndicatorMovingAway = true;
            }
            // Only releasing the direction that started the repeat stops it. Each && pair binds
            // before the ||.
            if (InputManager.IsReleased("MenuLeft") && mSwitchDirection == SwitchDirection.Left || InputManager.IsReleased("MenuRight") && mSwitchDirection == SwitchDirection.Right)
            {
                mIsSwitching = false;
            }

            if (mIsSwitching)
            {
                mElapsedSwitchTime += deltaTime;
                if (mElapsedSwitchTime >= mSwitchDelay)
                {
                    // Subtracting the delay keeps the leftover time. Holding left for 1.2 s steps
                    // at the press, at 0.5 s and at 1.0 s, which is three steps with 0.2 s
                    // carried.
                    mElapsedSwitchTime -= mSwitchDelay;

                    switch (mSwitchDirection)
                    {
                        case SwitchDirection.Left:
                            if (mSelectedIndex == 0)
                            {
                                SwitchGroupLeft();
                            }
                            else
                            {
                                SwitchTableLeft();
                            }
                            break;
                        case SwitchDirection.Right:
                            if (mSelectedIndex == 0)
                            {
                                SwitchGroupRight();
                            }
                            else
                            {
                                SwitchTableRight();
                            }
                            break;
                    }
                }
            }

            // Once fully out (clamped at 0.1 s), the arrow stays out while its button is held and
            // slides back over 0.1 s after release. Draw scales this time to 0–15 pixels.
            if (mIsIndicatorMovingAway)
            {
                mElapsedIndicatorTime += deltaTime;
                if (mElapsedIndicatorTime >= IndicatorCycleTime)
                {
                    mElapsedIndicatorTime = IndicatorCycleTime;
                    mIsIndicatorMovingAway = false;
                }
            }
            else if (mElapsedIndicatorTime > 0 && ((!InputManager.IsDown("MenuLeft") && mSwitchDirection == SwitchDirection.Left) || (!InputManager.IsDown("MenuRight") && mSwitchDirection == SwitchDirection.Right)))
            {
                mElapsedIndicatorTime -= deltaTime;
                if (mElapsedIndicatorTime <= 0)
                {
                    mElapsedIndicatorTime = 0;
                }
            }

            // Cancel returns to the main menu
            if (InputManager.IsPressed("Cancel"))
            {
                GC.Collect();
                this.ActivateScreen = "Main Menu";
                this.ExitScreen();
            }

            #region Paging

            // Paging works only for the global group and only within 0 to mPageCount - 1, and each
            // step reloads the current table's pages.
            if (InputManager.IsPressed("ToggleLeft") && mSelectedGroupIndex == 1 && mPageIndex > 0)
            {
                mPageIndex--;
                RefreshPage();
            }
            if (InputManager.IsPressed("ToggleRight") && mSelectedGroupIndex == 1 && mPageIndex < mPageCount - 1)
            {
                mPageIndex++;
                RefreshPage();
            }
            #endregion

            #region Purchase

            // A signed-in gamer allowed to buy content gets the marketplace. Otherwise, or with no
            // gamer at the controlling player's index, a one-pane sign-in opens that accepts local
            // profiles. Nothing opens while the guide is visible, and exceptions from these calls
            // are caught and ignored.
            if (Guide.IsTrialMode)
            {
                if (InputManager.IsPressed("Purchase"))
                {
                    try
                    {
                        SignedInGamer gamer = Gamer.SignedInGamers[InputManager.ControllingPlayer];
                        if (gamer != null)
                        {
                            if (gamer.Privileges.AllowPurchaseContent)
                            {
                                if (!Guide.IsVisible)
                                {
                                    Guide.ShowMarketplace(InputManager.ControllingPlayer);
                                }
                            }
                            else
                            {
                                if (!Guide.IsVisible)
                                {
                                    Guide.ShowSignIn(1, false);
                                }
                            }
                        }
                        else
                        {
                            if (!Guide.IsVisible)
                            {
                                Guide.ShowSignIn(1, false);
                            }
                        }
                    }
                    catch
                    {
                    }
                }
            }

            #endregion

            base.HandleInput(gameTime);
        }

        /// <see cref="Screen.Draw(Graphics, GameTime)"/>
        public override void Draw(Graphics graphics, GameTime gameTime)
        {
            base.Draw(graphics, gameTime);

            Font menuFont = UIManager.MenuFont;
            Font largeFont = UIManager.LargeFont;

            // Group and table names are centered horizontally at y 106 and 146, and the arrows
            // below use these same rows.
            string groupText = mGroupNames[mSelectedGroupIndex];
            Vector2 groupSize = UIManager.MenuFont.MeasureText(groupText);
            Vector2 groupPosition = new Vector2((KingSwing.ViewportDisplayWidth - groupSize.X) / 2, 106);
            graphics.DrawText(menuFont, groupText, Color.White, groupPosition);

            string tableText = mModeNames[mSelectedTableIndex];
            Vector2 tableSize = UIManager.MenuFont.MeasureText(tableText);
            Vector2 tablePosition = new Vector2((int)((KingSwing.ViewportDisplayWidth - tableSize.X) / 2), 146);
            graphics.DrawText(menuFont, tableText, Color.White, tablePosition);

            // For example, an mElapsedIndicatorTime of 0.05 gives a 7.5 pixel slide.
            float indicatorDisplacement = 15 * (mElapsedIndicatorTime / IndicatorCycleTime);
            // Centers the horizontal arrows vertically on a text line, and the selected row's y is
            // added next.
            float indicatorVOffset = (int)(menuFont.LineSpacing / 2f - DirectionIndicatorHorizontal.Height / 2f);
            // With the group row selected, a flipped vertical arrow sits below the group name.
            // Otherwise it sits above the table name.
            if (mSelectedIndex == 0)
            {
                indicatorVOffset += 106;
                graphics.DrawTexture(DirectionIndicatorVertical, new Vector2((int)((KingSwing.ViewportDisplayWidth - DirectionIndicatorVertical.Width) / 2f), 106 + 84), SpriteEffects.FlipVertically);
            }
            else
            {
                indicatorVOffset += 146;
                graphics.DrawTexture(DirectionIndicatorVertical, new Vector2((int)((KingSwing.ViewportDisplayWidth - DirectionIndicatorVertical.Width) / 2f), 72));
            }

            // Only the arrow on the side of mSwitchDirection is displaced, the left one leftward
            // and the right one rightward, and with None neither moves.
            graphics.DrawTexture(DirectionIndicatorHorizontal, new Vector2(497 - (mSwitchDirection == SwitchDirection.Left ? indicatorDisplacement : 0) - 10, indicatorVOffset));
            graphics.DrawTexture(DirectionIndicatorHorizontal, new Vector2(759 + (mSwitchDirection == SwitchDirection.Right ? indicatorDisplacement : 0) + 10, indicatorVOffset), SpriteEffects.FlipHorizontally);

            #region Draw Tables

            // In trial mode the global group shows a purchase prompt in place of the table, and
            // the paging hints are skipped too.
            if (Guide.IsTrialMode && mSelectedGroupIndex == 1)
            {
                string buyText = "BUY THE GAME TO VIEW GLOBAL SCORES";
                Vector2 buySize = UIManager.MenuFont.MeasureText(buyText);
                Vector2 buyPosition = (KingSwing.ViewportDisplaySize - buySize) / 2;
                buyPosition = new Vector2((int)buyPosition.X, (int)buyPosition.Y);
                graphics.DrawText(menuFont, buyText, Color.White, buyPosition);
            }
            else
            {
                // page stays null when an index is outside 0–2, and then no rows are drawn.
                TopScorePage page = null;

                switch (mSelectedGroupIndex)
                {
                    // Local High Scores
                    case 0:
                        switch (mSelectedTableIndex)
                        {
                            case 0:
                                page = mLocalEndlessScores;
                                break;
                            case 1:
                                page = mLocalTimeAttackScores;
                                break;
                            case 2:
                                page = mLocalRopesScores;
                                break;
                        }
                        break;

                    // Global High Scores
                    case 1:
                        switch (mSelectedTableIndex)
                        {
                            case 0:
                                page = mGlobalEndlessScores;
                                break;
                            case 1:
                                page = mGlobalTimeAttackScores;
                                break;
                            case 2:
                                page = mGlobalRopesScores;
                                break;
                        }
                        break;
                    // My Scores
                    case 2:
                        switch (mSelectedTableIndex)
                        {
                            case 0:
                                page = mGamerEndlessScores;
                                break;
                            case 1:
                                page = mGamerTimeAttackScores;
                                break;
                            case 2:
                                page = mGamerRopesScores;
                                break;
                        }
                        break;
                }
                if (page != null)
                {
                    TopScoreEntry[] entries = page.Entries;
                    Vector2 scorePosition = new Vector2(250, 211);
                    // Null entries are skipped but still advance Y, so each row keeps its slot on
                    // the page.
                    for (int index = 0; index < entries.Length; index++)
                    {
                        if (entries[index] != null)
                        {
                            // Rank continues across pages: index 3 on page 2 gives 2 * 10 + 4 =
                            // 24. Rank, gamertag and score go at x 250, 450 and 1000. Each text is
                            // built in the shared StringBuilderTools.Instance and cleared right
                            // after drawing, so the next Append starts empty.
                            StringBuilderTools.Append(mPageIndex * PageSize + (index + 1));
                            StringBuilderTools.Append(".");
                            graphics.DrawText(largeFont, StringBuilderTools.Instance, Color.White, scorePosition);
                            StringBuilderTools.Clear();
                            StringBuilderTools.Append(entries[index].Gamertag);
                            graphics.DrawText(largeFont, StringBuilderTools.Instance, Color.White, new Vector2(scorePosition.X + 200, scorePosition.Y));
                            StringBuilderTools.Clear();

                            StringBuilderTools.Append(entries[index].Score);
                            graphics.DrawText(largeFont, StringBuilderTools.Instance, Color.White, new Vector2(scorePosition.X + 750, scorePosition.Y));
                            StringBuilderTools.Clear();
                        }
                        scorePosition.Y += largeFont.LineSpacing - 2;
                    }
                }
                // These hints appear only for the global group with more than one page. Two
                // triggers sit 40 pixels apart, centered and 72 pixels above the bottom, with
                // "Previous" right-aligned to the left trigger and "Next" after the right one.
                if (mSelectedGroupIndex == 1 && mPageCount > 1)
                {
                    float triggerWidth = LeftTrigger.Width * 2 + 40;
                    float triggerHeight = LeftTrigger.Height;
                    Vector2 triggerPosition = new Vector2((int)((KingSwing.ViewportDisplayWidth - triggerWidth) / 2), KingSwing.ViewportDisplayHeight - (triggerHeight + 72));
                    graphics.DrawTexture(LeftTrigger, triggerPosition);
                    graphics.DrawTexture(RightTrigger, triggerPosition + new Vector2(triggerWidth - LeftTrigger.Width, 0));

                    string previousText = "Previous";
                    string nextText = "Next";
                    Vector2 previousSize = menuFont.MeasureText(previousText);
                    graphics.DrawOutlinedText(menuFont, previousText, Color.Black, Color.White, new Vector2((int)(triggerPosition.X - previousSize.X), (int)(triggerPosition.Y + (triggerHeight - menuFont.LineSpacing) / 2)));
                    graphics.DrawOutlinedText(menuFont, nextText, Color.Black, Color.White, new Vector2((int)(triggerPosition.X + triggerWidth), (int)(triggerPosition.Y + (triggerHeight - menuFont.LineSpacing) / 2)));
                }
            }
            #endregion

            #region Draw Buttons

            string purchaseText = "Buy";
            string backText = "Back";
            // Back sits at the bottom right, inset 128 from the right and 72 from the bottom. In
            // trial mode Buy is drawn one row height above it.
            float width = ButtonB.Width + 120;
            float height = Math.Max(ButtonB.Height, menuFont.LineSpacing);
            Vector2 buttonPosition = KingSwing.ViewportDisplaySize - new Vector2(width + 128, height + 72);
            buttonPosition = new Vector2((int)buttonPosition.X, (int)buttonPosition.Y);

            // Draw Purchase
            if (Guide.IsTrialMode)
            {
                graphics.DrawTexture(ButtonX, Color.White, new Vector2(buttonPosition.X, (int)(buttonPosition.Y + (height - ButtonY.Height) / 2) - height));
                graphics.DrawOutlinedText(UIManager.MenuFont, purchaseText, Color.Black, Color.White, new Vector2(buttonPosition.X + ButtonY.Width, (int)(buttonPosition.Y + (height - menuFont.LineSpacing) / 2 - height)));
            }

            // Draw Back
            graphics.DrawTexture(ButtonB, Color.White, new Vector2(buttonPosition.X, (int)(buttonPosition.Y + (height - ButtonB.Height) / 2)));
            graphics.DrawOutlinedText(UIManager.MenuFont, backText, Color.Black, Color.White, new Vector2(buttonPosition.X + ButtonB.Width, (int)(buttonPosition.Y + (height - menuFont.LineSpacing) / 2)));

            #endregion

        }

        #endregion

        #region Score Pages

        /// <summary>
        /// Starts score sharing, selects the given filter and table and loads the first page of every table.
        /// </summary>
        /// <param name="initialFilter">The score group to show first.</param>
        /// <param name="initialTable">The game mode table to show first.</param>
        public void Reset(HighscoreTableFilter initialFilter, HighscoreTable initialTable)
        {
            // Sharing starts for the controlling player before any page is requested.
            HighscoreManager manager = KingSwing.ScoreManager;
            manager.StartSharing(InputManager.ControllingPlayer);
            // Selects the table row and page 0. Enum values outside the three cases leave the
            // previous group or table index unchanged.
            mSelectedIndex = 1;
            mPageIndex = 0;

            switch (initialFilter)
            {
                case HighscoreTableFilter.Local:
                    mSelectedGroupIndex = 0;
                    break;
                case HighscoreTableFilter.Global:
                    mSelectedGroupIndex = 1;
                    break;
                case HighscoreTableFilter.Gamer:
                    mSelectedGroupIndex = 2;
                    break;
            }

            switch (initialTable)
            {
                case HighscoreTable.Endless:
                    mSelectedTableIndex = 0;
                    break;
                case HighscoreTable.TimeAttack:
                    mSelectedTableIndex = 1;
                    break;
                case HighscoreTable.Ropes:
                    mSelectedTableIndex = 2;
                    break;
            }

            // Runs after the indices are set, so it counts the newly selected group and table.
            RefreshCount();

            // All nine tables get their first page, so Draw has a cached page for any group and
            // table before RefreshPage runs.
            mLocalEndlessScores = manager.GetScores(HighscoreTable.Endless, HighscoreTableFilter.Local, PageSize, 0);
            mGlobalEndlessScores = manager.GetScores(HighscoreTable.Endless, HighscoreTableFilter.Global, PageSize, 0);
            mGamerEndlessScores = manager.GetScores(HighscoreTable.Endless, HighscoreTableFilter.Gamer, PageSize, 0);

            mLocalTimeAttackScores = manager.GetScores(HighscoreTable.TimeAttack, HighscoreTableFilter.Local, PageSize, 0);
            mGlobalTimeAttackScores = manager.GetScores(HighscoreTable.TimeAttack, HighscoreTableFilter.Global, PageSize, 0);
            mGamerTimeAttackScores = manager.GetScores(HighscoreTable.TimeAttack, HighscoreTableFilter.Gamer, PageSize, 0);

            mLocalRopesScores = manager.GetScores(HighscoreTable.Ropes, HighscoreTableFilter.Local, PageSize, 0);
            mGlobalRopesScores = manager.GetScores(HighscoreTable.Ropes, HighscoreTableFilter.Global, PageSize, 0);
            mGamerRopesScores = manager.GetScores(HighscoreTable.Ropes, HighscoreTableFilter.Gamer, PageSize, 0);

            // For my scores, mPageIndex comes from the returned page's Index, so drawn ranks
            // follow the page the manager gave back rather than page 0.
            if (initialFilter == HighscoreTableFilter.Gamer)
            {
                RefreshPageIndex();
            }
        }

        /// <summary>
        /// Reloads only the global and my-scores pages of the selected table at mPageIndex, and the
        /// local pages keep their first page from Reset. Callers set mPageIndex first: the switch
        /// methods reset it to 0 and the paging input moves it by one.
        /// </summary>
        private void RefreshPage()
        {
            HighscoreManager manager = KingSwing.ScoreManager;
            switch (mSelectedTableIndex)
            {
                case 0:
                    mGlobalEndlessScores = manager.GetScores(HighscoreTable.Endless, HighscoreTableFilter.Global, PageSize, mPageIndex);
                    mGamerEndlessScores = manager.GetScores(HighscoreTable.Endless, HighscoreTableFilter.Gamer, PageSize, mPageIndex);
                    break;
                case 1:
                    mGlobalTimeAttackScores = manager.GetScores(HighscoreTable.TimeAttack, HighscoreTableFilter.Global, PageSize, mPageIndex);
                    mGamerTimeAttackScores = manager.GetScores(HighscoreTable.TimeAttack, HighscoreTableFilter.Gamer, PageSize, mPageIndex);
                    break;
                case 2:
                    mGlobalRopesScores = manager.GetScores(HighscoreTable.Ropes, HighscoreTableFilter.Global, PageSize, mPageIndex);
                    mGamerRopesScores = manager.GetScores(HighscoreTable.Ropes, HighscoreTableFilter.Gamer, PageSize, mPageIndex);
                    break;
            }
            // The count is redone for the current group and table after loading.
            RefreshCount();
            // As in Reset, my-scores pages decide mPageIndex themselves.
            if (mSelectedGroupIndex == 2)
            {
                RefreshPageIndex();
            }
        }

        /// <summary>
        /// Computes mPageCount by rounding up: 25 scores give 2 full pages plus 1 for the remaining
        /// 5, so 3, while 20 give 2 and 0 give 0.
        /// </summary>
        private void RefreshCount()
        {
            HighscoreTable table = HighscoreTable.Endless;
            switch (mSelectedTableIndex)
            {
                case 0:
                    table = HighscoreTable.Endless;
                    break;
                case 1:
                    table = HighscoreTable.TimeAttack;
                    break;
                case 2:
                    table = HighscoreTable.Ropes;
                    break;
            }
            // The cast uses the group index as a HighscoreTableFilter, so it depends on the enum's
            // numeric values following the order of mGroupNames.
            int count = KingSwing.ScoreManager.GetCount(table, (HighscoreTableFilter)mSelectedGroupIndex);
            if (count % PageSize > 0)
            {
                mPageCount = count / PageSize + 1;
                return;
            }
            mPageCount = count / PageSize;
        }

        /// <summary>
        /// Copies the Index of the selected table's my-scores page into mPageIndex. It reads the
        /// cached field, so it must run after that page is loaded.
        /// </summary>
        private void RefreshPageIndex()
        {
            switch (mSelectedTableIndex)
            {
                case 0:
                    mPageIndex = mGamerEndlessScores.Index;
                    break;
                case 1:
                    mPageIndex = mGamerTimeAttackScores.Index;
                    break;
                case 2:
                    mPageIndex = mGamerRopesScores.Index;
                    break;
            }
        }

        /// <summary>
        /// Whenever the manager finishes loading, the screen goes back to global endless scores at
        /// page 0.
        /// </summary>
        private void HighscoreManager_LoadCompleted(object sender, EventArgs args)
        {
            Reset(HighscoreTableFilter.Global, HighscoreTable.Endless);
        }

        #endregion

        #region Switching

        /// <summary>
        /// Each of the four switch methods wraps its index within 0–2 (0 - 1 becomes 2, 2 + 1
        /// becomes 0), returns to page 0, reloads through RefreshPage and plays the navigate sound.
        /// </summary>
        private void SwitchGroupLeft()
        {
            mSelectedGroupIndex--;
            if (mSelectedGroupIndex < 0)
            {
                mSelectedGroupIndex = 2;
            }
            mPageIndex = 0;
            RefreshPage();
            SoundManager.PlaySound(NavigateLeftRightSound, false, 0, 0);
        }

        private void SwitchGroupRight()
        {
            mSelectedGroupIndex++;
            if (mSelectedGroupIndex > 2)
            {
                mSelectedGroupIndex = 0;
            }
            mPageIndex = 0;
            RefreshPage();
            SoundManager.PlaySound(NavigateLeftRightSound, false, 0, 0);
        }

        private void SwitchTableLeft()
        {
            mSelectedTableIndex--;
            if (mSelectedTableIndex < 0)
            {
                mSelectedTableIndex = 2;
            }
            mPageIndex = 0;
            RefreshPage();
            SoundManager.PlaySound(NavigateLeftRightSound, false, 0, 0);
        }

        private void SwitchTableRight()
        {
            mSelectedTableIndex++;
            if (mSelectedTableIndex > 2)
            {
                mSelectedTableIndex = 0;
            }
            mPageIndex = 0;
            RefreshPage();
            SoundManager.PlaySound(NavigateLeftRightSound, false, 0, 0);
        }

        #endregion
    }
}
