/*
 * Runs the options menu: four rows for master, effect and music volume and the gore switch, chosen
 * with up and down and changed with left and right. HandleInput applies one step on the first left
 * or right press and starts an auto-repeat. Update continues that repeat while the key stays held,
 * and HandleInput ends it when that key is released. Update slides the side arrows outward after
 * each press and back once the key is let go. Draw shows each volume as a cropped bar and a number
 * of tenths.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using LorreNor.KingSwing.Input;
using LorreNor.KingSwing.Audio;

namespace LorreNor.KingSwing.UI
{
    public class OptionsScreen:Screen
    {
        /// <summary>
        /// Row labels in selection order: indexes 0 to 2 are the volume rows and 3 is gore,
        /// matching the cases in SwitchLeft, SwitchRight and the CanNavigate checks.
        /// </summary>
        private readonly string[] mItemText = {"MASTER VOLUME",
                                               "SOUND EFFECTS VOLUME",
                                               "MUSIC VOLUME",
                                               "GORE"};
        private readonly string[] mItemDescriptions = {"adjust the master volume",
                                                       "adjust the sound effects volume",
                                                       "adjust the music volume",
                                                       "turn the gore on or off"};

        /// <summary>
        /// Seconds for an arrow to slide fully out. Draw turns the timer into an offset of up to 15
        /// pixels.
        /// </summary>
        private const float IndicatorCycleTime = 0.1f;

        /// <summary>
        /// Row pitch: the menu font's line spacing plus 8 pixels, set in Load and used for every
        /// row below the first.
        /// </summary>
        private int mItemHeight;
        private float[] mItemWidths;

        private Vector2[] mItemVectors;
        /// <summary>
        /// Only the three volume rows have a slider background, one pixel below the label row.
        /// </summary>
        private Vector2[] mVolumeBackgroundVectors;

        private Texture mVolumeBackgroundTex;
        private Texture mVolumeBarTex;

        /// <summary>
        /// Stays within 0 to 3; moving past either end wraps to the other.
        /// </summary>
        private int mSelectedIndex;

        /// <summary>
        /// Time held since the last step. Once it reaches mSwitchDelay, one more step is applied.
        /// </summary>
        private float mElapsedSwitchTime;
        private float mSwitchDelay;
        private bool mIsSwitching;

        /// <summary>
        /// Runs from 0 up to IndicatorCycleTime as the arrow moves out, then back down to 0 as it
        /// returns.
        /// </summary>
        private float mElapsedIndicatorTime;
        private bool mIsIndicatorMovingAway;
        
        /// <summary>
        /// Keeps the last direction pressed after the key is released, so the arrow's return and
        /// the release check in HandleInput still know which key to watch.
        /// </summary>
        private SwitchDirection mSwitchDirection;

        public OptionsScreen():base("Options")
        {
            TransitionOnTime = TimeSpan.FromSeconds(.25);
            TransitionOffTime = TimeSpan.FromSeconds(.25);
        }

        public override void Load(GraphicsDevice graphicsDevice, ContentManager contentManager)
        {
            base.Load(graphicsDevice, contentManager);

            Background = Texture.Load("UI/Screen/SubMenu");
            mVolumeBackgroundTex = Texture.Load("UI/Screen/VolumeBackground");
            mVolumeBarTex = Texture.Load("UI/Screen/VolumeBar");

            var font = UIManager.MenuFont;
            mItemHeight = UIManager.MenuFont.LineSpacing + 8;

            mItemWidths = new float[]{font.MeasureText(mItemText[0]).X,
                                      font.MeasureText(mItemText[1]).X,
                                      font.MeasureText(mItemText[2]).X,
                                      font.MeasureText(mItemText[3]).X};

            // Labels stack from y 224 at one row pitch apart. For a line spacing of 40, the rows
            // sit at 224, 272, 320 and 368.
            mItemVectors = new Vector2[]{new Vector2(215, 224),
                                         new Vector2(215, 224 + mItemHeight),
                                         new Vector2(215, 224 + mItemHeight * 2),
                                         new Vector2(215, 224 + mItemHeight * 3)};
            mVolumeBackgroundVectors = new Vector2[]{new Vector2(665, 225),
                                                     new Vector2(665, 225 + mItemHeight),
                                                     new Vector2(665, 225 + mItemHeight * 2)};

            // Every Load sets effect and music volume back to 0.5, while master volume is left as
            // it was.
            SoundManager.EffectVolume = 0.5f;
            SoundManager.MusicVolume = 0.5f;
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            float delta = (float)gameTime.ElapsedGameTime.TotalSeconds;

            // The repeat runs while mIsSwitching is set, which HandleInput sets on a press and
            // clears on release of the same direction.
            if (mIsSwitching)
            {
                mElapsedSwitchTime += delta;

                if (mElapsedSwitchTime >= mSwitchDelay)
                {
                    // Subtracting the delay instead of zeroing keeps the overshoot: with a 0.2 s
                    // delay and 0.21 s elapsed, 0.01 s carries into the next wait. The step acts
                    // on whichever row is selected when it fires.
                    mElapsedSwitchTime -= mSwitchDelay;
                    
                    switch(mSwitchDirection)
                    {
                        case SwitchDirection.Left:
                            SwitchLeft();
                            break;
                        case SwitchDirection.Right:
                            SwitchRight();
                            break;
                    }
                }
            }
            
            // While moving out, the timer is clamped at IndicatorCycleTime and then switches to
            // the return phase.
            if (mIsIndicatorMovingAway)
            {
                mElapsedIndicatorTime += delta;

                if (mElapsedIndicatorTime >= IndicatorCycleTime)
                {
                    mElapsedIndicatorTime = IndicatorCycleTime;
                    mIsIndicatorMovingAway = false;
                }
            }
            else
            {
                // The return only runs while the key for the last direction is up, so holding it
                // keeps the arrow pushed out. The timer is clamped at 0.
                if (mElapsedIndicatorTime > 0)
                {
                    if ((!InputManager.IsDown("MenuLeft") 
                        && mSwitchDirection == SwitchDirection.Left)
                        || (!InputManager.IsDown("MenuRight")
                            && mSwitchDirection == SwitchDirection.Right))
                    {
                        mElapsedIndicatorTime -= delta;

                        if (mElapsedIndicatorTime <= 0)
                        {
                            mElapsedIndicatorTime = 0;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Up and down are handled before left and right, so a press of left in the same frame as
        /// down acts on the newly selected row.
        /// </summary>
        public override void HandleInput(GameTime gameTime)
        {
            var delta = (float)gameTime.ElapsedGameTime.TotalSeconds;

            if (InputManager.IsPressed("MenuUp"))
            {
                mSelectedIndex--;

                if (mSelectedIndex < 0)
                    mSelectedIndex = 3;

                SoundManager.PlaySound(NavigateUpDownSound, false, 0f, 0f);
            }
            else if (InputManager.IsPressed("MenuDown"))
            {
                mSelectedIndex++;

                if (mSelectedIndex > 3)
                    mSelectedIndex = 0;

                SoundManager.PlaySound(NavigateUpDownSound, false, 0f, 0f);
            }

            // The first step is applied at once, and auto-repeat starts from zero elapsed time.
            // Presses are ignored when the selected volume is already at its limit.
            if (InputManager.IsPressed("MenuLeft")
                && CanNavigateLeft())
            {
                SwitchLeft();

                mIsSwitching = true;
                mElapsedSwitchTime = 0;
                // The gore row repeats every 0.5 s and the volume rows every 0.2 s, so holding the
                // key on gore toggles it more slowly.
                mSwitchDelay = mSelectedIndex > 2 ? .5f : .2f;
                mSwitchDirection = SwitchDirection.Left;

                mIsIndicatorMovingAway = true;
            }
            else if (InputManager.IsPressed("MenuRight") 
                     && CanNavigateRight())
            {
                SwitchRight();

                mIsSwitching = true;
                mElapsedSwitchTime = 0;
                mSwitchDelay = mSelectedIndex > 2 ? .5f : .2f;
                mSwitchDirection = SwitchDirection.Right;

                mIsIndicatorMovingAway = true;
            }
            
            // Only releasing the key of the active direction ends the repeat; releasing the other
            // one has no effect.
            if ((InputManager.IsReleased("MenuLeft")
                 && mSwitchDirection == SwitchDirection.Left)
                || (InputManager.IsReleased("MenuRight")
                    && mSwitchDirection == SwitchDirection.Right))
            {
                mIsSwitching = false;
            }
            
            if (InputManager.IsPressed("Cancel"))
            {
                // Resetting the arrow timer keeps the arrows from being left pushed out when
                // leaving for the main menu.
                mElapsedIndicatorTime = 0;
                mIsIndicatorMovingAway = false;

                ActivateScreen = "Main Menu";
                ExitScreen();
            }

            base.HandleInput(gameTime);
        }

        public override void Draw(Graphics graphics, Microsoft.Xna.Framework.GameTime gameTime)
        {
            base.Draw(graphics, gameTime);

            var font = UIManager.MenuFont;

            for (int i = 0; i < 4; i++)
            {
                graphics.DrawOutlinedText(font, mItemText[i], Color.Black, Color.White,
                                          mItemVectors[i]);
            }

            // The offset in pixels comes from the timer: at 0.05 s of 0.1 s, the arrow sits 7.5
            // pixels further out.
            float amount = 15 * (mElapsedIndicatorTime / IndicatorCycleTime);

            // Centres the arrow on the selected row: row top plus half the line spacing minus half
            // the arrow height, truncated to whole pixels.
            float y = (int)(mItemVectors[mSelectedIndex].Y + (font.LineSpacing / 2f) 
                            - (DirectionIndicatorHorizontal.Height / 2f));

            // An arrow is hidden when its direction is blocked, and only the arrow for
            // mSwitchDirection moves. The right arrow is the same texture drawn mirrored.
            if (CanNavigateLeft())
            {
                graphics.DrawTexture(DirectionIndicatorHorizontal,
                                     new Vector2((641) - (mSwitchDirection == SwitchDirection.Left ? amount : 0) - 20, y));
            }
            if (CanNavigateRight())
            {
                graphics.DrawTexture(DirectionIndicatorHorizontal,
                                     new Vector2((1065) + (mSwitchDirection == SwitchDirection.Right ? amount : 0) + 20, y),
                                     Microsoft.Xna.Framework.Graphics.SpriteEffects.FlipHorizontally);
            }

            for (int i = 0; i < 3; i++)
            {
                graphics.DrawTexture(mVolumeBackgroundTex, mVolumeBackgroundVectors[i]);
            }

            // Each bar is cropped to its texture width times the volume rounded to one decimal, so
            // 0.47 draws half the bar. The (2, 2) offset sets the bar inside its background.
            graphics.DrawTexture(mVolumeBarTex, Color.White,
                                 mVolumeBackgroundVectors[0] + new Vector2(2, 2),
                                 new Rectangle(0, 0,
                                               (int)(mVolumeBarTex.Width * Math.Round(SoundManager.MasterVolume, 1)),
                                               mVolumeBarTex.Height));
            graphics.DrawTexture(mVolumeBarTex, Color.White,
                                 mVolumeBackgroundVectors[1] + new Vector2(2, 2),
                                 new Rectangle(0, 0,
                                               (int)(mVolumeBarTex.Width * Math.Round(SoundManager.EffectVolume, 1)),
                                               mVolumeBarTex.Height));
            graphics.DrawTexture(mVolumeBarTex, Color.White,
                                 mVolumeBackgroundVectors[2] + new Vector2(2, 2),
                                 new Rectangle(0, 0,
                                               (int)(mVolumeBarTex.Width * Math.Round(SoundManager.MusicVolume, 1)),
                                               mVolumeBarTex.Height));

            // Values are shown in tenths, so 0.5 becomes "5". Each is centred in a 400-pixel span
            // starting at x 665, so text 40 pixels wide starts at 665 + 180 = 845.
            string masterPercentage = ((int)Math.Round(SoundManager.MasterVolume * 10)).ToString();
            var masterPercentageSize = font.MeasureText(masterPercentage);

            graphics.DrawOutlinedText(font, masterPercentage, Color.Black, Color.White,
                                      new Vector2((int)(665 + (400 - masterPercentageSize.X)/2), 224));

            string effectsPercentage = ((int)Math.Round(SoundManager.EffectVolume * 10)).ToString();
            var effectsPercentageSize = font.MeasureText(effectsPercentage);

            graphics.DrawOutlinedText(font, effectsPercentage, Color.Black, Color.White,
                                      new Vector2((int)(665 + (400 - effectsPercentageSize.X) / 2), 224
                                                  + mItemHeight));

            string musicPercentage = ((int)Math.Round(SoundManager.MusicVolume * 10)).ToString();
            var musicPercentageSize = font.MeasureText(musicPercentage);

            graphics.DrawOutlinedText(font, musicPercentage, Color.Black, Color.White,
                                      new Vector2((int)(665 + (400 - musicPercentageSize.X) / 2), 224 
                                                  + mItemHeight * 2));

            string gore = GameplayManager.IsGoreEnabled ? "ON" : "OFF";
            var goreSize = font.MeasureText(gore);

            graphics.DrawOutlinedText(font, gore, Color.Black, Color.White,
                                      new Vector2((int)(665 + (400 - goreSize.X) / 2), 224
                                                  + mItemHeight * 3));
            
            // The Back prompt is the B button followed by the text, in a box ButtonB.Width + 120
            // wide and as tall as the taller of the two. The box sits 128 pixels from the right
            // and 72 from the bottom of ViewportDisplaySize, with both parts centred vertically in
            // it.
            string backText = "Back";
            var size = UIManager.MenuFont.MeasureText(backText);
            float width = ButtonB.Width + 120;
            float height = Math.Max(ButtonB.Height, size.Y);
            var position = KingSwing.ViewportDisplaySize - new Vector2(width + 128, height + 72);
            position = new Vector2((int)position.X, (int)position.Y);
            graphics.DrawTexture(ButtonB, Color.White,
                                 new Vector2(position.X, (int)(position.Y + (height - ButtonB.Height) / 2)));
            graphics.DrawOutlinedText(UIManager.MenuFont, backText,
                                      Color.Black, Color.White, new Vector2(position.X + ButtonB.Width, (int)(position.Y + (height - size.Y) / 2)));
        }

        /// <summary>
        /// The tick plays only when reading the volume back shows a change, so a step that leaves
        /// it as it was is silent. Master passes 1 as the third PlaySound argument, while the
        /// effect and music versions pass their new volume.
        /// </summary>
        private void ChangeMasterVolume(float amount)
        {
            float oldValue = SoundManager.MasterVolume;
            SoundManager.MasterVolume += amount;

            if (oldValue != SoundManager.MasterVolume)
            {
                SoundManager.PlaySound(NavigateLeftRightSound, false, 1f, 0f, 0f);
            }
        }

        private void ChangeEffectsVolume(float amount)
        {
            float oldValue = SoundManager.EffectVolume;
            SoundManager.EffectVolume += amount;

            if (oldValue != SoundManager.EffectVolume)
            {
                SoundManager.PlaySound(NavigateLeftRightSound, false, SoundManager.EffectVolume, 0f, 0f);
            }
        }

        private void ChangeMusicVolume(float amount)
        {
            float oldValue = SoundManager.MusicVolume;
            SoundManager.MusicVolume += amount;

            if (oldValue != SoundManager.MusicVolume)
            {
                SoundManager.PlaySound(NavigateLeftRightSound, false, SoundManager.MusicVolume, 0f, 0f);
            }
        }

        /// <summary>
        /// Gore flips on every call, so left and right both toggle it, and the tick always plays.
        /// </summary>
        private void ToggleGore()
        {
            GameplayManager.IsGoreEnabled = !GameplayManager.IsGoreEnabled;

            SoundManager.PlaySound(NavigateLeftRightSound, false, 1f, 0f, 0f);
        }
        
        /// <summary>
        /// Each volume step is 0.1, and SwitchRight mirrors this with +0.1.
        /// </summary>
        private void SwitchLeft()
        {
            switch (mSelectedIndex)
            {
                case 0:
                    ChangeMasterVolume(-.1f);
                    break;
                case 1:
                    ChangeEffectsVolume(-.1f);
                    break;
                case 2:
                    ChangeMusicVolume(-.1f);
                    break;
                case 3:
                    ToggleGore();
                    break;
            }
        }

        private void SwitchRight()
        {
            switch (mSelectedIndex) 
            {
                case 0:
                    ChangeMasterVolume(.1f);
                    break;
                case 1:
                    ChangeEffectsVolume(.1f);
                    break;
                case 2:
                    ChangeMusicVolume(.1f);
                    break;
                case 3:
                    ToggleGore();
                    break;
            }
        }

        /// <summary>
        /// Rounding to one decimal absorbs float drift from repeated 0.1 steps, so a volume left at
        /// 0.0000001 rounds to 0 and counts as the lower end. Gore and any other index can always
        /// move.
        /// </summary>
        private bool CanNavigateLeft()
        {
            switch (mSelectedIndex)
            {
                case 0:
                    return Math.Round(SoundManager.MasterVolume, 1) > 0;
                case 1:
                    return Math.Round(SoundManager.EffectVolume, 1) > 0;
                case 2:
                    return Math.Round(SoundManager.MusicVolume, 1) > 0;
                case 3:
                    return true;
                default:
                    return true;
            }
        }

        /// <summary>
        /// The same rounding applies at the top end, so 0.9999999 rounds to 1 and blocks any
        /// further increase.
        /// </summary>
        private bool CanNavigateRight()
        {
            switch (mSelectedIndex)
            {
                case 0:
                    return Math.Round(SoundManager.MasterVolume, 1) < 1;
                case 1:
                    return Math.Round(SoundManager.EffectVolume, 1) < 1;
                case 2:
                    return Math.Round(SoundManager.MusicVolume, 1) < 1;
                case 3:
                    return true;
                default:
                    return true;
            }
        }
    }
}
