/*
 * Provides a vertical list of menu entries with a wrapping selection moved by the MenuUp and
 * MenuDown inputs, and each move plays the up/down navigation sound. Every Draw lays out the
 * entries again, centred from y 220. It then draws an underlay behind the selected entry, the
 * entries themselves, and the selected entry's description centred at y 600. Selecting and
 * cancelling go through virtual methods that subclasses can override.
 */
namespace LorreNor.KingSwing.UI {
    #region Using Statements
    using System;
    using System.Collections.Generic;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Content;
    using Microsoft.Xna.Framework.Graphics;
    using LorreNor.KingSwing.Audio;
    using LorreNor.KingSwing.Input;
    #endregion
    
    public abstract class MenuScreen : Screen {
        public int SelectedIndex { get; private set; }

        protected IList<MenuEntry> MenuEntries {
            get { return mMenuEntries; }
        }

        float mDescOffset;
        List<MenuEntry> mMenuEntries = new List<MenuEntry>();

        public MenuScreen(string name) : base(name) {
            TransitionOnTime = TimeSpan.FromSeconds(0.25);
            TransitionOffTime = TimeSpan.FromSeconds(0.25);
        }

        public override void HandleInput(GameTime gameTime) {
            base.HandleInput(gameTime);

            if (InputManager.IsPressed("MenuUp")) {
                // Wraps from the first entry to the last; with three entries, Up at index 0 gives
                // index 2.
                SelectedIndex--;

                if (SelectedIndex < 0)
                    SelectedIndex = mMenuEntries.Count - 1;

                // This call uses the overload without a volume, so the effect sound plays at the
                // current effect volume.
                SoundManager.PlaySound(NavigateUpDownSound, false, 0f, 0f);
            }

            if (InputManager.IsPressed("MenuDown")) {
                SelectedIndex++;

                if (SelectedIndex >= mMenuEntries.Count)
                    SelectedIndex = 0;

                SoundManager.PlaySound(NavigateUpDownSound, false, 0f, 0f);
            }
        }

        public override void Draw(Graphics graphics, GameTime gameTime) {
            base.Draw(graphics, gameTime);

            // Layout is redone every frame, so entries whose size changes are centred again
            // without extra calls.
            UpdateMenuEntryLocations();
            SetMenuEntryDescLocations();

            // Draw the underlay
            if (mMenuEntries.Count > 0) {
                MenuEntry entry = mMenuEntries[SelectedIndex];
                // The underlay is centred horizontally and centred vertically on the selected
                // entry's row, with both coordinates truncated to whole pixels.
                Vector2 position = new Vector2((int)((KingSwing.ViewportDisplayWidth - MenuUnderlay.Width) / 2f), (int)(entry.Position.Y + entry.Height / 2f - MenuUnderlay.Height / 2f));
                graphics.DrawTexture(MenuUnderlay, Color.White, position);
            }

            // Draw menu items
            for (int i = 0; i < mMenuEntries.Count; i++)
                mMenuEntries[i].Draw(graphics);

            // Draw the descriptor if there exists one
            if (mMenuEntries.Count > 0) {
                MenuEntry selectedEntry = mMenuEntries[SelectedIndex];
                Vector2 size = UIManager.MenuFont.MeasureText(selectedEntry.Description);
                Vector2 position = new Vector2((int)((KingSwing.ViewportDisplayWidth - size.X) / 2f), 600);
                graphics.DrawOutlinedText(UIManager.MenuFont, selectedEntry.Description, Color.Black, MenuEntry.Color, position);
            }
        }

        protected internal virtual void OnSelectEntry(int entryIndex) {
            mMenuEntries[entryIndex].InvokeSelected();
        }

        protected virtual void OnCancel() {
            ExitScreen();
        }

        /// <summary>
        /// Matches the (object, EventArgs) handler shape, so cancelling can be attached to a
        /// standard event.
        /// </summary>
        protected void OnCancel(object sender, EventArgs e) {
            OnCancel();
        }

        protected virtual void UpdateMenuEntryLocations() {
            float menuYStart = 220;
            float scrollDistance = 0f;

            for (int i = 0; i < mMenuEntries.Count; i++) {
                MenuEntry entry = mMenuEntries[i];

                // Each entry is centred and placed directly below the previous one; heights 40 and
                // 50 give y positions 220, 260 and 310.
                entry.Position = new Vector2((int)((KingSwing.ViewportDisplayWidth - entry.Width) / 2f), (int)(menuYStart + scrollDistance));
                scrollDistance += entry.Height;
            }
        }

        protected virtual void SetMenuEntryDescLocations() {
            // Squaring the transition position makes each frame's change shrink fast as the
            // transition nears its end. At position 0.5 with three entries, 0.25 × 256 × 3 = 192
            // is subtracted during TransitionOn; every other state adds with a factor of 512
            // instead.
            float transitionDistance = (float)Math.Pow(TransitionPosition, 2);

            if (ScreenState == ScreenState.TransitionOn)
                mDescOffset -= transitionDistance * 256 * mMenuEntries.Count;
            else
                mDescOffset += transitionDistance * 512 * mMenuEntries.Count;
        }
    } // LorreNor.KingSwing.UI.MenuScreen class
} // LorreNor.KingSwing.UI namespace
